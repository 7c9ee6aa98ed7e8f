/*
 * Configures the base save/load helper for data-default files: a Project Settings subfolder under
 * the root folder, the .datdef extension and a matching file-dialog filter.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Helper
{
    public class DataDefaultsFileHelper : FileSaveLoadHelper
    {
        private readonly string _dataDefaultsFolder = @"\Project Settings\";
        public DataDefaultsFileHelper()
        {
            this.Folder = RootFolder + _dataDefaultsFolder;
            this.Extension = ".datdef";
            this.Filter = "Data Defaults (*.datdef)|*.datdef";
        }

        #region Implementation of IFileSaveLoadHelper

        public override string Folder { get; }

        #endregion
    }
}
