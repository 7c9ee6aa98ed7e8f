/*
 * Runs the same open and save dialog flow in a general form, with the file extension and dialog
 * filter set by the caller and a folder that subclasses can override. Load returns the chosen
 * file's text, or an empty string on cancel; Save writes the given text to the chosen path. Set
 * Extension and Filter before calling, because each call copies them into a new dialog.
 */
using Solrotec.LossReserving.UI.Common;
using Microsoft.Win32;
using System.IO;
using System.Threading.Tasks;

namespace Solrotec.LossReserving.UI.ViewModel.Helper
{
    public class FileSaveLoadHelper
    {
        public string Extension { get; set; }
        public string Filter { get; set; }

        /// <summary>
        /// Defaults to the client data directory; override this to move the base location.
        /// </summary>
        public virtual string RootFolder => Belnevan.Client.Common.Utilities.DataDir;

        /// <summary>
        /// Subclasses override this to pick a subfolder; by default it is the root folder itself.
        /// </summary>
        public virtual string Folder => RootFolder;

        public async Task<string> Load()
        {
            var folder = Folder;
            // The folder is created so the dialog can open in it.
            if(!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            var dlg = new OpenFileDialog()
            {
                InitialDirectory = folder,
                Filter = Filter,
                AddExtension = true,
                DefaultExt = Extension
            };

            // Only an explicit true result counts as a confirmed choice; false or null falls
            // through to the empty-string return.
            if (dlg.ShowDialog() == true)
            {
                return File.ReadAllText(dlg.FileName);
            }
            return string.Empty;
        }


        public async Task Save(string data)
        {
            var folder = Folder;
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            var dlg = new SaveFileDialog()
            {
                InitialDirectory = folder,
                Filter = Filter,
                AddExtension = true,
                DefaultExt = Extension
            };

            if (dlg.ShowDialog() == true)
            {
                File.WriteAllText(dlg.FileName, data);
            }
        }
    }
}
