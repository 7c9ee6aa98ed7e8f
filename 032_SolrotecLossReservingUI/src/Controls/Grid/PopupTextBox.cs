using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Solrotec.LossReserving.UI.Controls.Grid
{
    /// <summary>
    /// The editor of a text cell: a text box in a popup over the cell, so that long or wrapped
    /// text can take more room than the cell has. TextChanged passes on the text box's changes
    /// with the popup text box as sender; Closed is raised when the popup closes (for instance
    /// when the user clicks elsewhere).
    /// </summary>
    public class PopupTextBox : Border
    {
        private bool _stopping;

        public PopupTextBox()
        {
            TextBox = new TextBox
            {
                MinWidth = 60,
                AcceptsTab = false,
            };
            TextBox.TextChanged += (s, e) => TextChanged?.Invoke(this, e);
            TextBox.PreviewKeyDown += TextBox_PreviewKeyDown;
            Popup = new Popup
            {
                Child = TextBox,
                PlacementTarget = this,
                Placement = PlacementMode.RelativePoint,
                StaysOpen = false,
                AllowsTransparency = false,
            };
            Popup.Closed += Popup_Closed;
        }

        public TextBox TextBox { get; private set; }

        public Popup Popup { get; private set; }

        public event TextChangedEventHandler TextChanged;

        public event EventHandler Closed;

        /// <summary>
        /// Opens the popup over the cell with the text box at least as large as the cell, and
        /// gives it the keyboard focus.
        /// </summary>
        public void ShowTextBox()
        {
            _stopping = false;
            TextBox.MinWidth = Math.Max(TextBox.MinWidth, ActualWidth);
            TextBox.MinHeight = ActualHeight;
            Popup.IsOpen = true;
            TextBox.Focus();
            Keyboard.Focus(TextBox);
        }

        /// <summary>
        /// Closes the popup as editing ends.
        /// </summary>
        public void PrepareToStop()
        {
            _stopping = true;
            Popup.IsOpen = false;
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape drops the popup (and with it the edit, through Closed).
            if (e.Key == Key.Escape)
            {
                Popup.IsOpen = false;
                e.Handled = true;
            }
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            if (!_stopping)
            {
                Closed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
