/*
 * Dialog code-behind for picking a new external factor library file with comments, starting from
 * blank fields. Browse accepts only Excel or CSV extensions and records the full path. OK sets
 * DialogResult and copies the comment text, so the caller can read ExternalFactorsLibraryFile and
 * Comments.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;


namespace Solrotec.LossReserving.UI.Views.Dialogs
{
    using Syncfusion.Windows.Shared;

    public partial class ImportExternalFactorLibraryWindow
    {
        public ImportExternalFactorLibraryWindow()
        {
            this.InitializeComponent();
            this.DataContext = this;
            this.FilePathTextBox.Text = string.Empty;
            this.FileNameTextBox.Text = string.Empty;
            // ExternalFactorsLibraryFile is left null here and gets a value only through a
            // successful browse.
            this.CommentsTextBox.Text = string.Empty;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Comments = this.CommentsTextBox.Text;
        }
        public string ExternalFactorsLibraryFile { get; set; }
        public string Comments { get; set; }

        
        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();

            string filterString = string.Empty;
            // The dialog lists all files, so the supported-format check happens after selection
            // instead of through the filter.
            filterString = "All files (*.*)|*.*";

            openFileDialog1.Filter = filterString;
            openFileDialog1.FilterIndex = 0;
            openFileDialog1.Title = "Import Development Factor Library";
            openFileDialog1.CheckFileExists = true;

            // Show the dialog and get result.
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string openFile = openFileDialog1.FileName;
                // Any exception in this block is swallowed by the empty catch below, leaving the
                // dialog as it was before the pick.
                try
                {
                    string[] includedExtensions = { ".xls", ".xlsx", ".xlsm", ".csv" };
                    string extension = Path.GetExtension(openFile);
                    // Ordinal case-insensitive compare against dotted extensions: "report.CSV"
                    // gives ".CSV" and passes, while "report.txt" shows the warning and keeps any
                    // prior choice.
                    if (!includedExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase))
                    {
                        MessageBox.Show("The file selected is not in a supported format.  The file must be Excel or CSV.", "Arius", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                    }
                    else
                    {
                        this.FilePathTextBox.Text = Path.GetDirectoryName(openFile);
                        this.FileNameTextBox.Text = Path.GetFileName(openFile);
                        this.OkButton.IsEnabled = !String.IsNullOrEmpty(openFile);
                        this.ExternalFactorsLibraryFile = openFile;
                    }
                }
                catch (Exception) { }
            }
        }
    }
}
