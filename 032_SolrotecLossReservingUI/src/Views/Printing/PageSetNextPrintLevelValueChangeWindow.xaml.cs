/*
 * Modal dialog that edits the next print level value through the
 * PrintingSetPrintLevelValueChangeViewModel set as its DataContext. OK sets DialogResult to true
 * and closes the window, and the caller reads the edits through the ViewModel property.
 */
using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Printing;

namespace Solrotec.LossReserving.UI.Views.Printing
{
    /// <summary>
    /// Interaction logic for PageSetNextPrintLevelValueChangeWindow.xaml
    /// </summary>
    public partial class PageSetNextPrintLevelValueChangeWindow : Window
    {
        public PageSetNextPrintLevelValueChangeWindow(PrintingSetPrintLevelValueChangeViewModel viewModel)
        {
            InitializeComponent();

            this.DataContext = viewModel;
        }

        public PrintingSetPrintLevelValueChangeViewModel ViewModel => (PrintingSetPrintLevelValueChangeViewModel)DataContext;

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
