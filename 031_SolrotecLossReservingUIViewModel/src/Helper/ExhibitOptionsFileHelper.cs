/*
 * Configures the base save/load helper for exhibit-option files: a Project Settings subfolder
 * under the root folder, the .exhopt extension and a matching file-dialog filter.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Helper
{
    public class ExhibitOptionsFileHelper : FileSaveLoadHelper
    {
        private readonly string _exhibitOptionsFolder = @"\Project Settings\";

        public ExhibitOptionsFileHelper()
        {
            this.Folder = RootFolder + _exhibitOptionsFolder;
            this.Extension = ".exhopt";
            this.Filter = "Exhibit Options (*.exhopt)|*.exhopt";
        }

        #region Implementation of IFileSaveLoadHelper

        public override string Folder { get; }

        #endregion
    }
}
