/*
 * Modal dialog for print-job options, bound to a PrintJobOptionsViewModel. The Browse button picks
 * an output folder with the WinForms folder dialog, saves it with a trailing backslash, and shows
 * a warning if the folder's access control cannot be read. Clicking the segment select column
 * header toggles the selection of every segment row at once.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.IO;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Printing;
using Prirebex.ViewModel;

namespace Solrotec.LossReserving.UI.Views.Printing
{
    /// <summary>
    /// Interaction logic for PrintJobOptionsWindow.xaml
    /// </summary>
    public partial class PrintJobOptionsWindow : Window
    {
        public PrintJobOptionsWindow(PrintJobOptionsViewModel viewModel)
        {
            InitializeComponent();

            this.DataContext = viewModel;
        }

        public PrintJobOptionsViewModel ViewModel => (PrintJobOptionsViewModel)DataContext;

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog opens at the folder currently set in the view model.
            var fbd = new FolderBrowserDialog
            {
                Description = "Selected the directory that you want to save the printed files.",
                ShowNewFolderButton = true,
                SelectedPath = ViewModel.Folder
            };


            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string selectedFolder = fbd.SelectedPath;

                // Adds a trailing backslash, so C:\Out becomes C:\Out\.
                if (!selectedFolder.EndsWith("\\"))
                {
                    selectedFolder += "\\";
                }

                // The folder is stored before the access check, so it stays in the view model even
                // when the warning appears.
                ViewModel.Folder = selectedFolder;

                // Check to see if the folder has authorized access given it
                try
                {
                    // GetAccessControl reads the directory's ACL. Only UnauthorizedAccessException
                    // is caught here; any other exception propagates.
                    Directory.GetAccessControl(selectedFolder);
                }
                catch (UnauthorizedAccessException )
                {
                    System.Windows.MessageBox.Show("The folder selected cannot be written to or you are not authorized to access to it.  Please select another folder.", "Arius", MessageBoxButton.OK,
                      MessageBoxImage.Warning,
                      MessageBoxResult.OK);

                }
            }
        }

        /// <summary>
        /// Handles header clicks in the segments list and acts only when the clicked header belongs
        /// to the SegmentSelectHeader column.
        /// </summary>
        private void SegmentsColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            var listView = e.Source as System.Windows.Controls.ListView;
            if (listView == null)
                return;

            var columnHeader = e.OriginalSource as GridViewColumnHeader;
            if (columnHeader != null && columnHeader.Column == SegmentSelectHeader)
            {
                // If every item is selected, all are cleared; otherwise all are selected, so 2 of
                // 3 selected becomes 3 of 3. Every item must implement ISelectable, or the cast
                // throws. An empty list leaves nothing to change.
                var allSelected = listView.Items.Cast<ISelectable>().All(i => i.IsSelected);

                foreach (var item in listView.Items)
                    ((ISelectable) item).IsSelected = !allSelected;
            }
        }

    }
}
