/*
 * Hosts an editable grid of segment dimension values and adds keyboard and header-click selection
 * shortcuts to it. The view model comes either straight from the DataContext or from the
 * Parameters of a confirmation dialog model. On load the grid is bound to the model's segment
 * dimensions, and one column is added per dimension name, mapped by position as D0, D1 and so on.
 * Ctrl+X is swallowed, Ctrl+A selects the whole table and Ctrl+N clears the selection.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Syncfusion.Windows.Controls.Grid;
using System.Windows;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.VM;
using System.Windows.Input;
using Solrotec.LossReserving.UI.Infrastructure;

namespace Solrotec.LossReserving.UI.Views
{
    [Export("SegmentsDimensionsView", typeof(System.Windows.Controls.UserControl))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class SegmentsDimensionsView : UserControl
    {
        public SegmentsDimensionsView()
        {
            InitializeComponent();
            SegmentsDimensionsValuesGrid.CellClick += SegmentsDimensionsValuesGrid_CellClick;
            SegmentsDimensionsValuesGrid.KeyDown += SegmentsDimensionsValuesGrid_KeyDown;
            SegmentsDimensionsValuesGrid.PreviewKeyDown += SegmentsDimensionsValuesGrid_PreviewKeyDown;
        }

        /// <summary>
        /// Handling this during the tunnelling preview means the grid never receives Ctrl+X; other
        /// Ctrl combinations pass on to KeyDown.
        /// </summary>
        void SegmentsDimensionsValuesGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) == 0)
            {
                return;
            }

            if (e.Key == Key.X)
            {
                e.Handled = true;
            }
        }

        void SegmentsDimensionsValuesGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.A && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                // Clearing first replaces any partial selection with a single whole-table range,
                // and the invalidation repaints the new highlight.
                SegmentsDimensionsValuesGrid.Model.SelectedRanges.Clear();
                SegmentsDimensionsValuesGrid.Model.SelectedRanges.Add(GridRangeInfo.Table());
                SegmentsDimensionsValuesGrid.Model.InvalidateCell(GridRangeInfo.Table());
            }
            else if (e.Key == Key.N && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                // Ctrl+N deselects everything and repaints the table.
                SegmentsDimensionsValuesGrid.Model.SelectedRanges.Clear();
                SegmentsDimensionsValuesGrid.Model.InvalidateCell(GridRangeInfo.Table());
            }
        }

        void SegmentsDimensionsValuesGrid_CellClick(object sender, GridCellClickEventArgs e)
        {
            // Only header-row clicks are handled here: the corner cell (column 0) toggles
            // whole-table selection and the column 1 header toggles selection of that column,
            // while other cells are left to the grid.
            if (e.RowIndex == 0)
            {
                if (e.ColumnIndex == 0)
                {
                    // A second corner click while the selection's Info reads "T" clears the
                    // selection instead of reselecting it, which makes the click a toggle.
                    if (SegmentsDimensionsValuesGrid.Model.SelectedRanges.Count > 0 && SegmentsDimensionsValuesGrid.Model.SelectedRanges.Info == @"T")
                    {
                        SegmentsDimensionsValuesGrid.Model.SelectedRanges.Clear();
                        SegmentsDimensionsValuesGrid.Model.InvalidateCell(GridRangeInfo.Table());
                        return;
                    }

                    SegmentsDimensionsValuesGrid.Model.SelectedRanges.Clear();
                    SegmentsDimensionsValuesGrid.Model.SelectedRanges.Add(GridRangeInfo.Table());
                    SegmentsDimensionsValuesGrid.Model.InvalidateCell(GridRangeInfo.Table());
                }
                else if (e.ColumnIndex == 1)
                {
                    // This is the same toggle for column 1, keyed on Info reading "C", and only
                    // that column is repainted.
                    if (SegmentsDimensionsValuesGrid.Model.SelectedRanges.Count > 0 && SegmentsDimensionsValuesGrid.Model.SelectedRanges.Info == @"C")
                    {
                        SegmentsDimensionsValuesGrid.Model.SelectedRanges.Clear();
                        SegmentsDimensionsValuesGrid.Model.InvalidateCell(GridRangeInfo.Col(1));
                        return;
                    }

                    SegmentsDimensionsValuesGrid.Model.SelectedRanges.Clear();
                    SegmentsDimensionsValuesGrid.Model.SelectedRanges.Add(GridRangeInfo.Col(1));
                    SegmentsDimensionsValuesGrid.Model.InvalidateCell(GridRangeInfo.Col(1));
                }
            }
        }

        SegmentsDimensionsValuesViewModel Model
        {
            get
            {
                // Returns null when the DataContext is neither the view model nor a dialog model
                // wrapping one, and in that case loading does nothing.
                return DataContext as SegmentsDimensionsValuesViewModel ??
                       (DataContext as ConfirmationDialogViewModel)?.Parameters as SegmentsDimensionsValuesViewModel;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var model = Model;
            if (model == null)
            {
                return;
            }

            SegmentsDimensionsValuesGrid.ItemsSource = model.SegmentDimensions;

            // The counter keeps mapping names in dimension order; for example, dimensions
            // ["Segment", "Region"] give a read-only D0 and an editable D1.
            int i = 0;
            foreach (var item in model.Dimensions)
            {
                var gridCol0 = new GridDataVisibleColumn {AllowSort = false, MinimumWidth = 80, HeaderText = item, AllowResize = true, MappingName = string.Format("D{0}", i)};
                if (item == "Segment")
                {
                    gridCol0.IsReadOnly = true;
                }
                this.SegmentsDimensionsValuesGrid.VisibleColumns.Add(gridCol0);
                i++;
            }
        }
    }
}
