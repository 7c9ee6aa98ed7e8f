/*
 * Code-behind for an interpolation-settings dialog. OK reports acceptance through DialogResult =
 * true and closes the window, so ShowDialog returns true to the caller.
 */
using System.Windows;
using System.Windows.Controls;

using Solrotec.LossReserving.UI.ViewModel;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for HistoricalFactorsInterpolationSettings.xaml
    /// </summary>
    public partial class HistoricalFactorsInterpolationSettings : Window
    {
        public HistoricalFactorsInterpolationSettings()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

    }
}
