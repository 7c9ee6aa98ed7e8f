using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.ViewModel.VM;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for SelectSegmentsControl.xaml
    /// </summary>
    [Export("SelectSegmentsControl", typeof(UserControl))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class SelectSegmentsControl
    {
        /// <summary>
        /// Exported as a UserControl under this contract name. NonShared gives every import its own
        /// instance.
        /// </summary>
        public SelectSegmentsControl()
        {
            InitializeComponent();
            // Splits of a lazily loading segment are fetched when the grid first shows them.
            SelectSegmentsGrid.ItemsSourceChanged += async (s, e) =>
            {
                if (SelectSegmentsGrid.ItemsSource is ISelectableItemContainer container && container.IsLazy)
                    await container.DoLazyAction();
            };
        }

        private void SelectAllButton_Click(object sender, RoutedEventArgs e)
        {
            SetAllSelected(true);
        }

        private void UnselectAllButton_Click(object sender, RoutedEventArgs e)
        {
            SetAllSelected(false);
        }

        /// <summary>
        /// Ticks or unticks every split of the dialog's (a DataConnectionViewModel's) segment tree.
        /// </summary>
        private async void SetAllSelected(bool isSelected)
        {
            if (DataContext is DataConnectionViewModel viewModel)
                await viewModel.Queries.SelectAll(isSelected);
        }
    }
}
