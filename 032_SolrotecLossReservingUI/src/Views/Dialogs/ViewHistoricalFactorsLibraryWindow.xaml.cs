/*
 * Shows the historical factors library that is current in the manager's library collection,
 * wrapped in a new view model. When the window unloads, disposal of its children is queued at
 * background priority.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Solrotec.LossReserving.UI.Common.Helpers;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Syncfusion.Windows.Controls.Grid;

namespace Solrotec.LossReserving.UI.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for ViewHistoricalFactorsLibraryWindow.xaml
    /// </summary>
    public partial class ViewHistoricalFactorsLibraryWindow : Window
    {
        public ViewHistoricalFactorsLibraryWindow()
        {
            InitializeComponent();
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Dispatcher.InvokeAsync(() => {
                DisposeHelper.DisposeAllChildren(this);
            }, System.Windows.Threading.DispatcherPriority.Background);

        }

        public ViewHistoricalFactorsLibraryWindow(HistoricalFactorsManagerViewModel historicalFactorsManagerViewModel) : this()
        {
            HistoricalFactorsManagerViewModel = historicalFactorsManagerViewModel;
            // Casting a null current item yields null, so the wrapper can be given null. A current
            // item of another type throws here.
            var historicalFactorsLibraryVM = (ViewModel.Model.HistoricalFactorsLibrary)HistoricalFactorsManagerViewModel.HistoricalFactorsLibraries.CurrentItem;
            // The window edits through this new wrapper, not the library object held in the
            // collection.
            DataContext = new HistoricalFactorsLibraryVM(historicalFactorsLibraryVM);
        }

        public HistoricalFactorsManagerViewModel HistoricalFactorsManagerViewModel { get; set; }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The Comments field does not have LostFocus triggers bound to it
            // this just ensures that something typed in the box gets committed.
            CommentsTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();

            // No DialogResult is set, so closing here does not report a true result to the caller.
            Close();
        }
    }
}
