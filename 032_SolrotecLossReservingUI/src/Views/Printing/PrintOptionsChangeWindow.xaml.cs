/*
 * Modal dialog that edits print options through the PrintingPrintOptionsChangeViewModel set as its
 * DataContext. OK sets DialogResult to true and closes the window, and the caller reads the
 * changes through the ViewModel property.
 */
using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Printing;

namespace Solrotec.LossReserving.UI.Views.Printing
{
    /// <summary>
    /// Interaction logic for PrintOptionsChangeWindow.xaml
    /// </summary>
    public partial class PrintOptionsChangeWindow : Window
    {
        public PrintOptionsChangeWindow(PrintingPrintOptionsChangeViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;

        }

        public PrintingPrintOptionsChangeViewModel ViewModel => (PrintingPrintOptionsChangeViewModel)DataContext;
        
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
