/*
 * Modal dialog that edits the next page number through the PrintingNextPageNumberChangeViewModel
 * set as its DataContext. OK sets DialogResult to true and closes the window, and the caller reads
 * the edited values through the ViewModel property.
 */
using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Printing;

namespace Solrotec.LossReserving.UI.Views.Printing
{
    /// <summary>
    /// Interaction logic for PageNextPageNumberChangeWindow.xaml
    /// </summary>
    public partial class PageNextPageNumberChangeWindow : Window
    {
        public PageNextPageNumberChangeWindow(PrintingNextPageNumberChangeViewModel viewModel)
        {
            InitializeComponent();

            this.DataContext = viewModel;
        }

        public PrintingNextPageNumberChangeViewModel ViewModel => (PrintingNextPageNumberChangeViewModel)DataContext;

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
