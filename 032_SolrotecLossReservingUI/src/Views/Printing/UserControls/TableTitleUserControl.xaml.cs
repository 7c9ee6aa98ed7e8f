using System.Windows.Controls;
using Solrotec.LossReserving.UI.Common.Helpers;

namespace Solrotec.LossReserving.UI.Views.Printing.UserControls
{
    /// <summary>
    /// Interaction logic for TableTitleUserControl.xaml
    /// </summary>
    public partial class TableTitleUserControl
    {
        /// <summary>
        /// The text box that last lost focus, with its caret and selection, so a field can be
        /// inserted where the user was typing.
        /// </summary>
        private TextBox _focusedTextBox;
        private int _caretIndex;
        private string _selectedText;

        public TableTitleUserControl()
        {
            InitializeComponent();

            // Nothing is recorded at start, so CanInsertField is false until the box is focused.
            InitializeControlVariables(null, false);
        }

        /// <summary>
        /// Method used to check if we can insert field into TextBox
        /// </summary>
        /// <returns></returns>
        public bool CanInsertField()
        {
            return _focusedTextBox != null;
        }

        /// <summary>
        /// Method used to reset set inner focus.
        /// </summary>
        public void ResetFocus()
        {
            InitializeControlVariables(null, false);
        }

        /// <summary>
        /// Method used to insert field value to the text box.
        /// </summary>
        /// <param name="field">field value that is being inserted</param>
        public void InsertField(string field)
        {
            var focusedTextBox = _focusedTextBox;
            if (focusedTextBox == null)
            {
                return;
            }

            // A selection of only whitespace is not replaced; the field goes in at the caret.
            if (!string.IsNullOrWhiteSpace(_selectedText))
            {
                focusedTextBox.SelectedText = field;
                // SelectionStart marks the start of the inserted field, so the caret goes just
                // past it.
                focusedTextBox.CaretIndex = focusedTextBox.SelectionStart + field.Length;
                // Clears the selection left on the inserted field.
                focusedTextBox.SelectedText = string.Empty;
            }
            else
            {
                focusedTextBox.Text = focusedTextBox.Text.Insert(_caretIndex, field);
                focusedTextBox.CaretIndex = _caretIndex + field.Length;
            }

            focusedTextBox.Focus();

            // Clears the record but keeps keyboard focus in the box.
            InitializeControlVariables(null, true);
        }

        private void CenterTextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            InitializeControlVariables(CenterTextBox, true);
        }

        /// <summary>
        /// A non-null box records its caret and selection; null clears them and with keepFocus
        /// false moves focus out of the box.
        /// </summary>
        private void InitializeControlVariables(TextBox focusedTextBox, bool keepFocus)
        {
            if (focusedTextBox != null)
            {
                _focusedTextBox = focusedTextBox;
                _caretIndex = focusedTextBox.CaretIndex;
                _selectedText = focusedTextBox.SelectedText;

                return;
            }

            if (!keepFocus)
            {
                if (CenterTextBox.IsFocused)
                {
                    CenterTextBox.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Up));
                }
            }

            _focusedTextBox = null;
            _caretIndex = -1;
            _selectedText = string.Empty;
        }

        /// <summary>
        /// Besides focusing the box, this records it with the caret at the end of its text, so a
        /// field can be inserted straight away without a prior LostFocus. Example: for text "Loss",
        /// _caretIndex becomes 4.
        /// </summary>
        public void SetCenterTextBoxFocus()
        {
            CenterTextBox.Focus();

            _focusedTextBox = CenterTextBox;
            _caretIndex = 0;
            if (_focusedTextBox.Text.Length > 0)
            {
                _caretIndex = _focusedTextBox.Text.Length;
            }
        }

        /// <summary>
        /// Sets input focus to the focused text box, if any focus is set. Otherwise sets input focus to the default text box - Center.
        /// </summary>
        public void SetFocus()
        {
            if (_focusedTextBox != null)
            {
                _focusedTextBox.Focus();
            }
            else
            {
                SetCenterTextBoxFocus();
            }
        }

        /// <summary>
        /// Returns boolean if text box in the center is focused.
        /// </summary>
        /// <returns>bool if true, if false not</returns>
        public bool IsFocusOnCenter()
        {
            if (_focusedTextBox == null)
            {
                return false;
            }
            if (_focusedTextBox == CenterTextBox)
            {
                return true;
            }
            return false;
        }

        public bool HasFocus()
        {
            return _focusedTextBox != null;
        }
    }
}
