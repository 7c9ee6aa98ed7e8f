/*
 * Hosts a dialog for editing the table title, table data and table footnote sections, each shown
 * in its own rich text user control and bound to a PrintingTableTitleSetupChangeViewModel. The
 * constructor copies the view model's fonts and colours into private fields. The three Set...Font
 * handlers open a FontDialog from those fields and, only when it is accepted, write the new choice
 * into both the field and the view model. Focus handlers clear the other two sections and enable
 * the insert-field button for the focused one. InsertFieldsButton_Click then adds a chosen
 * variable as an &[name] token to whichever of title or footnote can accept it.
 */
using System.Windows;

using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Printing;

using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Solrotec.LossReserving.UI.Views.Dialogs;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.Views.Printing
{
    /// <summary>
    /// Interaction logic for TableTitleSetupChangeWindow.xaml
    /// </summary>
    public partial class TableTitleSetupChangeWindow
    {
        /// <summary>
        /// These six fields hold the last accepted font and colour for each section, and each font
        /// dialog opens from them rather than from the view model.
        /// </summary>
        private Font _centerTableTitleFont;

        private Font _centerTableDataFont;

        private Font _centerTableFootnoteFont;

        private Color _centerTableTitleColor;

        private Color _centerTableDataColor;

        private Color _centerTableFootnoteColor;

        public TableTitleSetupChangeWindow(PrintingTableTitleSetupChangeViewModel viewModel)
        {
            // The user controls are reset after InitializeComponent has created them but before
            // DataContext is assigned, so the bound view model values are applied to already-reset
            // text boxes.
            InitializeComponent();

            // Store values to cancel window.
            _centerTableTitleFont = viewModel.CenterTableTitleFont;
            _centerTableDataFont = viewModel.CenterTableDataFont;
            _centerTableFootnoteFont = viewModel.CenterTableFootnoteFont;
            _centerTableTitleColor = viewModel.CenterTableTitleColor;
            _centerTableDataColor = viewModel.CenterTableDataColor;
            _centerTableFootnoteColor = viewModel.CenterTableFootnoteColor;

            // Remove "foreground" brush from displayed text to individual Rich Text Box fonts color.
            TableTitleUserControl.ResetFocus();
            TableDataUserControl.ResetFocus();
            TableFootnoteUserControl.ResetFocus();

            DataContext = viewModel;
            // Focus goes to the title section last, so the window opens with the title pane
            // active.
            TableTitleUserControl.SetCenterTextBoxFocus();
        }

        public ProjectViewModel ProjectViewModel => ObjectManager.Instance.ProjectModel;

        /// <summary>
        /// Casts DataContext on each access, so it works only after the constructor has assigned
        /// the view model; a DataContext of any other type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public PrintingTableTitleSetupChangeViewModel ViewModel => (PrintingTableTitleSetupChangeViewModel)DataContext;

        private void InsertFieldsButton_Click(object sender, RoutedEventArgs e)
        {
            List<string> fieldNames;
            // The title is checked before the footnote, so the title wins if both report they can
            // insert; if neither can, the method returns before any dialog opens.
            if (TableTitleUserControl.CanInsertField())
            {
                fieldNames = PrintingHelper.VariableFieldsHelper.GetTableTitleFields();
            }
            else if (TableFootnoteUserControl.CanInsertField())
            {
                fieldNames = PrintingHelper.VariableFieldsHelper.GetGlobalTableFootnoteFields();
            }
            else
            {
                return;
            }

            var selectFieldWindow = new SelectFieldWindow(new PrintingSelectFieldViewModel(fieldNames));

            // Get variable name.
            var dialog = selectFieldWindow.ShowDialog();
            // This is true only when ShowDialog returned true; a false or null result skips the
            // insertion.
            if (dialog.HasValue && dialog.GetValueOrDefault())
            {
                var fieldName = selectFieldWindow.ViewModel.SelectedField;

                // If variable name, determine appropriate "name" within rich text box.
                var fieldObjectName = $"&[{fieldName}]";
                // The chosen name is wrapped so that Name becomes &[Name], and the target control
                // is chosen again here in the same title-then-footnote order.
                if (TableTitleUserControl.CanInsertField())
                {
                    TableTitleUserControl.InsertField(fieldObjectName);
                }
                else if (TableFootnoteUserControl.CanInsertField())
                {
                    TableFootnoteUserControl.InsertField(fieldObjectName);
                }
            }
        }

        private void SetTitleFontButton_Click(object sender, RoutedEventArgs e)
        {
            Font font = _centerTableTitleFont;
            var color = _centerTableTitleColor;

            // Passing true as the third argument turns the colour option on, so this dialog can
            // change the title colour as well as its font.
            var fontDialogViewModel = new FontDialogViewModel(font, color, true);
            var fontDialog = new FontDialog(fontDialogViewModel) { Owner = this };
            var dialog = fontDialog.ShowDialog();
            if (dialog.HasValue && dialog.GetValueOrDefault())
            {
                // Fields and view model change only inside this branch, so a cancelled dialog
                // leaves the previous title font and colour, and the next dialog opens from them.
                color = fontDialogViewModel.Color;
                font = fontDialogViewModel.Font;
                _centerTableTitleFont = font;
                _centerTableTitleColor = color;
                ViewModel.CenterTableTitleColor = _centerTableTitleColor;
                ViewModel.CenterTableTitleFont = _centerTableTitleFont;
            }
        }

        private void SetDataTableFontButton_Click(object sender, RoutedEventArgs e)
        {
            Font font = _centerTableDataFont;
            // The data dialog always opens in black with the colour option off (false); an
            // accepted dialog keeps the stored data colour.
            var color = Color.Black;

            var fontDialogViewModel = new FontDialogViewModel(font, color, false);
            var fontDialog = new FontDialog(fontDialogViewModel) { Owner = this };
            var dialog = fontDialog.ShowDialog();
            if (dialog.HasValue && dialog.GetValueOrDefault())
            {
                font = fontDialogViewModel.Font;
                _centerTableDataFont = font;
                // This handler never changes _centerTableDataColor, so the colour written here is
                // the one captured in the constructor.
                ViewModel.CenterTableDataColor = _centerTableDataColor;
                ViewModel.CenterTableDataFont = _centerTableDataFont;
            }
        }

        private void SetFootnoteFontButton_Click(object sender, RoutedEventArgs e)
        {
            Font font = _centerTableFootnoteFont;
            var color = _centerTableFootnoteColor;

            // The footnote follows the same steps as the title, with its colour option on and
            // updates made only when the dialog is accepted.
            var fontDialogViewModel = new FontDialogViewModel(font, color, true);
            var fontDialog = new FontDialog(fontDialogViewModel) { Owner = this };
            var dialog = fontDialog.ShowDialog();
            if (dialog.HasValue && dialog.GetValueOrDefault())
            {
                color = fontDialogViewModel.Color;
                font = fontDialogViewModel.Font;
                _centerTableFootnoteFont = font;
                _centerTableFootnoteColor = color;
                ViewModel.CenterTableFootnoteColor = _centerTableFootnoteColor;
                ViewModel.CenterTableFootnoteFont = _centerTableFootnoteFont;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true makes the caller's ShowDialog return true.
            DialogResult = true;
            Close();
        }

        private void TableTitleUserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focusing one section resets the other two and enables only that section's insert
            // button; the data section enables neither, matching InsertFieldsButton_Click, which
            // inserts only into the title or the footnote.
            TableDataUserControl.ResetFocus();
            TableFootnoteUserControl.ResetFocus();
            InsertFieldsButton1.IsEnabled = true;
            InsertFieldsButton3.IsEnabled = false;
        }

        private void TableDataUserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            TableTitleUserControl.ResetFocus();
            TableFootnoteUserControl.ResetFocus();
            InsertFieldsButton1.IsEnabled = false;
            InsertFieldsButton3.IsEnabled = false;
        }

        private void TableFootnoteUserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            TableTitleUserControl.ResetFocus();
            TableDataUserControl.ResetFocus();
            InsertFieldsButton1.IsEnabled = false;
            InsertFieldsButton3.IsEnabled = true;
        }
    }
}
