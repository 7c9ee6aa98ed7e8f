/*
 * A WPF dialog for editing a CSV file's location and an abbreviated name. SetPath splits an
 * incoming path into directory, file name and, when CompilationModel parses one, abbreviation
 * boxes. After OK sets a true DialogResult, the caller reads them back through GetPath and
 * GetAbbreviatedName. Browse refills only the directory and file name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.IO;
using Microsoft.Win32;
using Solrotec.LossReserving.UI.ViewModel;

namespace Solrotec.LossReserving.UI.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for EditCsvFile.xaml
    /// </summary>
    public partial class EditCsvFile : Window
    {
        public EditCsvFile()
        {
            InitializeComponent();
        }

        public void SetPath(string fullpath)
        {
            string abbreviatedName;
            // If parsing fails, the abbreviation box keeps whatever text it already had.
            if (CompilationModel.TryParseUniqueName(fullpath, out abbreviatedName)) AbbrNameTextBox.Text = abbreviatedName;
            fullpath = CompilationModel.StripShortName(fullpath);
            FilePathTextBox.Text = System.IO.Path.GetDirectoryName(fullpath);
            FileNameTextBox.Text = System.IO.Path.GetFileName(fullpath);
        }

        public string GetPath()
        { return System.IO.Path.Combine(FilePathTextBox.Text, FileNameTextBox.Text); }

        public string GetAbbreviatedName()
        { return AbbrNameTextBox.Text; }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.DefaultExt = ".csv";
            ofd.Filter = "Comma Delimited Files (.csv)|*.csv";
            ofd.Multiselect = false;
            // ShowDialog returns a nullable bool; cancel gives false or null, leaving both boxes
            // unchanged.
            if (ofd.ShowDialog() == true)
            {
                FilePathTextBox.Text = System.IO.Path.GetDirectoryName(ofd.FileName);
                FileNameTextBox.Text = System.IO.Path.GetFileName(ofd.FileName);
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
