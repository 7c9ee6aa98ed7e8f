/*
 * Dialog for editing footnote text that is bound to a FootnoteViewModel supplied by the caller. OK
 * closes the dialog only when the view model's asynchronous CanClose check returns true. The
 * insert-fields button joins the table footnote fields from the printing helper with the view
 * model's formula fields, lets the user pick one in a SelectFieldWindow, and writes the choice
 * into FootnoteTextBox at the caret as &[name].
 */
using System.Collections.Generic;
using System.Windows;
using Solrotec.LossReserving.UI.Views.Printing;
using Solrotec.LossReserving.UI.ViewModel.Printing;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;

namespace Solrotec.LossReserving.UI.Views
{
    public partial class Footnote
    {
        public Footnote(FootnoteViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }

        private FootnoteViewModel ViewModel => (FootnoteViewModel) DataContext;

        /// <summary>
        /// The window stays open while CanClose is awaited; a false result leaves it open and does
        /// nothing else.
        /// </summary>
        private async void OkButton_Click(object sender, RoutedEventArgs e)
        {
            bool canClose = await ViewModel.CanClose();

            if (canClose)
            {
                DialogResult = true;
                Close();
            }
        }

        private void InsertFieldsButton_OnClick(object sender, RoutedEventArgs e)
        {
            List<string> allFieldsFromFile = Printing.PrintingHelper.VariableFieldsHelper.GetTableFootnoteFields();
            List<string> fieldsFromFormula = ViewModel.FieldsFromFormula;
            if (fieldsFromFormula.Count > 0)
            {
                allFieldsFromFile.AddRange(fieldsFromFormula);
            }
            var fieldsVM = new PrintingSelectFieldViewModel(allFieldsFromFile);
            SelectFieldWindow view = new SelectFieldWindow(fieldsVM);
            bool? result = view.ShowDialog();
            if ((result != null) && (bool)result)
            {
                string selectedField = view.ViewModel.SelectedField;
                // For example, a selected field named Premium is inserted as &[Premium].
                string displayField = $"&[{selectedField}]";
                InsertField(displayField);
            }
        }

        /// <summary>
        /// Inserts the specified field at the cursor location
        /// </summary>
        /// <param name="field">The field to insert</param>
        public void InsertField(string field)
        {
            var txt = FootnoteTextBox;
            if (txt == null) { return; }
            if (!string.IsNullOrWhiteSpace(txt.SelectedText))
            {
                // A non-blank selection is replaced by the field, and the caret is then moved past
                // the inserted text.
                txt.SelectedText = field;
                //the SelectedText to empty or null never works
                //http://stackoverflow.com/questions/7361719/setting-replacing-text-on-selectedtext-is-not-working-as-expected
                txt.CaretIndex = txt.SelectionStart + field.Length;
                txt.SelectedText = string.Empty;
            }
            else
            {
                // With no selection, or one that is only whitespace, the field is inserted at the
                // caret without replacing anything; caret 5 with a 12-character field leaves the
                // caret at 17.
                int currentIndex = txt.CaretIndex;
                txt.Text = txt.Text.Insert(currentIndex, field);
                txt.CaretIndex = currentIndex + field.Length;
            }
            // Focus goes back to the text box so typing can continue at the new caret position.
            txt.Focus();
        }

    }
}
