using System.Windows.Controls;
using Solrotec.LossReserving.UI.Common.Helpers;

namespace Solrotec.LossReserving.UI.Views.Printing.UserControls
{
    /// <summary>
    /// Interaction logic for PageFooterUserControl.xaml
    /// </summary>
    public partial class PageFooterUserControl
    {
        /// <summary>
        /// The text box that last lost focus, with its caret and selection captured at that moment,
        /// so a field chosen elsewhere can be inserted where the user was typing.
        /// </summary>
        private TextBox _focusedTextBox;
        private int _caretIndex;
        private string _selectedText;

        public PageFooterUserControl()
        {
            InitializeComponent();

            // Starting with no remembered box makes CanInsertField false until the user has been
            // in one of the boxes.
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

            // Whitespace-only selections are treated as no selection, so the field is inserted at
            // the caret instead of replacing them.
            if (!string.IsNullOrWhiteSpace(_selectedText))
            {
                focusedTextBox.SelectedText = field;
                // After replacing the selection, SelectionStart is where the field begins, so
                // adding its length puts the caret just after it.
                focusedTextBox.CaretIndex = focusedTextBox.SelectionStart + field.Length;
                // The field remains selected after the replace; setting an empty SelectedText here
                // runs after the caret was moved, which clears that selection.
                focusedTextBox.SelectedText = string.Empty;
            }
            else
            {
                // _caretIndex comes from the last LostFocus and is never -1 here, because a
                // non-null _focusedTextBox always comes with a captured caret.
                focusedTextBox.Text = focusedTextBox.Text.Insert(_caretIndex, field);
                focusedTextBox.CaretIndex = _caretIndex + field.Length;
            }

            focusedTextBox.Focus();

            // keepFocus is true, so the box keeps the focus just given back, and the next
            // LostFocus captures a fresh caret and selection.
            InitializeControlVariables(null, true);
        }

        private void LeftTextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // LostFocus fires when the user leaves for the insert-field command, so this is the
            // last point where the caret and selection can be read.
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
        /// A non-null box records its caret and selection; null clears the record, and with
        /// keepFocus false it also moves keyboard focus out of any box of this control.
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
                    // Focus is moved upward out of the box so no stale text box still holds
                    // keyboard focus after the reset.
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
            // -1 marks that no caret is recorded; it is only read while _focusedTextBox is
            // non-null.
            _caretIndex = -1;
            _selectedText = string.Empty;
        }

        public void SetLeftTextBoxFocus()
        {
            LeftTextBox.Focus();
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
