/*
 * Turns the associated grid's model into an AriusGridDescriptor. Each column and row gets its
 * share of the model's total extent, and each cell gets its text, frame, colours, struck-out flag
 * and text margins. GetAriusGridDescriptor builds a new descriptor on every call.
 */
using System.Windows;
using System.Windows.Media;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;

namespace Solrotec.LossReserving.UI.Views.Behaviors
{
    /// <summary>
    /// The grid behaviour of the printed column and plain tables (PrintingColumnView,
    /// PrintingTableContent): the grid is filled as AriusGridBehavior fills it, and
    /// GetAriusGridDescriptor describes the drawn grid for the PDF as PrintingAriusModelGridBehavior
    /// does (column and row shares, cell texts, framed cells, colours, struck-out cells, margins).
    /// </summary>
    public class PrintingAriusGridBehavior : AriusGridBehavior
    {
        /// <summary>
        /// Null until GetAriusGridDescriptor first runs; after that it holds the descriptor from
        /// the latest call.
        /// </summary>
        public AriusGridDescriptor AriusGridDescriptor { get; private set; }

        public AriusGridDescriptor GetAriusGridDescriptor()
        {
            var model = AssociatedObject.Model;
            int rowCount = model.RowCount;
            int columnCount = model.ColumnCount;

            var descriptor = new AriusGridDescriptor(rowCount, columnCount);
            var totalWidth = model.ColumnWidths.TotalExtent;
            for (int c = 0; c < columnCount; c++)
            {
                // Shares are fractions of the total extent: a column 50 wide with a total extent
                // of 200 gets 0.25.
                descriptor.ColumnsWidthPerCent[c] = model.ColumnWidths[c] / totalWidth;
            }

            var totalHeight = model.RowHeights.TotalExtent;
            for (int r = 0; r < rowCount; r++)
            {
                descriptor.RowsHeightPerCent[r] = model.RowHeights[r] / totalHeight;
            }

            for (int r = 0; r < rowCount; r++)
            {
                for (int c = 0; c < columnCount; c++)
                {
                    var style = model[r, c];
                    var cell = descriptor.Cells[r, c];
                    cell.Column = c;
                    cell.Row = r;
                    cell.Value = style.Text;

                    // Only the top border is read; a cell counts as framed whenever it has one. A
                    // top border brush that is not a SolidColorBrush is drawn green.
                    cell.HasRectangle = style.Borders.HasTop;
                    if (cell.HasRectangle)
                        cell.Rectangle = style.Borders.Top.Brush as SolidColorBrush ?? Brushes.Green;

                    // Gradient or other non-solid brushes become null here.
                    cell.Foreground = style.Foreground as SolidColorBrush;
                    cell.Background = style.Background as SolidColorBrush;

                    if (style.Font.HasTextDecorations)
                    {
                        foreach (var decoration in style.Font.TextDecorations)
                        {
                            // Any strikethrough decoration marks the cell as excluded. Other
                            // decorations, such as underline, leave the flag as it was.
                            if (decoration.Location == TextDecorationLocation.Strikethrough)
                                cell.IsExcluded = true;
                        }
                    }

                    cell.LeftMargin = style.TextMargins.Left;
                    cell.TopMargin = style.TextMargins.Top;
                    cell.RightMargin = style.TextMargins.Right;
                    cell.BottomMargin = style.TextMargins.Bottom;
                }
            }

            // Stores the new descriptor in the property and also returns it.
            return AriusGridDescriptor = descriptor;
        }
    }
}
