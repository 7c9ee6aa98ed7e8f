/*
 * Dialog that lets the user edit page orientation through its bound view model and confirms with a
 * true dialog result.
 */
using Solrotec.LossReserving.UI.ViewModel.Printing;
using System.Windows;

namespace Solrotec.LossReserving.UI.Views.Printing
{
    /// <summary>
    /// Interaction logic for PageOrientationSetupChangeWindow.xaml
    /// </summary>
    public partial class PageOrientationSetupChangeWindow : Window
    {
        public PageOrientationSetupChangeWindow(PrintingPageOrientationSetupChangeViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        public PrintingPageOrientationSetupChangeViewModel ViewModel
        {
            // The cast throws if DataContext was replaced by another type, and returns null if
            // DataContext is null.
            get { return (PrintingPageOrientationSetupChangeViewModel)DataContext; }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
