/*
 * Dialog code-behind for changing which external factor library file is used, along with its
 * comments. The constructor fills the path, name and comment boxes from the caller's values.
 * Browse swaps in a new Excel or CSV file. OK sets DialogResult and copies the comment text, so
 * the caller can read ExternalFactorsLibraryFile and Comments afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace Solrotec.LossReserving.UI.Views.Dialogs
{
    using Syncfusion.Windows.Shared;

    public partial class EditExternalFactorLibraryWindow
    {
        public EditExternalFactorLibraryWindow(string currentExternalFactorsLibraryFile, string comments)
        {
            this.InitializeComponent();
            this.DataContext = this;
            this.FilePathTextBox.Text = Path.GetDirectoryName(currentExternalFactorsLibraryFile);
            this.FileNameTextBox.Text = Path.GetFileName(currentExternalFactorsLibraryFile);
            this.CommentsTextBox.Text = comments;
            // Holds the full incoming path, so pressing OK without browsing returns the current
            // file unchanged.
            this.ExternalFactorsLibraryFile = currentExternalFactorsLibraryFile;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            // Comments are copied from the text box here, so edits made after the last browse are
            // still returned.
            this.Comments = this.CommentsTextBox.Text;
        }
        public string ExternalFactorsLibraryFile { get; set; }
        public string Comments { get; set; }

        
        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();

            string filterString = string.Empty;
            filterString = "All files (*.*)|*.*";

            openFileDialog1.Filter = filterString;
            openFileDialog1.FilterIndex = 0;
            openFileDialog1.Title = "Import Development Factor Library";
            openFileDialog1.CheckFileExists = true;

            // Show the dialog and get result.
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string openFile = openFileDialog1.FileName;
                try
                {
                    string[] includedExtensions = { ".xls", ".xlsx", ".xlsm", ".csv" };
                    string extension = Path.GetExtension(openFile);
                    // GetExtension keeps the leading dot and the compare ignores case. A path
                    // ending in "f.XLSM" yields ".XLSM" and is accepted, while a file with no
                    // extension yields an empty string and is rejected, leaving the earlier
                    // selection untouched.
                    if (!includedExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase))
                    {
                        MessageBox.Show("The file selected is not in a supported format.  The file must be Excel or CSV.", "Arius", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                    }
                    else
                    {
                        this.Comments = this.CommentsTextBox.Text;
                        this.FilePathTextBox.Text = Path.GetDirectoryName(openFile);
                        this.FileNameTextBox.Text = Path.GetFileName(openFile);
                        // The chosen name is never empty at this point, so this enables OK once a
                        // supported file is picked.
                        this.OkButton.IsEnabled = !String.IsNullOrEmpty(openFile);
                        this.ExternalFactorsLibraryFile = openFile;
                    }
                }
                catch (Exception) { }
            }
        }
    }
}
