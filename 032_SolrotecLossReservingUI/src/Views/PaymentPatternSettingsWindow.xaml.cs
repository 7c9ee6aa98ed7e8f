/*
 * Modal settings dialog bound to a PaymentPatternSettingsVM; OK applies the view model, then sets
 * DialogResult true, which closes the dialog.
 */
using System.Windows;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for PaymentPatternSettingsWindow.xaml
    /// </summary>
    public partial class PaymentPatternSettingsWindow : Window
    {

        public PaymentPatternSettingsWindow(PaymentPatternSettingsVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            ((PaymentPatternSettingsVM)DataContext).Apply();
            DialogResult = true;
        }
    }
}
