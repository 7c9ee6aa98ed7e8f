/*
 * Asks for an integer limit. OK is enabled only while the text parses as an Int32, and clicking it
 * sets DialogResult to true, which closes a dialog shown with ShowDialog. The caller then reads
 * the number through GetLimitValue.
 */
using System;
using System.Windows;

namespace Solrotec.LossReserving.UI.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for LimitInputDialog.xaml
    /// </summary>
    public partial class LimitInputDialog : System.Windows.Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public LimitInputDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the limit value that the user has input
        /// </summary>
        public int GetLimitValue()
        {
            int limitValue;
            // Unparseable text falls back to 0, for example "12a", or "3000000000", which exceeds
            // Int32.MaxValue.
            if (Int32.TryParse(txtLimitAmount.Text, out limitValue))
            {
                return limitValue;
            }
            return 0;
        }

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            txtLimitAmount.Focus();
        }

        private void txtLimitAmount_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            int limitValue;
            // Empty text disables OK, while "-5" enables it because negative numbers parse.
            btnDialogOk.IsEnabled = Int32.TryParse(txtLimitAmount.Text, out limitValue);
        }
    }
}
