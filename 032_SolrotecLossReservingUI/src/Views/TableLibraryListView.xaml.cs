using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using System.Windows.Media;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for TableLibraryListView.xaml
    /// </summary>
    public partial class TableLibraryListView : ListView
    {
        public TableLibraryListView()
        {
            this.InitializeComponent();
        }
        private void SecondaryNavigationControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // This checks the selected item, not the one under the pointer; with no selection the
            // menu is suppressed.
            if (this.SelectedItem is RPListItemVM)
            {
                return; // Affords mouse right button context menu for list items
            }
            // Stop propagation in all other cases
            e.Handled = true;
        }

        private void SecondaryNavigationControl_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Allow opening result by double-clicking on an item.
            // Double clicks outside of an item are swallowed.
            FrameworkElement originalSource = e.OriginalSource as FrameworkElement;
            // Climbs from the clicked element until it reaches an item or the list itself; a
            // source that is not a FrameworkElement ends at null.
            while (originalSource != null
                && !(originalSource is ListViewItem)
                && !(originalSource is ListView))
            {
                originalSource = VisualTreeHelper.GetParent(originalSource) as FrameworkElement;
            }

            if (!(originalSource is ListViewItem))
            {
                e.Handled = true;
            }
        }
    }
}
