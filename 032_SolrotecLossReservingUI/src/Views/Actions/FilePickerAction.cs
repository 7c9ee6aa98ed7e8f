/*
 * Shows a Windows open or save file dialog in answer to a Prism interaction request whose context
 * is a Confirmation carrying PickFileOptions. The dialog starts from the bound SelectedFile path
 * or, if that is blank, from the options' starting folder. When the user accepts, the confirmation
 * is marked confirmed and its Content is swapped for the chosen path. The request's callback runs
 * in every case, so the requester resumes even after a cancel or an exception.
 */
using Prism.Interactivity.InteractionRequest;
using Microsoft.Win32;
using Solrotec.LossReserving.UI.ViewModel;
using System.IO;
using System.Windows;
using System.Windows.Interactivity;

namespace Solrotec.LossReserving.UI.Views.Actions
{
    public class FilePickerAction : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// Dependency property so a binding can supply the current path, which is used only to
        /// choose where the dialog opens.
        /// </summary>
        public static readonly DependencyProperty SelectedFileProperty = DependencyProperty.Register(nameof(SelectedFile), typeof(string), typeof(FilePickerAction), new PropertyMetadata(default(string)));

        public string SelectedFile
        {
            get { return (string)GetValue(SelectedFileProperty); }
            set { SetValue(SelectedFileProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            var args = parameter as InteractionRequestedEventArgs;
            try
            {
                var confirmation = this.ParseParameters(args);
                // A null or non-Confirmation context shows no dialog, but the finally block still
                // invokes the callback.
                if (confirmation == null)
                {
                    return;
                }

                var fileOptions = confirmation.Content as PickFileOptions;
                var dialog = this.SetupDialog(fileOptions);
                if (dialog.ShowDialog().GetValueOrDefault())
                {
                    confirmation.Confirmed = true;
                    // Content changes type from PickFileOptions to a string path, so the caller
                    // must read it as a string once Confirmed is true; after a cancel it keeps the
                    // options object.
                    confirmation.Content = dialog.FileName;
                }

            }
            finally
            {
                if (args != null)
                {
                    args.Callback();
                }
            }
        }

        private Confirmation ParseParameters(InteractionRequestedEventArgs args)
        {
            if (args == null) return null;
            return args.Context as Confirmation;
        }

        private FileDialog SetupDialog(PickFileOptions options)
        {
            FileDialog dialog = options.IsSaving ? (FileDialog)new SaveFileDialog() : new OpenFileDialog();
            dialog.Filter = options.Filter;
            dialog.FilterIndex = 0;

            // Precedence: an existing file in SelectedFile wins, then an existing directory;
            // StartingFolder is used only when SelectedFile is blank.
            if (string.IsNullOrWhiteSpace(this.SelectedFile))
            {
                if (!string.IsNullOrWhiteSpace(options.StartingFolder) && Directory.Exists(options.StartingFolder))
                {
                    dialog.InitialDirectory = options.StartingFolder;
                }
            }
            else
            {
                if (File.Exists(this.SelectedFile))
                {
                    // For an existing file such as C:\data\tri.csv, the dialog opens in C:\data
                    // with tri.csv filled in; this early return skips setting DefaultExt.
                    return this.InitializeFromExistingFile(dialog, this.SelectedFile);
                }

                // If SelectedFile names neither an existing file nor a directory, no initial
                // directory is set and StartingFolder is ignored.
                if (Directory.Exists(this.SelectedFile))
                {
                    dialog.InitialDirectory = this.SelectedFile;
                }
            }
            if (options.AddExtension)
            {
                dialog.DefaultExt = options.DefaultExtension;
            }

            return dialog;
        }

        private FileDialog InitializeFromExistingFile(FileDialog dlg, string selectedFile)
        {
            dlg.InitialDirectory = Path.GetDirectoryName(selectedFile);
            dlg.FileName = Path.GetFileName(selectedFile);
            return dlg;
        }
    }
}
