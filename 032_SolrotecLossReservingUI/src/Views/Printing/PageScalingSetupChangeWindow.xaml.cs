/*
 * Dialog for page scaling: the view model is bound as DataContext, edited through the XAML
 * controls, and read back by the caller via ViewModel.
 */
using Solrotec.LossReserving.UI.ViewModel.Printing;
using System.Windows;

namespace Solrotec.LossReserving.UI.Views.Printing
{
    /// <summary>
    /// Interaction logic for PageScalingSetupChangeWindow.xaml
    /// </summary>
    public partial class PageScalingSetupChangeWindow : Window
    {
        public PageScalingSetupChangeWindow(PrintingPageScalingSetupChangeViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        public PrintingPageScalingSetupChangeViewModel ViewModel
        {
            get { return (PrintingPageScalingSetupChangeViewModel)DataContext; }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Makes ShowDialog return true; closing the window any other way makes it return
            // false.
            DialogResult = true;
            Close();
        }
    }
}
