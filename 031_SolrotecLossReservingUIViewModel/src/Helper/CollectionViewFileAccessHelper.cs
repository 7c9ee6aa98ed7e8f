/*
 * Lets the user pick a collection-view file through a standard open or save dialog that starts in
 * a "Collection Set" folder under the client data directory, and creates that folder first if it
 * is absent. Loading returns the whole text of the chosen file, or an empty string if the dialog
 * is not confirmed. Saving writes the given navigation JSON to the chosen path and does nothing on
 * cancel.
 */
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Helper;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Microsoft.Win32;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;


namespace Solrotec.LossReserving.UI.ViewModel.Helper
{
    [Export]
    public class CollectionViewFileAccessHelper : ICollectionViewFileAccess
    {
        /// <summary>
        /// The leading and trailing backslashes let plain string concatenation with the data
        /// directory produce a folder path that ends in a separator.
        /// </summary>
        private readonly string _collectionViewsFolder = @"\Collection Set\";
        protected string GetCollectionViewsFolder()
        {
            return Belnevan.Client.Common.Utilities.DataDir + _collectionViewsFolder;
        }

        public async Task<string> LoadCollectionView(ProjectController controller)
        {
            var folder = GetCollectionViewsFolder();
            // The folder is created so the dialog can open inside it even on first use.
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            var dlg = new OpenFileDialog()
            {
                InitialDirectory = folder,
                Filter = "Arius Collection View (*.aclv)|*.aclv",
                AddExtension = true,
                DefaultExt = ".aclv"
            };

            // ShowDialog returns a nullable bool, and only an explicit true counts as a choice;
            // false or null is treated as a cancel.
            if (dlg.ShowDialog() == true)
            {
                return File.ReadAllText(dlg.FileName);
            }
            // An empty string is how callers tell a cancel apart from a file that was read.
            return string.Empty;
        }

        /// <summary>
        /// This method is virtual, so subclasses can replace how a view is saved.
        /// </summary>
        public virtual async Task SaveCollectionView(ProjectController controller, string navigationAsJson)
        {

            var folder = GetCollectionViewsFolder();
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            var dlg = new SaveFileDialog()
            {
                InitialDirectory = folder,
                Filter = "Arius Collection View (*.aclv)|*.aclv",
                AddExtension = true,
                DefaultExt = ".aclv"
            };

            if (dlg.ShowDialog() == true)
            {
                // WriteAllText overwrites any existing file at the chosen path.
                File.WriteAllText(dlg.FileName, navigationAsJson);
            }
        }
    }
}
