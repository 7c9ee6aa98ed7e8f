/*
 * Code-behind for a window that lists export items held by an imported view model, which serves as
 * its DataContext. Items dropped onto the list are passed to the view model by payload type.
 * Delete, sort and move commands read the ListView selection and leave the list changes to the
 * view model. The window itself only tracks which column header shows a sort arrow, and it clears
 * that arrow after any move.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Belnevan.Client.Common;
using Solrotec.LossReserving.UI.ViewModel;
using Syncfusion.PivotAnalysis.Base;
using Syncfusion.XlsIO;
using System.IO;
using Syncfusion.Windows.Tools.Controls;
using System.ComponentModel;
using Solrotec.LossReserving.UI.ViewModel.Navigation;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for ExportWindow.xaml
    /// </summary>
    public partial class ExportWindow : Window, ICloseableWindow
    {
        /// <summary>
        /// Column whose header currently shows a sort arrow, or null when none does, so the arrow
        /// can be removed when another column is sorted or an item is moved.
        /// </summary>
        private GridViewColumn _lastColumnSorted;

        public ExportWindow()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Checks payload types in a fixed order and passes only the first match to the view model;
        /// unmatched data is ignored.
        /// </summary>
        private void ListView_Drop(object sender, System.Windows.DragEventArgs e)
        {
            var navNodeElement = e.Data.GetData(typeof(NavNodeElement)) as NavNodeElement;
            if (navNodeElement != null)
            {
                VM.DropTarget(navNodeElement);
            }
            else
            {
                var rpToken = e.Data.GetData(typeof(RPToken)) as RPToken;
                if (rpToken != null)
                {
                    VM.DropTarget(rpToken);
                }
                else
                {
                    var viewReference = e.Data.GetData(typeof(ViewReference)) as ViewReference;
                    // A view reference that is a compilation is not passed on, and the stochastic
                    // token check runs instead.
                    if (viewReference != null && !viewReference.IsCompilation)
                    {
                        VM.DropTarget(viewReference);
                    }
                    else
                    {
                        var stochasticToken = e.Data.GetData(typeof(StochasticToken)) as StochasticToken;
                        if (stochasticToken != null)
                        {
                            VM.DropTarget(stochasticToken);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// MEF fills this import through the setter, which stores the view model as DataContext, so
        /// bindings and code share one object; the getter returns null if DataContext holds another
        /// type.
        /// </summary>
        [Import]
        public TableListViewModelForExport VM
        {
            get
            {
                return this.DataContext as TableListViewModelForExport;
            }
            set
            {
                this.DataContext = value;
            }

        }
        #region Delete Logic
        void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is enabled only while at least one row is selected.
            e.CanExecute = (this.ListView.SelectedItems.Count > 0);
        }

       
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            VM.DeleteItems(this.ListView.SelectedItems);
        }

        #endregion

        #region Sorting Logic

        /// <summary>
        /// Sorts by the clicked column's binding path; padding headers, missing columns and columns
        /// without a plain Binding leave the event unhandled.
        /// </summary>
        private void ColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            var headerClicked = e.OriginalSource as GridViewColumnHeader;
            if (headerClicked == null || headerClicked.Role == GridViewColumnHeaderRole.Padding)
                return;

            var column = headerClicked.Column;
            if (column == null)
                return;

            var currentBinding = column.DisplayMemberBinding as Binding;
            if (currentBinding == null)
                return;

            // The view model returns the new direction, or null, in which case the header arrows
            // are left unchanged though the click is still marked handled.
            var sortDirection = this.VM.Sort(currentBinding.Path.Path);
            if(sortDirection != null)
            {
                UpdateSortIndicator(column, sortDirection.Value);
            }
            e.Handled = true;
            return;
        }

        /// <summary>
        /// With a null column no arrow is set, and the previous arrow is removed because null
        /// differs from it; the direction is then unused.
        /// </summary>
        private void UpdateSortIndicator(GridViewColumn column, System.ComponentModel.ListSortDirection direction)
        {
            if (column != null)
            {
                if (direction == System.ComponentModel.ListSortDirection.Ascending)
                {
                    column.HeaderTemplate = this.ListView.Resources["HeaderTemplateArrowUp"] as DataTemplate;
                }
                else
                {
                    column.HeaderTemplate = this.ListView.Resources["HeaderTemplateArrowDown"] as DataTemplate;
                }
            }

            if (_lastColumnSorted != null && _lastColumnSorted != column)
            {
                _lastColumnSorted.HeaderTemplate = null;
            }

            _lastColumnSorted = column;
        }
        #endregion

        #region Moving logic
        private void MoveUp(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The view model returns the moved item's new index, which becomes the selection.
            UpdateSelectedItem(this.VM.MoveUp(this.ListView.SelectedIndex));
            UpdateSortIndicator(null, System.ComponentModel.ListSortDirection.Ascending);
        }

        private void MoveDown(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            UpdateSelectedItem(this.VM.MoveDown(this.ListView.SelectedIndex));
            UpdateSortIndicator(null, System.ComponentModel.ListSortDirection.Ascending);
        }

        private void UpdateSelectedItem(int index)
        {
            // Moving the default view's current position along with SelectedIndex keeps the
            // collection view's current item matching the selection.
            System.Windows.Data.CollectionViewSource.GetDefaultView(this.ListView.ItemsSource).MoveCurrentToPosition(index);
            this.ListView.SelectedIndex = index;
        }

        private void CanMoveUp(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Needs exactly one selected row that is not the first; ContinueRouting false keeps
            // the query from reaching outer elements.
            e.CanExecute = this.ListView != null && this.ListView.SelectedItems.Count == 1 && this.ListView.SelectedIndex > 0;
            e.ContinueRouting = false;
        }

        private void CanMoveDown(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // With 5 items, index 4 cannot move down because 4 < 4 is false.
            e.CanExecute = this.ListView != null && this.ListView.SelectedItems.Count == 1 && this.ListView.SelectedIndex < this.ListView.Items.Count - 1;
            e.ContinueRouting = false;
        }
        #endregion
        public void CleanUp()
        {
            // no cleanup at the moment
        }

        public bool Replace { get; set; }
    }

   
}
