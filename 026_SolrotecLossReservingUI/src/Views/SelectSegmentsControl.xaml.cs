/*
 * Code-behind for a panel listing data-connection segments, with buttons that select or clear
 * every one of them at once. Both buttons go through one helper, which works only when the
 * DataContext is a DataConnectionViewModel.
 */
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
        public SelectSegmentsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets IsSelected to true on every segment.
        /// </summary>
        private void SelectAllButton_Click(object sender, RoutedEventArgs e)
        {
            SetAllSelected(true);
        }

        /// <summary>
        /// Sets IsSelected to false on every segment.
        /// </summary>
        private void UnselectAllButton_Click(object sender, RoutedEventArgs e)
        {
            SetAllSelected(false);
        }

        /// <summary>
        /// Marks every segment of the dialog (a DataConnectionViewModel) to be loaded or not.
        /// </summary>
        private void SetAllSelected(bool isSelected)
        {
            // With any other DataContext, including null, the buttons do nothing.
            if (DataContext is DataConnectionViewModel viewModel)
                foreach (var segment in viewModel.Segments)
                    segment.IsSelected = isSelected;
        }
    }
}
