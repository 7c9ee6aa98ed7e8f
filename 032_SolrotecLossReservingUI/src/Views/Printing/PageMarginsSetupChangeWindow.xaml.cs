/*
 * Dialog binding its controls to a page-margins view model and reporting OK as a true dialog
 * result.
 */
using Solrotec.LossReserving.UI.ViewModel.Printing;
using System.Windows;

namespace Solrotec.LossReserving.UI.Views.Printing
{
    /// <summary>
    /// Interaction logic for PageMarginsSetupChangeWindow.xaml
    /// </summary>
    public partial class PageMarginsSetupChangeWindow : Window
    {
        public PageMarginsSetupChangeWindow(PrintingPageMarginsSetupChangeViewModel viewModel)
        {
            InitializeComponent();
            // Bindings from the XAML resolve against this object once it is set.
            DataContext = viewModel;
        }

        public PrintingPageMarginsSetupChangeViewModel ViewModel
        {
            get { return (PrintingPageMarginsSetupChangeViewModel)DataContext; }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Valid only when the window was opened with ShowDialog, which then returns true.
            DialogResult = true;
            Close();
        }
    }
}
