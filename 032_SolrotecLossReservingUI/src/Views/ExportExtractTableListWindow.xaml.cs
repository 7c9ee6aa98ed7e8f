/*
 * A window listing extract tables for export, with its view model injected through MEF as the
 * DataContext. Drops, deletes, sorting and reordering are all passed to the view model. This
 * code-behind only keeps the selection and the header arrow in step. Sorting by a header shows an
 * arrow on that column. Moving an item up or down clears the arrow, because the list is no longer
 * in sorted order.
 */
using Belnevan.Client.Common;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Token = Belnevan.Client.Common.Token;
using ExtractListViewModel = Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels.TableListViewModelForExtractTableListExport;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for ExportExtractTableListWindow.xaml
    /// </summary>
    public partial class ExportExtractTableListWindow : Window
    {
        /// <summary>
        /// Tracked so the previous column's arrow is removed when another column, or a manual move,
        /// takes over.
        /// </summary>
        private GridViewColumn _lastColumnSorted;

        public ExportExtractTableListWindow()
        {
            InitializeComponent();
        }

        [Import]
        public ExtractListViewModel ViewModel
        {
            // The view model is the DataContext, so the XAML bindings resolve against it.
            get { return DataContext as ExtractListViewModel;}
            set { DataContext = value; }
        }

        private void ListView_Drop(object sender, DragEventArgs e)
        {
            // A navigation node is tried first. A token is read only when no node is present.
            var navNodeElement = e.Data.GetData(typeof(UI.ViewModel.VM.NavNodeElement)) as UI.ViewModel.VM.NavNodeElement;
            if (navNodeElement != null)
            {
                ViewModel.DropTarget(navNodeElement);
            }
            else
            {
                var rpToken = e.Data.GetData(typeof(RPToken)) as RPToken;
                if (rpToken != null)
                {
                    ViewModel.DropTarget((Token)rpToken);
                }
            }
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is enabled only while at least one row is selected.
            e.CanExecute = ListView.SelectedItems.Count > 0;
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.DeleteItems(ListView.SelectedItems);
        }

        private void ColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            var header = e.OriginalSource as GridViewColumnHeader;
            // The padding header is the filler area right of the last column, so clicks there are
            // ignored.
            if (header == null || 
                header.Role == GridViewColumnHeaderRole.Padding)
                return;

            var column = header.Column;
            // Columns without a plain DisplayMemberBinding have no property path and cannot be
            // sorted.
            var binding = column?.DisplayMemberBinding as Binding;
            if (binding == null)
                return;

            // A null direction means the view model applied no sort, so the arrow is left as it
            // was.
            var sortDirection = ViewModel.Sort(binding.Path.Path);
            if (sortDirection != null)
            {
                UpdateSortIndicator(column, (ListSortDirection) sortDirection);
            }

            e.Handled = true;
        }

        private void UpdateSortIndicator(GridViewColumn column, ListSortDirection direction)
        {
            if (column != null)
            {
                column.HeaderTemplate = direction == ListSortDirection.Ascending
                    ? ListView.Resources["HeaderTemplateArrowUp"] as DataTemplate
                    : ListView.Resources["HeaderTemplateArrowDown"] as DataTemplate;
            }

            // Example: sort column A, then B. B gets an arrow and A's template is reset. A null
            // column clears the old arrow and stores null.
            if (_lastColumnSorted != null &&
                _lastColumnSorted != column)
                _lastColumnSorted.HeaderTemplate = null;

            _lastColumnSorted = column;
        }

        private void MoveUp(object sender, ExecutedRoutedEventArgs e)
        {
            UpdateSelectedItem(ViewModel.MoveUp(ListView.SelectedIndex));
            // Passing null removes any arrow, since reordering by hand breaks the sorted order.
            UpdateSortIndicator(null, ListSortDirection.Ascending);
        }

        private void MoveDown(object sender, ExecutedRoutedEventArgs e)
        {
            UpdateSelectedItem(ViewModel.MoveDown(ListView.SelectedIndex));
            UpdateSortIndicator(null, ListSortDirection.Ascending);
        }

        private void UpdateSelectedItem(int index)
        {
            // Moves the collection view's current item as well, so the current item and the
            // selection agree.
            CollectionViewSource.GetDefaultView(ListView.ItemsSource).MoveCurrentToPosition(index);
            ListView.SelectedIndex = index;
        }

        private void CanMoveUp(object sender, CanExecuteRoutedEventArgs e)
        {
            // Needs exactly one selected row that is not the first.
            e.CanExecute = ListView != null &&
                           ListView.SelectedItems.Count == 1 &&
                           ListView.SelectedIndex > 0;
            // Stops the query here so that outer command bindings cannot enable the move.
            e.ContinueRouting = false;
        }

        private void CanMoveDown(object sender, CanExecuteRoutedEventArgs e)
        {
            // Example: with 5 items, index 4 is the last, so moving down is disabled.
            e.CanExecute = ListView != null &&
                           ListView.SelectedItems.Count == 1 &&
                           ListView.SelectedIndex < ListView.Items.Count - 1;
            e.ContinueRouting = false;
        }

        public void CleanUp()
        {
        }

        public bool Replace { get; set; }
    }
}
