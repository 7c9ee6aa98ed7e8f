/*
 * Code-behind for a window where the user builds an ordered printing list and exports it to PDF.
 * The list holds content dropped from elsewhere and directive rows such as page breaks,
 * orientation, margins, titles and print-level changes. Drag and drop, the move-up and move-down
 * commands, the clear buttons, and file or database load and save all change the list through
 * PrintingToFileViewModel, and many of these changes end with CalculatePrintLevel, which builds a
 * new PrintLevelService over the whole list. Directive rows are created from small setup dialogs
 * and reopened on double-click; where a dialog edits a copy, the values are written back only on
 * OK. The first row is cast to the page setup composite item, whose titles seed several dialogs,
 * and the level definitions come from the view model's composite item. Printing asks for job
 * options, copies them into the project and runs a PDF print service behind a modal wait dialog.
 */
using Belnevan.Client.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Dialogs;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Solrotec.LossReserving.UI.ViewModel.Printing;
using Solrotec.LossReserving.UI.ViewModel.VM;
using MessageBox = System.Windows.MessageBox;

namespace Solrotec.LossReserving.UI.Views.Printing
{
    /// <summary>
    /// Interaction logic for PrintToFileWindow.xaml
    /// </summary>
    public partial class PrintToFileWindow : Window, ICloseableWindow
    {
        /// <summary>
        /// The column whose header currently shows a sort arrow template. UpdateSortIndicator
        /// clears its template when another column, or null, takes its place, so at most one header
        /// carries an arrow at a time.
        /// </summary>
        private GridViewColumn _lastColumnSorted;
        /// <summary>
        /// Set in PrintButton_Click from a temporary background-priority dispatcher context, which
        /// is restored right after the scheduler is captured.
        /// </summary>
        private TaskScheduler _uiTaskScheduler;
        /// <summary>
        /// Mouse-down position relative to the window, from GetPosition(null). The drag threshold
        /// in the mouse-move handler is measured from it, and the double-click handler reuses it
        /// for its scroll-bar check.
        /// </summary>
        private Point _startPoint;
        /// <summary>
        /// Set at mouse-down, so a press that began on the list's scroll bar never turns into a
        /// drag, even after the pointer moves off the bar while the button is held.
        /// </summary>
        private bool _isHittingScrollBar;

        /// <summary>
        /// Loads the XAML, then takes the project view model from the shared ObjectManager
        /// instance. The save and load dialogs read and write its last folder and file name, and
        /// printing asks it to recalculate all segments.
        /// </summary>
        public PrintToFileWindow()
        {
            InitializeComponent();
            ProjectViewModel = ObjectManager.Instance.ProjectModel;
        }

        /// <summary>
        /// Filled by MEF composition. The property stores the value as DataContext, so XAML
        /// bindings and this code use one instance. Reading it returns null whenever DataContext
        /// holds some other type, which the clear buttons check for.
        /// </summary>
        [Import]
        public PrintingToFileViewModel ViewModel
        {
            get { return DataContext as PrintingToFileViewModel; }
            set { DataContext = value; }
        }

        public ProjectViewModel ProjectViewModel { get; set; }

        /// <summary>
        /// Records where the press started and whether it landed on the scroll bar. The mouse-move
        /// handler reads both values to decide whether to start a drag.
        /// </summary>
        private void PrintingItemsListView_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._startPoint = e.GetPosition(null);

            // check if user presses on the vertical scroll bar
            // In that case Drag & Drop cannot be started. 
            Point mousePos = e.GetPosition(PrintingItemsListView);
            this._isHittingScrollBar = IsHittingScrollBar(mousePos);
        }

        /// <summary>
        /// Starts a drag of the selected rows once the left button has moved past the system drag
        /// threshold from the press point. Example: with a threshold of 4 pixels, a move from
        /// (100,100) to (103,106) gives diff (-3,-6); 6 exceeds 4 vertically, so the drag begins,
        /// although 3 alone would not.
        /// </summary>
        private void PrintingItemsListView_OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Get the current mouse position
            if (e.LeftButton != MouseButtonState.Pressed) return;
            if (_isHittingScrollBar) return;

            Point mousePos = e.GetPosition(null);
            Vector diff = _startPoint - mousePos;

            if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                // With nothing selected there is nothing to drag, so the press stays an ordinary
                // click.
                if (PrintingItemsListView.SelectedItems.Count == 0)
                    return;

                // The array is sized to the whole selection and filled in selection order.
                // lastIndex only advances for rows that are IPrintingItemViewModel.
                IPrintingItemViewModel[] printingItemViewModels =
                    new IPrintingItemViewModel[PrintingItemsListView.SelectedItems.Count];
                int lastIndex = 0;
                foreach (var selectedItem in PrintingItemsListView.SelectedItems)
                {
                    var vm = selectedItem as IPrintingItemViewModel;
                    if (vm != null)
                    {
                        printingItemViewModels[lastIndex] = vm;
                        lastIndex++;
                    }
                }

                var currentItems = printingItemViewModels.ToList();
                // The drop handler reads the list back under this custom format name. Both strings
                // must stay identical, or dragged rows reach the drop handler as unrecognised data
                // and nothing moves.
                DataObject dataObj = new DataObject("List<PrintingItemViewModel>", currentItems);
                // DoDragDrop blocks until the drop completes. When the user drops back onto this
                // list, the Drop handler below runs before this call returns.
                DragDrop.DoDragDrop(PrintingItemsListView, dataObj, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Hit-tests the point in list-view coordinates and walks up the visual tree from the hit
        /// element. Any ScrollBar ancestor gives true; a miss (null result) or reaching the root
        /// without one gives false.
        /// </summary>
        private bool IsHittingScrollBar(Point point)
        {
            HitTestResult result = VisualTreeHelper.HitTest(PrintingItemsListView, point);
            if (result == null) return false;

            DependencyObject obj = result.VisualHit;
            while (obj != null)
            {
                if (obj is ScrollBar)
                    return true;

                obj = VisualTreeHelper.GetParent(obj);
            }

            return false;
        }

        /// <summary>
        /// Finds the row under the drop point by walking up the parents of the hit visual until a
        /// ListViewItem appears. If the walk reaches the list view itself first, or runs out of
        /// parents, the result is null, and callers treat that as a drop on empty space.
        /// </summary>
        private ListViewItem FindListViewItem(DragEventArgs e)
        {
            ListViewItem item = null;

            // retrieve the visual at the mouse-over position
            DependencyObject obj = VisualTreeHelper.HitTest(this.PrintingItemsListView,
                e.GetPosition(this.PrintingItemsListView)).VisualHit;

            // keep searching for the given type until found or until we hit the top
            DependencyObject myDependencyObject = obj;

            while (myDependencyObject != null)
            {
                if (myDependencyObject is ListViewItem)
                {
                    item = myDependencyObject as ListViewItem;
                    break;
                }

                if (myDependencyObject == PrintingItemsListView)
                {
                    return null;
                }

                myDependencyObject = VisualTreeHelper.GetParent(myDependencyObject);
            }

            return item;
        }

        /// <summary>
        /// Handles three kinds of payload in priority order: a navigation node, a token (RP,
        /// stochastic or view reference), and rows dragged within this list. listIndex is the
        /// target row's position in PrintingItems, or -1 when the drop is below the rows or on
        /// empty space, and the view model receives that value.
        /// </summary>
        private void PrintingItemsListView_Drop(object sender, DragEventArgs e)
        {
            int listIndex = -1;
            ListViewItem item = FindListViewItem(e);
            if (item != null)
            {
                listIndex = ViewModel.PrintingItems.IndexOf((IPrintingItemViewModel)item.DataContext);
            }

            // The target row is selected before the data is handled, so the view shows where the
            // drop landed. A drop on empty space sets SelectedItem to null and clears the
            // selection.
            PrintingItemsListView.SelectedItem = item;
            if (PrintingItemsListView.SelectedItem != null)
            {
                PrintingItemsListView.ScrollIntoView(PrintingItemsListView.SelectedItem);
            }

            // Navigation nodes are checked first, so a data object that carries both a node and a
            // token is handled as a node.
            if (e.Data.GetData(typeof(NavNodeElement)) is NavNodeElement node)
            {
                ViewModel.DropTarget(node, listIndex);
            }
            else
            {
                // GetTokenPayload returns null when none of the three token types is present,
                // which sends control to the branch for rows moved within the list.
                var payload = GetTokenPayload(e);
                if ((payload as ViewReference)?.IsCompilation ?? false)
                    return; // IBNR Comparison invokation is not supported

                if (payload != null)
                {
                    ViewModel.DropTarget(payload, listIndex);
                }
                else
                {
                    // Rows moved within the list arrive as the list stored under the custom format
                    // by the mouse-move handler. A non-null target row is passed as the anchor to
                    // place the rows under; a drop on empty space passes null instead.
                    var lst = e.Data.GetData("List<PrintingItemViewModel>") as List<IPrintingItemViewModel>;
                    if (lst != null)
                    {
                        if (item != null)
                        {
                            ViewModel.MovePrintingItemsUnderSelectedItem(item.DataContext as IPrintingItemViewModel, lst);
                        }
                        else
                        {
                            ViewModel.MovePrintingItemsUnderSelectedItem(null, lst);
                        }
                    }
                }
            }

            // Levels are recomputed after each drop path that reaches this line; the compilation
            // case returns before it.
            CalculatePrintLevel(listIndex);
        }


        /// <summary>
        /// Tries the RP, stochastic and view-reference formats in that order and returns the first
        /// one that casts to Token. GetData yields null for a format that is not present, so the ??
        /// chain falls through to null when none match.
        /// </summary>
        private static Token GetTokenPayload(DragEventArgs e)
        {
            return e.Data.GetData(typeof(RPToken)) as Token ??
            e.Data.GetData(typeof(StochasticToken)) as Token ??
            e.Data.GetData(typeof(ViewReference)) as Token;
        }

        /// <summary>
        /// Scans the selection for its smallest position in Items. With no selection it returns
        /// Int32.MaxValue. Example: rows 4, 2 and 7 selected gives 2.
        /// </summary>
        private int GetLowestSelectedIndex()
        {
            int index = Int32.MaxValue;
            foreach (object item in PrintingItemsListView.SelectedItems)
            {
                var itemIndex = PrintingItemsListView.Items.IndexOf(item);
                if (itemIndex < index)
                    index = itemIndex;
            }

            return index;
        }

        /// <summary>
        /// Counterpart of GetLowestSelectedIndex that finds the largest position; an empty
        /// selection returns Int32.MinValue. Rows 4, 2 and 7 selected gives 7.
        /// </summary>
        private int GetHighestSelectedIndex()
        {
            int index = Int32.MinValue;
            foreach (object item in PrintingItemsListView.SelectedItems)
            {
                var itemIndex = PrintingItemsListView.Items.IndexOf(item);
                if (itemIndex > index)
                    index = itemIndex;
            }

            return index;
        }

        /// <summary>
        /// Move-up is enabled only when at least one row is selected and the topmost selected row
        /// is at index 2 or later, so nothing is moved into index 0. Example: a selection whose top
        /// row is 1 disables the command. ContinueRouting is cleared so the command's state is
        /// decided here.
        /// </summary>
        private void CanMoveUp(object sender, CanExecuteRoutedEventArgs e)
        {
            if (PrintingItemsListView == null || PrintingItemsListView.SelectedItems == null)
            {
                e.CanExecute = false;
            }
            else
            {
                bool canExecute = PrintingItemsListView.SelectedItems.Count >= 1;
                canExecute &= (GetLowestSelectedIndex() > 1);

                e.CanExecute = canExecute;
            }

            e.ContinueRouting = false;
        }

        /// <summary>
        /// The target index is one above the topmost selected row; rows 3 and 5 selected gives 2.
        /// The view model gets that index and all selected rows. The row at the target index is
        /// then reselected, the sort arrow is cleared, and commands are requeried so CanMoveUp and
        /// CanMoveDown reflect the new positions.
        /// </summary>
        private void MoveUp(object sender, ExecutedRoutedEventArgs e)
        {
            int currentIndex = GetLowestSelectedIndex() - 1;
            List<IPrintingItemViewModel> selectedItemsList = new List<IPrintingItemViewModel>();
            foreach (object item in PrintingItemsListView.SelectedItems)
            {
                // A selected object that is not an IPrintingItemViewModel is added as null.
                var printingItemViewModel = item as IPrintingItemViewModel;
                selectedItemsList.Add(printingItemViewModel);
            }

            ViewModel.MovePrintingItemUp(currentIndex, selectedItemsList);

            UpdateSelectedItem(currentIndex);

            UpdateSortIndicator(null, ListSortDirection.Ascending);
            CommandManager.InvalidateRequerySuggested();

            CalculatePrintLevel(0);
        }

        /// <summary>
        /// Move-down needs a selection whose bottom row is above the last row and whose top row is
        /// not index 0, so the first row never moves down. Example: with 6 rows and rows 2 and 4
        /// selected, 4 &lt; 5 and 2 &gt; 0, so the command is enabled; adding row 5 to the
        /// selection disables it.
        /// </summary>
        private void CanMoveDown(object sender, CanExecuteRoutedEventArgs e)
        {
            if (PrintingItemsListView == null || PrintingItemsListView.SelectedItems == null)
            {
                e.CanExecute = false;
            }
            else
            {
                bool canExecute = PrintingItemsListView.SelectedItems.Count >= 1;
                canExecute &= (GetHighestSelectedIndex() < (PrintingItemsListView.Items.Count - 1));
                canExecute &= (GetLowestSelectedIndex() > 0);

                e.CanExecute = canExecute;
            }

            e.ContinueRouting = false;
        }

        /// <summary>
        /// The target index is one past the bottommost selected row; rows 3 and 5 selected gives 6.
        /// The rest follows MoveUp: the target row is reselected, the sort arrow cleared, commands
        /// requeried and levels recomputed.
        /// </summary>
        private void MoveDown(object sender, ExecutedRoutedEventArgs e)
        {
            int currentIndex = GetHighestSelectedIndex() + 1;
            List<IPrintingItemViewModel> selectedItemsList = new List<IPrintingItemViewModel>();
            foreach (object item in PrintingItemsListView.SelectedItems)
            {
                var printingItemViewModel = item as IPrintingItemViewModel;
                selectedItemsList.Add(printingItemViewModel);
            }

            ViewModel.MovePrintingItemDown(currentIndex, selectedItemsList);

            UpdateSelectedItem(currentIndex);

            UpdateSortIndicator(null, ListSortDirection.Ascending);
            CommandManager.InvalidateRequerySuggested();

            CalculatePrintLevel(0);
        }

        /// <summary>
        /// Ignores padding headers, headers with no column, and columns whose DisplayMemberBinding
        /// is not a Binding. For the remaining headers it only marks the click handled, which stops
        /// further routing; nothing here reorders the list.
        /// </summary>
        private void PrintingItems_ColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            var header = e.OriginalSource as GridViewColumnHeader;
            if (header == null || header.Role == GridViewColumnHeaderRole.Padding)
                return;

            GridViewColumn column = header.Column;
            if (column == null)
                return;

            // need sortable column
            if (!(column.DisplayMemberBinding is Binding))
                return;

            e.Handled = true;
        }

        /// <summary>
        /// Puts an up or down arrow template from the list's resources on the given column and
        /// removes the template from the previous column. Passing null clears the last arrow and
        /// forgets that column. A template key missing from the resources gives null through the as
        /// cast, which leaves the header plain.
        /// </summary>
        private void UpdateSortIndicator(GridViewColumn column, ListSortDirection direction)
        {
            if (column != null)
            {
                if (direction == ListSortDirection.Ascending)
                    column.HeaderTemplate = PrintingItemsListView.Resources["HeaderTemplateArrowUp"] as DataTemplate;
                else
                    column.HeaderTemplate = PrintingItemsListView.Resources["HeaderTemplateArrowDown"] as DataTemplate;
            }

            // Remove the sort indicator from the previously-sorted column.
            if (_lastColumnSorted != null && _lastColumnSorted != column)
                _lastColumnSorted.HeaderTemplate = null;

            _lastColumnSorted = column;
        }

        /// <summary>
        /// Setting -1 first drops any multi-selection and makes the next assignment a real change
        /// even when index equals the current one. The selection and scroll position are therefore
        /// refreshed on each call.
        /// </summary>
        private void UpdateSelectedItem(int index)
        {
            PrintingItemsListView.SelectedIndex = -1;
            PrintingItemsListView.SelectedIndex = index;
            PrintingItemsListView.ScrollIntoView(PrintingItemsListView.SelectedItem);
        }

        /// <summary>
        /// Saves the list to a file picked in a save dialog that starts at the last folder and file
        /// name. Those two values are updated only after SavePrintingList returns, so a failed save
        /// keeps the previous ones. Any exception, from the dialog or the save, ends in an error
        /// message box instead of propagating.
        /// </summary>
        private void SaveList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var initialDirectory = ProjectViewModel.LastExportToPdfFolder;
                var fileName = ProjectViewModel.LastExportToPdfFileName;
                var saveFileDialog = new SaveFileDialog
                {
                    InitialDirectory = initialDirectory,
                    Filter = "Arius Printing List (*.aplst)|*.aplst",
                    AddExtension = true,
                    DefaultExt = ".aplst",
                    FileName = fileName
                };

                // ShowDialog returns a nullable bool, and GetValueOrDefault treats null as a
                // cancel.
                if (saveFileDialog.ShowDialog().GetValueOrDefault())
                {
                    this.ViewModel.SavePrintingList(saveFileDialog.FileName);
                    ProjectViewModel.LastExportToPdfFolder = System.IO.Path.GetDirectoryName(saveFileDialog.FileName);
                    ProjectViewModel.LastExportToPdfFileName =
                        System.IO.Path.GetFileNameWithoutExtension(saveFileDialog.FileName);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Cannot save the printing list: " + ex.Message, "Error", MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same flow as SaveList_Click but with an open dialog. The folder and file name it shares
        /// with saving are updated only after LoadPrintingList returns, and levels are then
        /// recomputed for the loaded rows.
        /// </summary>
        private void LoadList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var initialDirectory = ProjectViewModel.LastExportToPdfFolder;
                var fileName = ProjectViewModel.LastExportToPdfFileName;
                var openFileDialog = new OpenFileDialog()
                {
                    InitialDirectory = initialDirectory,
                    Filter = "Arius Printing List (*.aplst)|*.aplst",
                    AddExtension = true,
                    DefaultExt = ".aplst",
                    FileName = fileName
                };

                if (openFileDialog.ShowDialog().GetValueOrDefault())
                {
                    this.ViewModel.LoadPrintingList(openFileDialog.FileName);
                    ProjectViewModel.LastExportToPdfFolder = System.IO.Path.GetDirectoryName(openFileDialog.FileName);
                    ProjectViewModel.LastExportToPdfFileName =
                        System.IO.Path.GetFileNameWithoutExtension(openFileDialog.FileName);
                    CalculatePrintLevel(0);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Cannot load the printing list: " + ex.Message, "Error", MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// async void lets the click handler await the database load. The try/catch keeps
        /// exceptions from the awaited call away from the dispatcher, and levels are recomputed
        /// only when the load succeeds.
        /// </summary>
        private async void LoadListFromDb_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await this.ViewModel.LoadListFromDb();
                CalculatePrintLevel(0);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Cannot load the printing list: " + ex.Message, "Error", MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Computes levels once the window has loaded with its initial list.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CalculatePrintLevel(0);
        }

        /// <summary>
        /// Saves the current printing items through the view model whenever the window closes,
        /// however it was closed.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            this.ViewModel.SavePrintingItems();
        }

        /// <summary>
        /// Passes the whole PrintingItems collection to the remove command. The two null checks
        /// turn the button into a no-op when no view model or command is set.
        /// </summary>
        private void ClearAllButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            if (ViewModel.RemovePrintingItemCommand == null)
                return;
            ViewModel.RemovePrintingItemCommand.Execute(ViewModel.PrintingItems);
            CalculatePrintLevel(0);
        }

        /// <summary>
        /// Same as ClearAllButton_OnClick, but only the selected rows go to the remove command.
        /// </summary>
        private void ClearSelectedButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            if (ViewModel.RemovePrintingItemCommand == null)
                return;
            ViewModel.RemovePrintingItemCommand.Execute(PrintingItemsListView.SelectedItems);
            CalculatePrintLevel(0);
        }

        /// <summary>
        /// The body is empty, so a call does nothing.
        /// </summary>
        public void CleanUp()
        {
        }

        public bool Replace { get; set; }

        /// <summary>
        /// Opens the editor that matches the type of the double-clicked directive row's
        /// PrintingItem. Each editor receives plain values or a copy of the item; the row is
        /// changed only when the dialog returns true, and RaiseUpdate then refreshes it. Rows that
        /// are not directives are ignored.
        /// </summary>
        private void PrintingItemsListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Reuses the mouse-down point to ignore double-clicks made on the scroll bar.
            if (IsHittingScrollBar(_startPoint))
                return;

            if (PrintingItemsListView.SelectedItems == null || PrintingItemsListView.SelectedItems.Count == 0)
                return;

            // With several rows selected, SelectedItem is the first selected row, so that is the
            // row edited.
            var printingItemViewModel = (IPrintingItemViewModel)PrintingItemsListView.SelectedItem;
            if (printingItemViewModel.IsPrintingDirective)
            {
                var printingItem = printingItemViewModel.PrintingItem;
                // The page setup composite row is edited through ShowPageSetupDialog, which writes
                // its own changes back and recomputes levels. On success, this branch also
                // reformats the set-value rows.
                if (printingItem is PrintingPageSetupCompositeItem)
                {
                    var item = (PrintingPageSetupCompositeItem)printingItem;
                    if (ShowPageSetupDialog(item))
                    {
                        UpdatePrintingLevelItems();
                        return;
                    }
                }
                else if (printingItem is PrintingPageOrientationItem)
                {
                    // The dialog starts from the current orientation, and the result is read back
                    // through GetPageOrientation only on OK.
                    var item = (PrintingPageOrientationItem)printingItem;
                    var pageOrientationSetupChangeWindow = new PageOrientationSetupChangeWindow(
                        new PrintingPageOrientationSetupChangeViewModel(item.Orientation));
                    if (pageOrientationSetupChangeWindow.ShowDialog() == true)
                    {
                        item.Orientation = pageOrientationSetupChangeWindow.ViewModel.GetPageOrientation();
                        printingItemViewModel.RaiseUpdate();
                        return;
                    }
                }
                else if (printingItem is PrintingPageScalingItem)
                {
                    // Scaling, objects per page and manual percent go into the constructor and are
                    // then set again on the dialog's view model before it is shown.
                    var item = (PrintingPageScalingItem)printingItem;
                    var pageScalingSetupChangeWindow = new PageScalingSetupChangeWindow(
                        new PrintingPageScalingSetupChangeViewModel(item.Scaling, item.NumberOfObjectsPerPage,
                            item.ManuallyScalePercent));
                    pageScalingSetupChangeWindow.ViewModel.ManuallyScalePercent = item.ManuallyScalePercent;
                    pageScalingSetupChangeWindow.ViewModel.NumberOfObjectsPerPage = item.NumberOfObjectsPerPage;
                    if (pageScalingSetupChangeWindow.ShowDialog() == true)
                    {
                        item.Scaling = pageScalingSetupChangeWindow.ViewModel.Scaling;
                        item.NumberOfObjectsPerPage = pageScalingSetupChangeWindow.ViewModel.NumberOfObjectsPerPage;
                        item.ManuallyScalePercent = pageScalingSetupChangeWindow.ViewModel.ManuallyScalePercent;
                        printingItemViewModel.RaiseUpdate();
                        // Scaling edits recompute levels, unlike the orientation, margin and size
                        // branches.
                        CalculatePrintLevel(0);
                        return;
                    }
                }
                else if (printingItem is PrintingPageHeaderItem)
                {
                    // The dialog edits a copy built from the item. On OK the three header texts
                    // are copied back, and SetFontColor receives the dialog's view model.
                    var item = (PrintingPageHeaderItem)printingItem;
                    var printingPageHeaderSetupChangeViewModel =
                        new PrintingPageHeaderSetupChangeViewModel(new PrintingPageHeaderItem(item), false);
                    var pageHeaderSetupChangeWindow =
                        new PageHeaderSetupChangeWindow(printingPageHeaderSetupChangeViewModel);
                    if (pageHeaderSetupChangeWindow.ShowDialog() == true)
                    {
                        item.LeftPageHeader = printingPageHeaderSetupChangeViewModel.PageHeaderItem.LeftPageHeader;
                        item.CenterPageHeader = printingPageHeaderSetupChangeViewModel.PageHeaderItem.CenterPageHeader;
                        item.RightPageHeader = printingPageHeaderSetupChangeViewModel.PageHeaderItem.RightPageHeader;
                        ((PrintingPageHeaderItem)printingItem).SetFontColor(printingPageHeaderSetupChangeViewModel);
                        printingItemViewModel.RaiseUpdate();
                        return;
                    }
                }
                else if (printingItem is PrintingTableTitleItem)
                {
                    // Follows the header branch but copies back five text parts: the left, center
                    // and right titles plus the center data and footnote.
                    var item = (PrintingTableTitleItem)printingItem;
                    var printingTableTitleSetupChangeViewModel =
                        new PrintingTableTitleSetupChangeViewModel(new PrintingTableTitleItem(item), false);
                    var tableTitleSetupChangeWindow =
                        new TableTitleSetupChangeWindow(printingTableTitleSetupChangeViewModel);
                    if (tableTitleSetupChangeWindow.ShowDialog() == true)
                    {
                        item.LeftTableTitle = printingTableTitleSetupChangeViewModel.TableTitleItem.LeftTableTitle;
                        item.CenterTableTitle = printingTableTitleSetupChangeViewModel.TableTitleItem.CenterTableTitle;
                        item.RightTableTitle = printingTableTitleSetupChangeViewModel.TableTitleItem.RightTableTitle;
                        item.CenterTableData = printingTableTitleSetupChangeViewModel.TableTitleItem.CenterTableData;
                        item.CenterTableFootnote =
                            printingTableTitleSetupChangeViewModel.TableTitleItem.CenterTableFootnote;
                        ((PrintingTableTitleItem)printingItem).SetFontColor(printingTableTitleSetupChangeViewModel);
                        printingItemViewModel.RaiseUpdate();
                        return;
                    }
                }
                else if (printingItem is PrintingPageFooterItem)
                {
                    // Follows the header branch for the footer's left, center and right text.
                    var item = (PrintingPageFooterItem)printingItem;
                    var printingPageFooterSetupChangeViewModel =
                        new PrintingPageFooterSetupChangeViewModel(new PrintingPageFooterItem(item), false);
                    var pageFooterSetupChangeWindow =
                        new PageFooterSetupChangeWindow(printingPageFooterSetupChangeViewModel);
                    if (pageFooterSetupChangeWindow.ShowDialog() == true)
                    {
                        item.LeftPageFooter = printingPageFooterSetupChangeViewModel.PageFooterItem.LeftPageFooter;
                        item.CenterPageFooter = printingPageFooterSetupChangeViewModel.PageFooterItem.CenterPageFooter;
                        item.RightPageFooter = printingPageFooterSetupChangeViewModel.PageFooterItem.RightPageFooter;
                        ((PrintingPageFooterItem)printingItem).SetFontColor(printingPageFooterSetupChangeViewModel);
                        printingItemViewModel.RaiseUpdate();
                        return;
                    }
                }
                else if (printingItem is PrintingPageMarginItem)
                {
                    // The margins go in as four separate values and come back from the dialog's
                    // view model one side at a time into the existing Margin object.
                    var item = (PrintingPageMarginItem)printingItem;
                    var pageMarginsSetupChangeWindow = new PageMarginsSetupChangeWindow(
                        new PrintingPageMarginsSetupChangeViewModel(item.Margin.Left, item.Margin.Top,
                            item.Margin.Right, item.Margin.Bottom));
                    if (pageMarginsSetupChangeWindow.ShowDialog() == true)
                    {
                        item.Margin.Left = pageMarginsSetupChangeWindow.ViewModel.Left;
                        item.Margin.Top = pageMarginsSetupChangeWindow.ViewModel.Top;
                        item.Margin.Right = pageMarginsSetupChangeWindow.ViewModel.Right;
                        item.Margin.Bottom = pageMarginsSetupChangeWindow.ViewModel.Bottom;
                        printingItemViewModel.RaiseUpdate();
                        return;
                    }
                }
                else if (printingItem is PrintingPageSizeItem)
                {
                    // The dialog offers the sizes listed by PrintingHelper.PdfPageSizesHelper, and
                    // the chosen SelectedPageSize replaces the item's Size.
                    var item = (PrintingPageSizeItem)printingItem;
                    var pageSizeSetupChangeWindow = new PageSizeSetupChangeWindow(
                        new PrintingPageSizeSetupChangeViewModel(item.Size,
                            PrintingHelper.PdfPageSizesHelper.GetPdfPageSizesList()));
                    if (pageSizeSetupChangeWindow.ShowDialog() == true)
                    {
                        item.Size = pageSizeSetupChangeWindow.ViewModel.SelectedPageSize;
                        printingItemViewModel.RaiseUpdate();
                        return;
                    }
                }
                else if (printingItem is PrintingNextPageNumberItem)
                {
                    // Only NextPageNumber is edited; no level recalculation follows.
                    var item = (PrintingNextPageNumberItem)printingItem;
                    var pageNextPageNumberChangeWindow = new PageNextPageNumberChangeWindow(
                        new PrintingNextPageNumberChangeViewModel(item.NextPageNumber));
                    if (pageNextPageNumberChangeWindow.ShowDialog() == true)
                    {
                        item.NextPageNumber = pageNextPageNumberChangeWindow.ViewModel.NextPageNumber;
                        printingItemViewModel.RaiseUpdate();
                        return;
                    }
                }
                else if (printingItem is PrintingPrintOptionsItem)
                {
                    // The options dialog receives the item itself. On OK, LoadFrom copies the
                    // dialog's item into this one and levels are recomputed.
                    var item = (PrintingPrintOptionsItem)printingItem;
                    var printOptionsChangeWindow = new PrintOptionsChangeWindow(new PrintingPrintOptionsChangeViewModel(item));
                    if (printOptionsChangeWindow.ShowDialog() == true)
                    {
                        item.LoadFrom(printOptionsChangeWindow.ViewModel.PrintingPrintOptionsItem);
                        printingItemViewModel.RaiseUpdate();
                        CalculatePrintLevel(0);
                        return;
                    }
                }
                else if (printingItem is PrintingSetPrintLevelValueItem)
                {
                    // Copies of the page setup's level definitions are passed to the dialog along
                    // with the item's level and value. On OK the level, its numeric value and its
                    // formatted string are all stored on the item.
                    var item = (PrintingSetPrintLevelValueItem)printingItem;
                    var printingLevels = this.ViewModel.GetPrintingPageSetupCompositeItem().PageSetupItem.PrintingLevels
                        .Select(pl => new PrintingLevel(pl))
                        .ToList();
                    var setNextPrintLevelValueChangeWindow = new PageSetNextPrintLevelValueChangeWindow(
                        new PrintingSetPrintLevelValueChangeViewModel(item.PrintLevel, item.Value, printingLevels));
                    if (setNextPrintLevelValueChangeWindow.ShowDialog() == true)
                    {
                        item.PrintLevel = setNextPrintLevelValueChangeWindow.ViewModel.PrintLevel;
                        item.Value = setNextPrintLevelValueChangeWindow.ViewModel.NextValue;
                        item.ValueAsString = setNextPrintLevelValueChangeWindow.ViewModel.NextValueAsString;
                        printingItemViewModel.RaiseUpdate();
                        CalculatePrintLevel(0);
                        return;
                    }
                }
                else if (printingItem is PrintingPagePrintLevelItem)
                {
                    // The dialog edits copies of this row's own levels. On OK they replace the
                    // row's list, UpdatePrintingLevelItems reformats the set-value rows, and
                    // levels are recomputed.
                    var item = (PrintingPagePrintLevelItem)printingItem;
                    var printingPagePrintLevelChangeViewModel = new PrintingPagePrintLevelChangeViewModel(
                        item.PrintingLevels.Select(pl => new PrintingLevel(pl)).ToList());
                    var pagePrintLevelChangeWindow = new PagePrintLevelChangeWindow(printingPagePrintLevelChangeViewModel);
                    if (pagePrintLevelChangeWindow.ShowDialog() == true)
                    {
                        item.PrintingLevels = printingPagePrintLevelChangeViewModel.PrintingLevels
                            .Select(vm => vm.PrintingLevel)
                            .ToList();
                        UpdatePrintingLevelItems();
                        printingItemViewModel.RaiseUpdate();
                        CalculatePrintLevel(0);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a new orientation item in a directive row, hands it to the view model and selects
        /// it.
        /// </summary>
        private void AddPageOrientationChange(PageOrientation pageOrientation)
        {
            var directiveItem = new PrintingDirectiveItemViewModel(new PrintingPageOrientationItem(pageOrientation));
            ViewModel.AddPrintingDirective(directiveItem);
            PrintingItemsListView.SelectedItem = directiveItem;
        }

        /// <summary>
        /// Adds a portrait orientation row directly, without a dialog.
        /// </summary>
        private void PortraitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            AddPageOrientationChange(PageOrientation.Portrait);
        }

        /// <summary>
        /// Adds a landscape orientation row directly, without a dialog.
        /// </summary>
        private void LandscapeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            AddPageOrientationChange(PageOrientation.Landscape);
        }

        /// <summary>
        /// Opens the orientation dialog with its defaults and adds a row only on OK.
        /// </summary>
        private void PageOrientationMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var pageOrientationSetupChangeWindow =
                new PageOrientationSetupChangeWindow(new PrintingPageOrientationSetupChangeViewModel());
            if (pageOrientationSetupChangeWindow.ShowDialog() == true)
            {
                AddPageOrientationChange(pageOrientationSetupChangeWindow.ViewModel.GetPageOrientation());
            }
        }

        /// <summary>
        /// Builds a scaling row from the dialog's three values and recomputes levels, as the
        /// scaling edit branch does.
        /// </summary>
        private void PageScalingMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var pageScalingSetupChangeWindow =
                new PageScalingSetupChangeWindow(new PrintingPageScalingSetupChangeViewModel());
            if (pageScalingSetupChangeWindow.ShowDialog() == true)
            {
                var directiveItem = new PrintingDirectiveItemViewModel(new PrintingPageScalingItem(pageScalingSetupChangeWindow.ViewModel.Scaling, 
                    pageScalingSetupChangeWindow.ViewModel.NumberOfObjectsPerPage, pageScalingSetupChangeWindow.ViewModel.ManuallyScalePercent));
                ViewModel.AddPrintingDirective(directiveItem);
                PrintingItemsListView.SelectedItem = directiveItem;
                CalculatePrintLevel(0);
            }
        }

        /// <summary>
        /// Seeds the dialog with a copy of the page header held by the first list row, so
        /// PrintingItems[0] must be a PrintingPageSetupCompositeItem. An empty list throws
        /// ArgumentOutOfRangeException and another type throws InvalidCastException. The row that
        /// is added is a new copy of the dialog's item, not the seed.
        /// </summary>
        private void PageHeaderMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var printingPageHeaderSetupChangeViewModel =
                new PrintingPageHeaderSetupChangeViewModel(new PrintingPageHeaderItem(((PrintingPageSetupCompositeItem)ViewModel.PrintingItems[0].PrintingItem).PageTitlesItem.PageHeader), true);
            var pageHeaderSetupChangeWindow = new PageHeaderSetupChangeWindow(printingPageHeaderSetupChangeViewModel);
            if (pageHeaderSetupChangeWindow.ShowDialog() == true)
            {
                var printingPageHeaderItem = new PrintingPageHeaderItem(printingPageHeaderSetupChangeViewModel.PageHeaderItem);
                printingPageHeaderItem.SetFontColor(printingPageHeaderSetupChangeViewModel);
                var directiveItem = new PrintingDirectiveItemViewModel(printingPageHeaderItem);
                ViewModel.AddPrintingDirective(directiveItem);
                PrintingItemsListView.SelectedItem = directiveItem;
            }
        }

        /// <summary>
        /// Same as PageHeaderMenuItem_Click but for the first row's table title, with the same
        /// requirement on PrintingItems[0].
        /// </summary>
        private void TableTitleMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var printingTableTitleSetupChangeViewModel =
                new PrintingTableTitleSetupChangeViewModel(new PrintingTableTitleItem(((PrintingPageSetupCompositeItem)ViewModel.PrintingItems[0].PrintingItem).PageTitlesItem.TableTitle), true);
            var tableTitleSetupChangeWindow = new TableTitleSetupChangeWindow(printingTableTitleSetupChangeViewModel);
            if (tableTitleSetupChangeWindow.ShowDialog() == true)
            {
                var printingTableTitleItem = new PrintingTableTitleItem(printingTableTitleSetupChangeViewModel.TableTitleItem);
                printingTableTitleItem.SetFontColor(printingTableTitleSetupChangeViewModel);
                var directiveItem = new PrintingDirectiveItemViewModel(printingTableTitleItem);
                ViewModel.AddPrintingDirective(directiveItem);
                PrintingItemsListView.SelectedItem = directiveItem;
            }
        }

        /// <summary>
        /// Same as PageHeaderMenuItem_Click but for the first row's page footer, with the same
        /// requirement on PrintingItems[0].
        /// </summary>
        private void PageFooterMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var printingPageFooterSetupChangeViewModel =
                new PrintingPageFooterSetupChangeViewModel(new PrintingPageFooterItem(((PrintingPageSetupCompositeItem)ViewModel.PrintingItems[0].PrintingItem).PageTitlesItem.PageFooter), true);
            var pageFooterSetupChangeWindow = new PageFooterSetupChangeWindow(printingPageFooterSetupChangeViewModel);
            if (pageFooterSetupChangeWindow.ShowDialog() == true)
            {
                var printingPageFooterItem = new PrintingPageFooterItem(printingPageFooterSetupChangeViewModel.PageFooterItem);
                printingPageFooterItem.SetFontColor(printingPageFooterSetupChangeViewModel);
                var directiveItem = new PrintingDirectiveItemViewModel(printingPageFooterItem);
                ViewModel.AddPrintingDirective(directiveItem);
                PrintingItemsListView.SelectedItem = directiveItem;
            }
        }

        /// <summary>
        /// A new size row starts the dialog at PageSize.Letter rather than at the current page
        /// setup size.
        /// </summary>
        private void PageSizeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var pageSizeSetupChangeWindow =
                new PageSizeSetupChangeWindow(new PrintingPageSizeSetupChangeViewModel(PageSize.Letter,
                    PrintingHelper.PdfPageSizesHelper.GetPdfPageSizesList()));
            if (pageSizeSetupChangeWindow.ShowDialog() == true)
            {
                var directiveItem =
                    new PrintingDirectiveItemViewModel(
                        new PrintingPageSizeItem(pageSizeSetupChangeWindow.ViewModel.SelectedPageSize));
                ViewModel.AddPrintingDirective(directiveItem);
                PrintingItemsListView.SelectedItem = directiveItem;
            }
        }

        /// <summary>
        /// The margins dialog starts from its parameterless defaults, and the four sides it returns
        /// build the new row.
        /// </summary>
        private void PageMarginsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var pageMarginsSetupChangeWindow =
                new PageMarginsSetupChangeWindow(new PrintingPageMarginsSetupChangeViewModel());
            if (pageMarginsSetupChangeWindow.ShowDialog() == true)
            {
                var directiveItem =
                    new PrintingDirectiveItemViewModel(new PrintingPageMarginItem(
                        pageMarginsSetupChangeWindow.ViewModel.Left, pageMarginsSetupChangeWindow.ViewModel.Top,
                        pageMarginsSetupChangeWindow.ViewModel.Right, pageMarginsSetupChangeWindow.ViewModel.Bottom));
                ViewModel.AddPrintingDirective(directiveItem);
                PrintingItemsListView.SelectedItem = directiveItem;
            }
        }

        /// <summary>
        /// Edits the page setup through the view model's composite item. A null item leaves nothing
        /// to edit, so the click is ignored.
        /// </summary>
        private void PageSetup_Click(object sender, RoutedEventArgs e)
        {
            var pageSetupCompositeItem = this.ViewModel.GetPrintingPageSetupCompositeItem();
            if (pageSetupCompositeItem == null)
                return;

            this.ShowPageSetupDialog(pageSetupCompositeItem);
        }

        /// <summary>
        /// Works on copies of the three parts, so a cancel leaves the list untouched. On OK each
        /// value is written back into the original objects, the set-value rows are reformatted
        /// after the level list changes, and levels are recomputed. Returns whether the dialog was
        /// accepted.
        /// </summary>
        private bool ShowPageSetupDialog(PrintingPageSetupCompositeItem pageSetupCompositeItem)
        {
            var pageSetupItem = pageSetupCompositeItem.PageSetupItem;
            var pageTitlesItem = pageSetupCompositeItem.PageTitlesItem;
            var printOptionsItem = pageSetupCompositeItem.PrintOptionsItem;
            var itemCopy = new PrintingPageSetupCompositeItem()
            {
                PageSetupItem = new PrintingPageSetupItem(pageSetupItem),
                PageTitlesItem = new PrintingPageTitlesItem(pageTitlesItem),
                PrintOptionsItem = new PrintingPrintOptionsItem(printOptionsItem)
            };

            var pageSetupVM =
                new PrintingPageSetupViewModel(PrintingHelper.PdfPageSizesHelper.GetPdfPageSizesList(), itemCopy);
            var pageSetupWindow = new PageSetupWindow(pageSetupVM);
            if (pageSetupWindow.ShowDialog() == true)
            {
                pageSetupItem.Orientation = pageSetupVM.GetPageOrientation();
                pageSetupItem.Scaling = pageSetupVM.Scaling;
                pageSetupItem.NumberOfObjectsPerPage = pageSetupVM.NumberOfObjectsPerPage;
                pageSetupItem.ManuallyScalePercent = pageSetupVM.ManuallyScalePercent;
                pageSetupItem.Size = pageSetupVM.GetPageSize();
                pageSetupItem.Margin = pageSetupVM.GetPageMargins();
                // The level definitions are stored before UpdatePrintingLevelItems, which reads
                // the levels from the view model's composite item.
                pageSetupItem.PrintingLevels = pageSetupVM.PrintingLevels.Select(vm => vm.PrintingLevel).ToList();
                UpdatePrintingLevelItems();

                pageTitlesItem.PageHeader = pageSetupVM.GetPageHeaderItem();
                pageTitlesItem.TableTitle = pageSetupVM.GetTableTitleItem();
                pageTitlesItem.PageFooter = pageSetupVM.GetPageFooterItem();
                // The header, title and footer items are replaced as whole objects before
                // SetFontsAndColors receives the dialog's view model.
                pageTitlesItem.SetFontsAndColors(pageSetupVM);

                var printOptionsViewModel = pageSetupVM.Options;
                printOptionsItem.LoadFrom(printOptionsViewModel.PrintingPrintOptionsItem);
                CalculatePrintLevel(0);

                return true;
            }

            return false;
        }

        /// <summary>
        /// A page break needs no settings, so the row is added at once and levels are not
        /// recomputed.
        /// </summary>
        private void PageBreakButton_Click(object sender, RoutedEventArgs e)
        {
            var directiveItem =
                new PrintingDirectiveItemViewModel(new PrintingPageBreakItem());
            ViewModel.AddPrintingDirective(directiveItem);
            PrintingItemsListView.SelectedItem = directiveItem;
        }

        /// <summary>
        /// Adds a next-page-number row with the number chosen in the dialog, only on OK.
        /// </summary>
        private void NextPageNumberButton_Click(object sender, RoutedEventArgs e)
        {
            var pageNextPageNumberChangeWindow =
                new PageNextPageNumberChangeWindow(new PrintingNextPageNumberChangeViewModel());
            if (pageNextPageNumberChangeWindow.ShowDialog() == true)
            {
                var directiveItem =
                    new PrintingDirectiveItemViewModel(new PrintingNextPageNumberItem(pageNextPageNumberChangeWindow
                        .ViewModel.NextPageNumber));
                ViewModel.AddPrintingDirective(directiveItem);
                PrintingItemsListView.SelectedItem = directiveItem;
            }
        }

        /// <summary>
        /// Adds a print options row built as a copy of the dialog's options item, then recomputes
        /// levels.
        /// </summary>
        private void PrintOptionsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var printOptionsChangeWindow =
                new PrintOptionsChangeWindow(new PrintingPrintOptionsChangeViewModel());
            if (printOptionsChangeWindow.ShowDialog() == true)
            {
                var directiveItem =
                    new PrintingDirectiveItemViewModel(new PrintingPrintOptionsItem(printOptionsChangeWindow
                        .ViewModel.PrintingPrintOptionsItem));
                ViewModel.AddPrintingDirective(directiveItem);
                PrintingItemsListView.SelectedItem = directiveItem;
                CalculatePrintLevel(0);
            }
        }

        /// <summary>
        /// Each of the five NextPrintLevel buttons adds a next-print-level row for a fixed level,
        /// from 1 to 5, through AddNextPrintLevelItem.
        /// </summary>
        private void NextPrintLevel1Button_Click(object sender, RoutedEventArgs e)
        {
            var printingItem = new PrintingNextPrintLevelItem(1);
            AddNextPrintLevelItem(printingItem);
        }

        private void NextPrintLevel2Button_Click(object sender, RoutedEventArgs e)
        {
            var printingItem = new PrintingNextPrintLevelItem(2);
            AddNextPrintLevelItem(printingItem);
        }

        private void NextPrintLevel3Button_Click(object sender, RoutedEventArgs e)
        {
            var printingItem = new PrintingNextPrintLevelItem(3);
            AddNextPrintLevelItem(printingItem);
        }

        private void NextPrintLevel4Button_Click(object sender, RoutedEventArgs e)
        {
            var printingItem = new PrintingNextPrintLevelItem(4);
            AddNextPrintLevelItem(printingItem);
        }

        private void NextPrintLevel5Button_Click(object sender, RoutedEventArgs e)
        {
            var printingItem = new PrintingNextPrintLevelItem(5);
            AddNextPrintLevelItem(printingItem);
        }

        /// <summary>
        /// Adds the row through the view model, selects it and recomputes levels.
        /// </summary>
        private void AddNextPrintLevelItem(PrintingNextPrintLevelItem printingItem)
        {
            var directiveItem =
                new PrintingDirectiveItemViewModel(printingItem);
            ViewModel.AddPrintingDirective(directiveItem);
            PrintingItemsListView.SelectedItem = directiveItem;
            CalculatePrintLevel(0);
        }

        /// <summary>
        /// Passes copies of the page setup's level definitions and starts the dialog at level 1
        /// with value 1. On OK a set-value row with the chosen level, value and formatted string is
        /// added and levels are recomputed. GetPrintingPageSetupCompositeItem must return an item
        /// here, because its PageSetupItem is read without a check.
        /// </summary>
        private void SetPrintLevelValueButton_Click(object sender, RoutedEventArgs e)
        {
            var printingLevels = this.ViewModel.GetPrintingPageSetupCompositeItem().PageSetupItem.PrintingLevels
                .Select(pl => new PrintingLevel(pl))
                .ToList();
            var setNextPrintLevelValueChangeWindow = new PageSetNextPrintLevelValueChangeWindow(
                new PrintingSetPrintLevelValueChangeViewModel(1, 1, printingLevels));
            if (setNextPrintLevelValueChangeWindow.ShowDialog() == true)
            {
                var directiveItem = new PrintingDirectiveItemViewModel(
                    new PrintingSetPrintLevelValueItem(setNextPrintLevelValueChangeWindow.ViewModel.PrintLevel,
                        setNextPrintLevelValueChangeWindow.ViewModel.NextValue,
                        setNextPrintLevelValueChangeWindow.ViewModel.NextValueAsString));
                ViewModel.AddPrintingDirective(directiveItem);
                PrintingItemsListView.SelectedItem = directiveItem;
                CalculatePrintLevel(0);
            }
        }

        /// <summary>
        /// Seeds the dialog with copies of the page setup's levels. On OK a page print level row
        /// holding the edited levels is added, levels are recomputed and the set-value rows
        /// reformatted. The new row is not selected.
        /// </summary>
        private void PagePrintLevelMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = new PrintingPagePrintLevelChangeViewModel(
                this.ViewModel.GetPrintingPageSetupCompositeItem().PageSetupItem.PrintingLevels
                .Select(pl => new PrintingLevel(pl))
                .ToList());
            var pagePrintLevelChangeWindow = new PagePrintLevelChangeWindow(viewModel);
            if (pagePrintLevelChangeWindow.ShowDialog() == true)
            {
                var directiveItem =
                    new PrintingDirectiveItemViewModel(new PrintingPagePrintLevelItem()
                    {
                        PrintingLevels = viewModel.PrintingLevels.Select(vm => vm.PrintingLevel).ToList()
                    });
                ViewModel.AddPrintingDirective(directiveItem);
                CalculatePrintLevel(0);
                UpdatePrintingLevelItems();
            }
        }

        /// <summary>
        /// Runs the whole print flow: a check for printable rows, a job options dialog, copying the
        /// chosen options into the project, and a PDF print job started from a modal wait dialog.
        /// The button is disabled throughout, and the finally re-enables it on every exit,
        /// including the early returns.
        /// </summary>
        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PrintButton.IsEnabled = false;
                if (this.ViewModel.HasPrintableItems() == false)
                {
                    MessageBox.Show(
                        "There are no printables items in the print list.  At least one table or graph must be added to the printing list before printing can proceed.",
                        "Arius", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var printJobOptionsViewModel = new PrintJobOptionsViewModel(this.ViewModel.ProjectController);

                var printFilesOptionsWindow = new PrintJobOptionsWindow(printJobOptionsViewModel);

                var dialogResult = printFilesOptionsWindow.ShowDialog();
                if (dialogResult == true)
                {
                    // Track as event to more easily see the number of times printing is used
                    this.ViewModel.ProjectController.Telemetry?.TrackEvent("AriusDesktop.ExportToPDF");

                    // Segments are recalculated before the selected segments are checked and
                    // handed on.
                    ProjectViewModel.RecalculateAllSegments();
                    if (printFilesOptionsWindow.ViewModel.SelectedSegments.Count == 0)
                    {
                        MessageBox.Show(
                            "There are no selected segments in the print list.  At least one segment must be selected before printing can proceed.",
                            "Arius", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    // The same selected segments go to both the printing view model and the
                    // project. The folder, delete prompt, auto-open and image quality choices are
                    // then copied into the project's job options.
                    this.ViewModel.Segments = printJobOptionsViewModel.SelectedSegments;
                    this.ViewModel.ProjectController.ProjectVM.SelectedPrintedSegments =
                        printJobOptionsViewModel.SelectedSegments;

                    var printJobOptions = this.ViewModel.ProjectController.ProjectVM.PrintJobOptions;
                    printJobOptions.Folder = printJobOptionsViewModel.Folder;
                    printJobOptions.AskBeforeDeletingFile = printJobOptionsViewModel.AskBeforeDeletingFile;
                    printJobOptions.AutomaticallyOpenFile = printJobOptionsViewModel.AutomaticallyOpenFile;
                    printJobOptions.ImageQuality = printJobOptionsViewModel.ImageQuality;

                    // Temporarily installs a background-priority dispatcher context so that
                    // FromCurrentSynchronizationContext captures a scheduler posting at that
                    // priority. The previous context is restored right after, so the rest of the
                    // UI thread keeps its own context.
                    var currentContext = SynchronizationContext.Current;
                    SynchronizationContext.SetSynchronizationContext(
                        new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher,
                            DispatcherPriority.Background));
                    _uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                    SynchronizationContext.SetSynchronizationContext(currentContext);

                    // create the print service
                    PrintingHelper.IPrintToFileService printToFileService = new PrintingHelper.PrintToPdfFileService
                    {
                        UiDispatcher = Dispatcher
                    };

                    // The job is set up from the view model before the wait dialog exists;
                    // starting it waits until the dialog has loaded.
                    printToFileService.SetupPrintJob(this.ViewModel);

                    WaitDialog waitDlg = new WaitDialog();
                    // The job starts in the Loaded handler, so it runs while the modal wait dialog
                    // is on screen. Errors are logged and shown to the user, out-of-memory with
                    // its own message, and the dialog is disposed in every case.
                    waitDlg.Loaded += async (s, args) =>
                    {
                        try
                        {
                            await printToFileService.StartPrintJob();
                        }
                        catch (OutOfMemoryException ex)
                        {
                            ErrorHandler.Log(ex.ToString(), "PrintButton_Click");

                            MessageBox.Show(
                                "Printing cannot proceed because the system run out of memory.  Please reduce the number of printing items in the printing list and print again.",
                                "Arius");
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.Log(ex.ToString(), "PrintButton_Click");
                            MessageBox.Show(ex.Message, "Arius", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        finally
                        {
                            waitDlg.Dispose();
                        }
                    };

                    // ShowDialog keeps this handler waiting in a nested message loop, so the outer
                    // finally re-enables the button only after the wait dialog is gone.
                    waitDlg.ShowDialog();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                PrintButton.IsEnabled = true;
            }
        }

        /// <summary>
        ///     Calculate the print level for the printing list items
        /// </summary>
        protected void CalculatePrintLevel(int startAt = 0)
        {
            // With no printable rows there is nothing to assign levels to, so no service is
            // created.
            if (this.ViewModel.HasPrintableItems() == false)
            {
                return;
            }

            // Same temporary background-priority context swap as in PrintButton_Click, with the
            // scheduler held in a local.
            var currentContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(
                new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher,
                    DispatcherPriority.Background));
            var uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(currentContext);

            // create the print level service
            PrintingHelper.IPrintLevelService printLevelService = new PrintingHelper.PrintLevelService
            {
                UIDispatcher = Dispatcher
            };

            // A new service is built on each call, set up from the view model and then started, in
            // that order.
            printLevelService.SetupPrintLevelJob(this.ViewModel);
            printLevelService.StartPrintLevelJob();
        }

        /// <summary>
        /// Reformats the display string of each set-value row from its numeric value and its
        /// level's number style, using the page setup's current level definitions. Returns early
        /// when there are no printable rows.
        /// </summary>
        protected void UpdatePrintingLevelItems()
        {
            if (this.ViewModel.HasPrintableItems() == false)
            {
                return;
            }

            var printingLevels = this.ViewModel.GetPrintingPageSetupCompositeItem().PageSetupItem.PrintingLevels
                .Select(pl => new PrintingLevel(pl))
                .ToList();
            foreach (var printingItemVM in ViewModel.PrintingItems)
            {
                var printingVM = printingItemVM.PrintingItem as PrintingSetPrintLevelValueItem;
                // PrintLevel is one-based. With three levels, a row at level 2 uses the
                // NumberStyle of printingLevels[1], while a row at level 4 exceeds the count and
                // is left unchanged.
                if (printingVM != null && printingVM.PrintLevel <= printingLevels.Count)
                {
                    var printingLevel = printingLevels[printingVM.PrintLevel - 1];
                    printingVM.ValueAsString = NumberStyleHelper.FormatValue(printingVM.Value, printingLevel.NumberStyle);
                    // UpdateDisplay refreshes the row after ValueAsString changes.
                    printingItemVM.UpdateDisplay();
                }
            }
        }
    }
}
