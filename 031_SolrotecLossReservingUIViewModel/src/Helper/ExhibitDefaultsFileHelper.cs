/*
 * Configures the base save/load helper for exhibit-default files: a Project Settings subfolder
 * under the root folder, the .exhdef extension and a matching file-dialog filter.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Helper
{
    public class ExhibitDefaultsFileHelper : FileSaveLoadHelper
    {
        private readonly string _exhibitDefaultsFolder = @"\Project Settings\";

        public ExhibitDefaultsFileHelper()
        {
            this.Folder = RootFolder + _exhibitDefaultsFolder;
            this.Extension = ".exhdef";
            this.Filter = "Exhibit Defaults (*.exhdef)|*.exhdef";
        }

        #region Implementation of IFileSaveLoadHelper

        public override string Folder { get; }

        #endregion
    }
}
