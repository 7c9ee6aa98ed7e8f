/*
 * Code-behind for a dialog that edits table-data text held in a single center box, along with that
 * box's font and color. The constructor saves the view model's center font and color, resets the
 * control, writes those saved values back to the view model, then binds it and focuses the center
 * box. Set Font opens a font dialog seeded from the saved values. On OK, with the center box still
 * focused, it stores the result in both the fields and the view model.
 */
using System.Windows;

using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Printing;

using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Solrotec.LossReserving.UI.Views.Dialogs;

namespace Solrotec.LossReserving.UI.Views.Printing
{
    /// <summary>
    /// Interaction logic for TableDataSetupChangeWindow.xaml
    /// </summary>
    public partial class TableDataSetupChangeWindow
    {
        /// <summary>
        /// Local copies of the center color and font; they seed the font dialog and change only
        /// when it returns OK.
        /// </summary>
        private Color _centerTableDataColor;

        private Font _centerTableDataFont;

        public TableDataSetupChangeWindow(PrintingTableDataSetupChangeViewModel viewModel)
        {
            InitializeComponent();

            // Store values to cancel window.
            _centerTableDataFont = viewModel.CenterTableDataFont;
            _centerTableDataColor = viewModel.CenterTableDataColor;

            // Remove "foreground" brush from displayed text to individual Rich Text Box fonts color.
            TableDataUserControl.ResetFocus();
            // Reassigning after ResetFocus leaves the view model holding the center font and color
            // that were read on entry.
            viewModel.CenterTableDataColor = _centerTableDataColor;
            viewModel.CenterTableDataFont = _centerTableDataFont;

            DataContext = viewModel;
            TableDataUserControl.SetCenterTextBoxFocus();
        }

        /// <summary>
        /// Reads the shared project model from the ObjectManager singleton on every access.
        /// </summary>
        public ProjectViewModel ProjectViewModel => ObjectManager.Instance.ProjectModel;

        public PrintingTableDataSetupChangeViewModel ViewModel => (PrintingTableDataSetupChangeViewModel)DataContext;

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void SetFontButton_Click(object sender, RoutedEventArgs e)
        {
            Font font = null;
            var color = Color.Black;
            // When no box can take a field, the handler returns; if one can but it is not the
            // center box, the dialog still opens with a null font and black.
            if (TableDataUserControl.CanInsertField())
            {
                if (TableDataUserControl.IsFocusOnCenter())
                {
                    font = _centerTableDataFont;
                    color = _centerTableDataColor;
                }
            }
            else
            {
                return;
            }

            var fontDialogViewModel = new FontDialogViewModel(font, color, true);
            var fontDialog = new FontDialog(fontDialogViewModel) { Owner = this };
            var dialog = fontDialog.ShowDialog();
            // Only an explicit true result is applied; a null or false result changes nothing.
            if (dialog.HasValue && dialog.GetValueOrDefault())
            {
                color = fontDialogViewModel.Color;
                font = fontDialogViewModel.Font;

                // After OK the center box must still be focused for the choice to be kept;
                // otherwise it is dropped.
                if (TableDataUserControl.CanInsertField())
                {
                    TableDataUserControl.SetFocus();

                    if (TableDataUserControl.IsFocusOnCenter())
                    {
                        _centerTableDataFont = font;
                        _centerTableDataColor = color;
                        ViewModel.CenterTableDataColor = _centerTableDataColor;
                        ViewModel.CenterTableDataFont = _centerTableDataFont;
                    }
                }
            }
        }
    }
}
