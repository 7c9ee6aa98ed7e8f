/*
 * Dialog that binds its controls to a page-size view model and signals acceptance by setting a
 * true dialog result.
 */
using Solrotec.LossReserving.UI.ViewModel.Printing;
using System.Windows;

namespace Solrotec.LossReserving.UI.Views.Printing
{
    /// <summary>
    /// Interaction logic for PageSizeSetupChangeWindow.xaml
    /// </summary>
    public partial class PageSizeSetupChangeWindow : Window
    {
        public PageSizeSetupChangeWindow(PrintingPageSizeSetupChangeViewModel viewModel)
        {
            InitializeComponent();
            // Assigned after InitializeComponent so that bindings built from the XAML pick up this
            // view model.
            DataContext = viewModel;
        }

        public PrintingPageSizeSetupChangeViewModel ViewModel
        {
            get { return (PrintingPageSizeSetupChangeViewModel)DataContext; }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
