/*
 * Code-behind for a dialog that edits a table footnote held in a single center box, along with
 * that box's font and color. The constructor saves the center font and color from the view model,
 * resets the footnote control, restores those saved values into the view model and then binds it
 * and focuses the center box. Insert Fields lets the user pick from the table-title field list and
 * inserts the choice as an "&[name]" token. Set Font opens a font dialog seeded from the saved
 * values and keeps the result only if the center box still has focus after OK.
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
    /// Interaction logic for TableFootnoteSetupChangeWindow.xaml
    /// </summary>
    public partial class TableFootnoteSetupChangeWindow
    {
        /// <summary>
        /// Local copies of the footnote's center color and font; they seed the font dialog and are
        /// updated, together with the view model, only after an OK.
        /// </summary>
        private Color _centerTableFootnoteColor;

        private Font _centerTableFootnoteFont;

        public TableFootnoteSetupChangeWindow(PrintingTableFootnoteSetupChangeViewModel viewModel)
        {
            InitializeComponent();

            // Store values to cancel window.
            _centerTableFootnoteFont = viewModel.CenterTableFootnoteFont;
            _centerTableFootnoteColor = viewModel.CenterTableFootnoteColor;

            // Remove "foreground" brush from displayed text to individual Rich Text Box fonts color.
            TableFootnoteUserControl.ResetFocus();
            // Reassigning after ResetFocus leaves the view model holding the footnote font and
            // color that were read on entry.
            viewModel.CenterTableFootnoteColor = _centerTableFootnoteColor;
            viewModel.CenterTableFootnoteFont = _centerTableFootnoteFont;

            DataContext = viewModel;
            TableFootnoteUserControl.SetCenterTextBoxFocus();
        }

        /// <summary>
        /// Reads the shared project model from the ObjectManager singleton on every access.
        /// </summary>
        public ProjectViewModel ProjectViewModel => ObjectManager.Instance.ProjectModel;

        public PrintingTableFootnoteSetupChangeViewModel ViewModel => (PrintingTableFootnoteSetupChangeViewModel)DataContext;

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void InsertFieldsButton_Click(object sender, RoutedEventArgs e)
        {
            // The picker is fed the table-title field list.
            var selectFieldWindow = new SelectFieldWindow(new PrintingSelectFieldViewModel(PrintingHelper.VariableFieldsHelper.GetTableTitleFields()));

            // Get variable name.
            var dialog = selectFieldWindow.ShowDialog();
            // Only an explicit true result leads to insertion; cancelling or closing leaves the
            // footnote text unchanged.
            if (dialog.HasValue && dialog.GetValueOrDefault())
            {
                // A selected field named Total becomes the text "&[Total]" in the footnote box.
                var fieldName = selectFieldWindow.ViewModel.SelectedField;

                // If variable name, determine appropriate "name" within rich text box.
                var fieldObjectName = $"&[{fieldName}]";

                // Insert field name into Text Box.
                TableFootnoteUserControl.InsertField(fieldObjectName);
            }
        }

        private void SetFontButton_Click(object sender, RoutedEventArgs e)
        {
            Font font = null;
            var color = Color.Black;
            // When no box can take a field, the handler returns; if one can but it is not the
            // center box, the dialog opens with a null font and black.
            if (TableFootnoteUserControl.CanInsertField())
            {
                if (TableFootnoteUserControl.IsFocusOnCenter())
                {
                    font = _centerTableFootnoteFont;
                    color = _centerTableFootnoteColor;
                }
            }
            else
            {
                return;
            }

            var fontDialogViewModel = new FontDialogViewModel(font, color, true);

            var fontDialog = new FontDialog(fontDialogViewModel) { Owner = this };
            var dialog = fontDialog.ShowDialog();
            if (dialog.HasValue && dialog.GetValueOrDefault())
            {
                color = fontDialogViewModel.Color;
                font = fontDialogViewModel.Font;

                // Focus is checked again after the dialog, and SetFocus runs before the center
                // test; the choice is discarded if the center box is not the focused one.
                if (TableFootnoteUserControl.CanInsertField())
                {
                    TableFootnoteUserControl.SetFocus();

                    if (TableFootnoteUserControl.IsFocusOnCenter())
                    {
                        _centerTableFootnoteFont = font;
                        _centerTableFootnoteColor = color;
                        ViewModel.CenterTableFootnoteColor = _centerTableFootnoteColor;
                        ViewModel.CenterTableFootnoteFont = _centerTableFootnoteFont;
                    }
                }
            }
        }
    }
}
