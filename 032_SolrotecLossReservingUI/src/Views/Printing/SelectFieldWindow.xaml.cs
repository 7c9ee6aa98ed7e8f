/*
 * Dialog that shows a PrintingSelectFieldViewModel and closes with a true dialog result when the
 * OK button is clicked or the selected-fields list is double-clicked, so the caller can then read
 * the choices through ViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solrotec.LossReserving.UI.ViewModel.Printing;

namespace Solrotec.LossReserving.UI.Views.Printing
{
    /// <summary>
    /// Interaction logic for SelectFieldWindow.xaml
    /// </summary>
    public partial class SelectFieldWindow : Window
    {
        public SelectFieldWindow(PrintingSelectFieldViewModel viewModel)
            : base()
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }

        public PrintingSelectFieldViewModel ViewModel
        {
            // This is a direct cast, so it throws if DataContext has been replaced by an object of
            // another type.
            get { return (PrintingSelectFieldViewModel)DataContext; }
        }

        private void CloseOk()
        {
            // Setting DialogResult works only when the window was opened with ShowDialog, which
            // then returns true to the caller.
            DialogResult = true;
            Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            CloseOk();
        }

        private void SelectedFieldsListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CloseOk();
        }
    }
}
