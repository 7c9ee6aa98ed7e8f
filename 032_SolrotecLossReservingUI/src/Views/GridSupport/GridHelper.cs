/*
 * Extension methods for a Syncfusion GridControl that read the current selection cell by cell and
 * replace it with a given set of single cells. The selection is read lazily, while the caller
 * iterates.
 */
using System.Collections.Generic;
using Syncfusion.Windows.Controls.Cells;
using Syncfusion.Windows.Controls.Grid;
using Prirebex.ViewModel;

namespace Solrotec.LossReserving.UI.Views.GridSupport
{
    static class GridHelper
    {
        public static IEnumerable<CellPosition> EnumerateSelectedCells(this GridControl grid, bool includeRows = false)
        {
            for (int i = 0; i < grid.Model.SelectedRanges.Count; i++)
            {
                using (var range = grid.Model.SelectedRanges[i])
                {
                    int r;
                    int c;
                    bool found = range.GetFirstCell(out r, out c);
                    // A whole-row range first yields a marker with Column -1 for its first row,
                    // before its cells.
                    if (includeRows && range.IsRows)
                        yield return new CellPosition { Row = r, Column = -1 };
                    while (found)
                    {
                        yield return new CellPosition { Row = r, Column = c };
                        // Iteration stops past the grid's row or column count, so ranges reaching
                        // beyond the grid end there; the first cell is not checked.
                        found = range.GetNextCell(ref r, ref c) && r < grid.Model.RowCount && c < grid.Model.ColumnCount;
                    }
                }
            }
        }

        public static void HightlightSelectedCellsForDiagonals(this GridControl grid, IEnumerable<CellPosition> cells)
        {
            var activeRange = grid.Model.SelectedRanges.ActiveRange;
            //clear selection
            grid.Model.Selections.Clear();
            grid.CurrentCell.Deactivate();

            // The cells are read after the selection is cleared, so a lazy sequence over this
            // grid's selection must be materialized first.
            foreach (var cell in cells)
            {
                grid.Model.SelectedRanges.Add(GridRangeInfo.Cell(cell.Row, cell.Column));
            }
            var activeRanges = grid.Model.SelectedRanges.GetRangesIntersecting(activeRange);
            if (activeRanges != null && activeRanges.Count > 0)
            {
                var activeCell = activeRanges[0];
                // Removing and re-adding the first range that overlaps the old active range moves
                // it to the end of the collection.
                grid.Model.SelectedRanges.Remove(activeCell);
                grid.Model.SelectedRanges.Add(activeCell);
            }
            grid.InvalidateCells();
        }
    }
}
