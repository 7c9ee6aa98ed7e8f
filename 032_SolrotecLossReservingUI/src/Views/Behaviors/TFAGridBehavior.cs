/*
 * Connects a Syncfusion GridControl to the ExhibitViewModel found in its DataContext. On attach it
 * hooks the grid's context-menu query, selection changes and DataContext changes, and registers
 * routed command bindings. Selection flows from grid to view model through NotifySelectionChanged.
 * Selection reported by the view model's SelectionChangeEvent flows back to highlight cells
 * through GridHelper. Right-clicks build a fresh menu each time: a tail-factor row menu for row
 * headers and a cell menu elsewhere. Routed commands on those menus are resolved here against the
 * current selection and passed on to view model commands.
 */
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Views.GridSupport;
using Solrotec.LossReserving.UI.ViewModel.Commands;
using Syncfusion.Windows.Controls.Grid;
using Syncfusion.Windows.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.Views.Behaviors
{
    public class TFAGridBehavior : Behavior<GridControl>
    {
        #region Properties

        /// <summary>
        /// Read fresh from DataContext on every access, so it is null whenever the context is not
        /// an ExhibitViewModel. The handlers below call through it directly, so they expect an
        /// ExhibitViewModel context when they run.
        /// </summary>
        private ExhibitViewModel ViewModel
        {
            get { return AssociatedObject.DataContext as ExhibitViewModel; }
        }

        /// <summary>
        /// Remembers the instance that was subscribed to. By the time DataContextChanged fires,
        /// ViewModel already returns the new context, so this is the only way to reach the old one
        /// and unsubscribe.
        /// </summary>
        private ExhibitViewModel ViewModel2 { get; set; }

        public ContextMenu ShortMenu { get; set; }

        public ContextMenu LongMenu { get; set; }


        #endregion

        #region Behavior
        /// <summary>
        /// Wires the grid model's context-menu query and selection events and the
        /// DataContextChanged event, then registers the command bindings that the menu items use.
        /// </summary>
        protected override void OnAttached()
        {
            AssociatedObject.Model.EnableContextMenu = true;
            AssociatedObject.Model.QueryContextMenuInfo += Model_QueryContextMenuInfo;
            AssociatedObject.Model.SelectionChanged += OnSelectionChanged;
            AssociatedObject.DataContextChanged += AssociatedObject_DataContextChanged;
            BindCommands();
        }
        #endregion 

        #region View Coordination
        /// <summary>
        /// On a null context the stored view model is unsubscribed and cleared. A non-null context
        /// unsubscribes any earlier view model and subscribes the new one.
        /// </summary>
        private void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                if (ViewModel2 != null) ViewModel2.SelectionChangeEvent -= ViewModel_SelectionChangeEvent;
                ViewModel2 = null;
                return;
            }
            if (ViewModel2 != null) ViewModel2.SelectionChangeEvent -= ViewModel_SelectionChangeEvent;
            // The as cast gives null for a context of any other type, and in that case nothing is
            // subscribed.
            ViewModel2 = e.NewValue as ExhibitViewModel;
            // DataContext already holds the new value here, so ViewModel and ViewModel2 refer to
            // the same instance.
            if (ViewModel2 != null) ViewModel.SelectionChangeEvent += ViewModel_SelectionChangeEvent;
        }

        /// <summary>
        /// Hands the cells reported by the view model to GridHelper, which highlights them on this
        /// grid.
        /// </summary>
        private void ViewModel_SelectionChangeEvent(IEnumerable<CellPosition> cells)
        {
            GridHelper.HightlightSelectedCellsForDiagonals(AssociatedObject, cells);
        }
        #endregion 

        #region Commanding
        /// <summary>
        /// Add and Remove share one can-execute handler, and that handler asks SetDefaultCommand
        /// even for removal. AddOverride is checked against SetOverrideCommand.
        /// </summary>
        private void BindCommands()
        {
            AssociatedObject.CommandBindings.AddRange(new[]
            {
                new CommandBinding(ExhibitCommands.AddCellReference,
                    (s, a) => AddRemoveCellReferences(true),
                    CanExecuteCellReferenceCommands),
                new CommandBinding(ExhibitCommands.RemoveCellReference,
                    (s, a) => AddRemoveCellReferences(false),
                    CanExecuteCellReferenceCommands),
                new CommandBinding(ExhibitCommands.AddOverride,
                    (s, a) => AddValuesToOverride(),
                    CanExecuteOverrideCommands),
            });
        }

        /// <summary>
        /// Passes the current selection, enumerated with false, to SetOverrideCommand as its
        /// parameter.
        /// </summary>
        private void AddValuesToOverride()
        {
            ViewModel.SetOverrideCommand.Execute(AssociatedObject.EnumerateSelectedCells(false));
        }

        /// <summary>
        /// Setting Handled stops the CanExecute query from routing further once this grid has
        /// answered it.
        /// </summary>
        private void CanExecuteCellReferenceCommands(object sender, CanExecuteRoutedEventArgs canExecuteRoutedEventArgs)
        {
            canExecuteRoutedEventArgs.CanExecute = ViewModel.SetDefaultCommand.CanExecute(AssociatedObject.EnumerateSelectedCells(false));
            canExecuteRoutedEventArgs.Handled = true;
        }

        private void CanExecuteOverrideCommands(object sender, CanExecuteRoutedEventArgs canExecuteRoutedEventArgs)
        {
            canExecuteRoutedEventArgs.CanExecute = ViewModel.SetOverrideCommand.CanExecute(AssociatedObject.EnumerateSelectedCells(false));
            canExecuteRoutedEventArgs.Handled = true;
        }
        #endregion 

        #region multiselect set
        /// <summary>
        /// Each grid selection change pushes the selected cells to the view model. They are
        /// enumerated with true, whereas the command paths use false.
        /// </summary>
        private void OnSelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            ViewModel.NotifySelectionChanged(AssociatedObject.EnumerateSelectedCells(true));
        }
        #endregion multiselect set

        #region Context Menu 
        /// <summary>
        /// Picks a menu by the clicked cell. For example, row 3 col 0 gets the row menu, row 0 col
        /// 2 and row 4 col 5 get the short menu, and row 0 col 0 returns early, leaving the event
        /// unhandled.
        /// </summary>
        private void Model_QueryContextMenuInfo(object sender, GridQueryContextMenuInfoEventArgs e)
        {
            if (e.Cell.ColumnIndex == 0 && e.Cell.RowIndex == 0) return;

            // These three flags are computed for every click, but only the row menu reads them.
            // The last one depends on the clicked row.
            var hasSdf = ViewModel.HasBlock(ExhibitBlockType.SelectedDevelopmentFactor);
            var hasTfa = ViewModel.HasBlock(ExhibitBlockType.TailFactorAnalysis);
            var dissableTfa = ViewModel.IsBellowRatioToUltimateRow(e.Cell.RowIndex);

            ContextMenu menu = null;
            var mustDisableDefault = false;
            if (e.Cell.ColumnIndex == 0 && e.Cell.RowIndex > 0)
            {
                menu = BuildRowContextMenu(e, mustDisableDefault, hasSdf, hasTfa, dissableTfa);
            }
            else
            {
                menu = BuildShortMenu(e);
            }

            if (menu == null) return;

            // Marks the query handled, then opens the menu at the mouse position with the grid as
            // its placement target.
            e.Handled = true;
            menu.IsOpen = true;
            menu.Placement = PlacementMode.Mouse;
            menu.PlacementTarget = AssociatedObject;
        }
      

        /// <summary>
        /// Builds the cell menu. Unlike the row menu, it also offers Highlight Diagonal(s) and,
        /// depending on the selection, the cell-note items.
        /// </summary>
        private ContextMenu BuildShortMenu(GridQueryContextMenuInfoEventArgs e)
        {
            ContextMenu menu = new ContextMenu();
            var menuItem = new MenuItem { Header = "Set as Default", Command = ExhibitCommands.AddCellReference };
            menu.Items.Add(menuItem);

            menuItem = new MenuItem { Header = "Remove as Default", Command = ExhibitCommands.RemoveCellReference };
            menu.Items.Add(menuItem);

            menuItem = new MenuItem { Header = "Copy Value To Manual Selected", Command = ExhibitCommands.AddOverride };
            menu.Items.Add(menuItem);

            menu.Items.Add(new MenuItem { Header = "Highlight Diagonal(s)", Command = ViewModel.HighlightDiagonalsCommand });
            menu.Items.Add(new MenuItem { Header = "Exclude Factor(s) from Statistics", Command = ViewModel.ExcludeElementsCommand });
            menu.Items.Add(new MenuItem { Header = "Include Factor(s) in Statistics", Command = ViewModel.IncludeElementsCommand });

            var itemSmoothing = new MenuItem { Header = "Smoothing" };
            itemSmoothing.Items.Add(new MenuItem { Header = "Smooth Linear", Command = ViewModel.SetSmoothingLinearCommand });
            itemSmoothing.Items.Add(new MenuItem { Header = "Smooth Exponential", Command = ViewModel.SetSmoothingExponentialCommand });
            itemSmoothing.Items.Add(new MenuItem { Header = "Remove Smoothing", Command = ViewModel.ClearSmoothingCommand });
            menu.Items.Add(itemSmoothing);

            menu.Items.Add(new MenuItem { Header = "Show Formula", Command = ViewCommands.ShowFormula });
            var item = new MenuItem { Header = "Source Data" };
            // Source Data is bound by the path name OpenSourceCommand against the item's
            // DataContext, not taken from ViewModel like the other items.
            BindingOperations.SetBinding(item, MenuItem.CommandProperty, new Binding("OpenSourceCommand"));
            menu.Items.Add(item);

            // The note items depend only on the first selected cell. With cells (2,3) and (5,6)
            // selected, only (2,3) is checked for editing and deleting notes.
            var selectedCells = AssociatedObject.EnumerateSelectedCells(false).ToList();
            if (selectedCells != null && selectedCells.Count > 0)
            {
                var row = selectedCells[0].Row;
                var col = selectedCells[0].Column;

                if (ViewModel.CanDisplayEditCellMenuItem(row, col))
                {
                    menu.Items.Add(new MenuItem { Header = "Edit Cell Note", Command = TableCommands.EditCellNote });
                }

                if (ViewModel.CanDisplayDeleteCellMenuItem(row, col))
                {
                    menu.Items.Add(new MenuItem { Header = "Delete Cell Note", Command = TableCommands.DeleteCellNote });
                }
            }

            return menu;
        }

        /// <summary>
        /// Builds the row-header menu. The whole Tail Factor Analysis submenu is disabled when the
        /// view model reports that the clicked row is below the ratio-to-ultimate row.
        /// </summary>
        private ContextMenu BuildRowContextMenu(GridQueryContextMenuInfoEventArgs e, bool mustDisableDefault, bool hasSdf, bool hasTfa, bool dissableTfa)
        {
            var menu = new ContextMenu();

            var tailFactorAnalysisItem = new MenuItem { Header = "Tail Factor Analysis", IsEnabled = !dissableTfa };
            var menuItem = new MenuItem { Header = "New", Command = ViewModel.NewTailFactorAnalysisCommand };
            tailFactorAnalysisItem.Items.Add(menuItem);

            menuItem = new MenuItem { Header = "Edit", Command = ViewModel.EditTailFactorAnalysisCommand };
            tailFactorAnalysisItem.Items.Add(menuItem);

            var itemClear = new MenuItem { Header = "Delete", Command = ViewModel.ClearTailFactorAnalysisCommand };
            tailFactorAnalysisItem.Items.Add(itemClear);
            menu.Items.Add(tailFactorAnalysisItem);

            var item = new MenuItem { Header = "Default" };
            menuItem = new MenuItem { Header = "Set as Default", Command = ExhibitCommands.AddCellReference };
            // The bound routed command runs SetDefaultCommand or ClearDefaultCommand once per click.

            item.Items.Add(menuItem);
            menuItem = new MenuItem { Header = "Remove as Default", Command = ExhibitCommands.RemoveCellReference };
            item.Items.Add(menuItem);
            menu.Items.Add(item);

            item = new MenuItem { Header = "Manual Selected" };
            // WPF also applies the routed command's CanExecute to a commanded MenuItem. The item
            // is therefore enabled only when hasSdf is true, mustDisableDefault is false (the
            // caller passes false), and CanExecuteOverrideCommands allows it.
            menuItem = new MenuItem { Command = ExhibitCommands.AddOverride, IsEnabled = hasSdf && !mustDisableDefault };
            item.Items.Add(menuItem);
            menu.Items.Add(item);

            menu.Items.Add(new MenuItem { Header = "Exclude Factor(s) from Statistics", Command = ViewModel.ExcludeElementsCommand });
            menu.Items.Add(new MenuItem { Header = "Include Factor(s) in Statistics", Command = ViewModel.IncludeElementsCommand });

            var itemSmoothing = new MenuItem { Header = "Smoothing" };
            itemSmoothing.Items.Add(new MenuItem { Header = "Smooth Linear", Command = ViewModel.SetSmoothingLinearCommand });
            itemSmoothing.Items.Add(new MenuItem { Header = "Smooth Exponential", Command = ViewModel.SetSmoothingExponentialCommand });
            itemSmoothing.Items.Add(new MenuItem { Header = "Remove Smoothing", Command = ViewModel.ClearSmoothingCommand });
            menu.Items.Add(itemSmoothing);

            menu.Items.Add(new MenuItem { Header = "Show Formula", Command = ViewCommands.ShowFormula });
            item = new MenuItem { Header = "Source Data" };
            BindingOperations.SetBinding(item, MenuItem.CommandProperty, new Binding("OpenSourceCommand"));
            menu.Items.Add(item);

            return menu;
        }

        /// <summary>
        /// isAdding chooses between SetDefaultCommand and ClearDefaultCommand. Either way the
        /// selection is enumerated with false, the same way the can-execute check reads it.
        /// </summary>
        private void AddRemoveCellReferences(bool isAdding)
        {
            if (isAdding)
            {
                ViewModel.SetDefaultCommand.Execute(AssociatedObject.EnumerateSelectedCells(false));
            }
            else
            {
                ViewModel.ClearDefaultCommand.Execute(AssociatedObject.EnumerateSelectedCells(false));
            }
        }
        #endregion
    }
}
