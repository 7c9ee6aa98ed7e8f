/*
 * Dialog for Excel export options, bound to the view model passed to its constructor. OK closes it
 * with a true dialog result. A click on the select column header of the segments list toggles the
 * selection of every segment at once.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Export;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for ExportToExcelOptionsWindow.xaml
    /// </summary>
    public partial class ExportToExcelOptionsWindow : Window
    {
        public ExportToExcelOptionsWindow(ExportToExcelOptionsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        public ExportToExcelOptionsViewModel ViewModel => (ExportToExcelOptionsViewModel)DataContext;

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void SegmentsColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            // Only events whose Source is the ListView are handled here.
            if (!(e.Source is ListView list)) return;

            // Only clicks on the SegmentSelectHeader column header count. Clicks on other headers,
            // or anywhere else in the list, return here.
            if (!(e.OriginalSource is GridViewColumnHeader header) || header.Column != SegmentSelectHeader) return;

            // If every item is already selected, the click clears them all; if even one is
            // unselected, it selects them all. An empty list counts as all selected, and the loop
            // then does nothing.
            bool oldState = list.Items.Cast<ISelectable>().All(i => i.IsSelected);

            foreach (var item in list.Items)
            {
                ((ISelectable)item).IsSelected = !oldState;
            }
        }
    }
}
