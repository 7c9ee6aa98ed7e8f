using System.Windows.Controls;
using Solrotec.LossReserving.UI.Common.Helpers;

namespace Solrotec.LossReserving.UI.Views.Printing.UserControls
{
    /// <summary>
    /// Interaction logic for PageHeaderUserControl.xaml
    /// </summary>
    public partial class PageHeaderUserControl
    {
        /// <summary>
        /// The text box that last lost focus, with its caret and selection, so a field chosen
        /// elsewhere lands where the user was typing.
        /// </summary>
        private TextBox _focusedTextBox;
        private int _caretIndex;
        private string _selectedText;

        public PageHeaderUserControl()
        {
            InitializeComponent();

            // Nothing is recorded at start, so CanInsertField is false until a box is focused or
            // SetLeftTextBoxFocus runs.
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

            // Whitespace-only selections are not replaced; the field is inserted at the caret
            // instead.
            if (!string.IsNullOrWhiteSpace(_selectedText))
            {
                focusedTextBox.SelectedText = field;
                // SelectionStart is the start of the inserted field, so adding its length puts the
                // caret right after it.
                focusedTextBox.CaretIndex = focusedTextBox.SelectionStart + field.Length;
                // Clears the selection left on the inserted field, once the caret has been placed.
                focusedTextBox.SelectedText = string.Empty;
            }
            else
            {
                // _caretIndex is set whenever _focusedTextBox is, by LostFocus or
                // SetLeftTextBoxFocus, so it is not -1 here.
                focusedTextBox.Text = focusedTextBox.Text.Insert(_caretIndex, field);
                focusedTextBox.CaretIndex = _caretIndex + field.Length;
            }

            focusedTextBox.Focus();

            // keepFocus true keeps keyboard focus in the box just edited.
            InitializeControlVariables(null, true);
        }

        /// <summary>
        /// LostFocus is the last point where the caret and selection are still readable before the
        /// insert-field command takes focus.
        /// </summary>
        private void LeftTextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            InitializeControlVariables(LeftTextBox, true);
        }

        private void CenterTextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            InitializeControlVariables(CenterTextBox, true);
        }

        private void RightTextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            InitializeControlVariables(RightTextBox, true);
        }

        /// <summary>
        /// A non-null box records its caret and selection; null clears them and, when keepFocus is
        /// false, moves focus out of whichever box holds it.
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
                if (LeftTextBox.IsFocused)
                {
                    LeftTextBox.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Up));
                }
                else if (CenterTextBox.IsFocused)
                {
                    CenterTextBox.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Up));
                }
                else if (RightTextBox.IsFocused)
                {
                    RightTextBox.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Up));
                }
            }

            _focusedTextBox = null;
            // -1 means no caret is recorded; it is read only while a box is recorded.
            _caretIndex = -1;
            _selectedText = string.Empty;
        }

        /// <summary>
        /// Also records the left box with the caret at the end of its text, so a field can be
        /// inserted at once. Example: for text "Page", _caretIndex becomes 4.
        /// </summary>
        public void SetLeftTextBoxFocus()
        {
            LeftTextBox.Focus();

            _focusedTextBox = LeftTextBox;
            _caretIndex = 0;
            if (_focusedTextBox.Text.Length > 0)
            {
                _caretIndex = _focusedTextBox.Text.Length;
            }
        }

        /// <summary>
        /// Sets input focus to the focused text box, if any focus is set. Otherwise sets input focus to the default text box - Left.
        /// </summary>
        public void SetFocus()
        {
            if (_focusedTextBox != null)
            {
                _focusedTextBox.Focus();
            }
            else
            {
                SetLeftTextBoxFocus();
            }
        }

        /// <summary>
        /// Returns boolean if text box on the left is focused.
        /// </summary>
        /// <returns>bool if true, if false not</returns>
        public bool IsFocusOnLeft()
        {
            if (_focusedTextBox == null)
            {
                return false;
            }
            if (_focusedTextBox == LeftTextBox)
            {
                return true;
            }
            return false;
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

        /// <summary>
        /// Returns boolean if text box on the right is focused.
        /// </summary>
        /// <returns>bool if true, if false not</returns>
        public bool IsFocusOnRight()
        {
            if (_focusedTextBox == null)
            {
                return false;
            }
            if (_focusedTextBox == RightTextBox)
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
