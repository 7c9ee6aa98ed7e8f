using System.Windows.Controls;
using System.Windows.Input;
using Solrotec.LossReserving.UI.Common.Helpers;

namespace Solrotec.LossReserving.UI.Views.Printing.UserControls
{
    /// <summary>
    /// Interaction logic for TableDataUserControl.xaml
    /// </summary>
    public partial class TableDataUserControl
    {
        /// <summary>
        /// Only which box last had focus is kept; this preview never records caret or selection
        /// because insertion is not allowed.
        /// </summary>
        private TextBox _focusedTextBox;

        public TableDataUserControl()
        {
            InitializeComponent();

            InitializeControlVariables(null, false);

            // Fixed sample rows shown as a preview of the printed table layout.
            CenterTextBox.Text = "Period      Column\r\n Label      Header\r\n—————    —————\r\n 2010       123456\r\n 2011       123456";
        }

        /// <summary>
        /// Method used to check if we can insert field into TextBox
        /// </summary>
        /// <returns></returns>
        public bool CanInsertField()
        {
            // Always false: fields are never inserted into the sample data preview.
            return false;
        }

        /// <summary>
        /// Method used to reset set inner focus.
        /// </summary>
        public void ResetFocus()
        {
            InitializeControlVariables(null, false);
        }

        private void CenterTextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            InitializeControlVariables(CenterTextBox, true);
        }

        /// <summary>
        /// A non-null box is recorded; null clears the record and, when keepFocus is false, moves
        /// focus out of the box.
        /// </summary>
        private void InitializeControlVariables(TextBox focusedTextBox, bool keepFocus)
        {
            if (focusedTextBox != null)
            {
                _focusedTextBox = focusedTextBox;

                return;
            }

            if (!keepFocus && CenterTextBox.IsFocused)
            {
                CenterTextBox.MoveFocus(new TraversalRequest(System.Windows.Input.FocusNavigationDirection.Up));
            }

            _focusedTextBox = null;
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
            if (Equals(_focusedTextBox, this.CenterTextBox))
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
