using System.Windows.Controls;
using Solrotec.LossReserving.UI.Common.Helpers;

namespace Solrotec.LossReserving.UI.Views.Printing.UserControls
{
    /// <summary>
    /// Interaction logic for TableFootnoteUserControl.xaml
    /// </summary>
    public partial class TableFootnoteUserControl
    {
        /// <summary>
        /// The text box that last lost focus, with its caret and selection captured at that moment,
        /// so a field can be inserted later.
        /// </summary>
        private TextBox _focusedTextBox;
        private int _caretIndex;
        private string _selectedText;

        public TableFootnoteUserControl()
        {
            InitializeComponent();

            // Starts with nothing recorded, so CanInsertField is false until the box has lost
            // focus once.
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

            // Whitespace-only selections count as none; the field then goes in at the caret.
            if (!string.IsNullOrWhiteSpace(_selectedText))
            {
                focusedTextBox.SelectedText = field;
                // SelectionStart is where the inserted field begins, so this places the caret just
                // after it.
                focusedTextBox.CaretIndex = focusedTextBox.SelectionStart + field.Length;
                // Clears the selection left on the inserted field, after the caret was placed.
                focusedTextBox.SelectedText = string.Empty;
            }
            else
            {
                // _caretIndex was captured together with _focusedTextBox, so it is not -1 on this
                // path.
                focusedTextBox.Text = focusedTextBox.Text.Insert(_caretIndex, field);
                focusedTextBox.CaretIndex = _caretIndex + field.Length;
            }

            focusedTextBox.Focus();

            // keepFocus true leaves the box focused after the insert.
            InitializeControlVariables(null, true);
        }

        private void CenterTextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            InitializeControlVariables(CenterTextBox, true);
        }

        /// <summary>
        /// A non-null box records its caret and selection; null clears the record and, when
        /// keepFocus is false, moves keyboard focus out of the box.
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
            // -1 means no caret is recorded; it is read only while a box is recorded.
            _caretIndex = -1;
            _selectedText = string.Empty;
        }

        public void SetCenterTextBoxFocus()
        {
            CenterTextBox.Focus();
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
