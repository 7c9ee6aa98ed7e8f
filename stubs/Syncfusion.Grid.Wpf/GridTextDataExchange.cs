// Stand-in for Syncfusion's clipboard exchange of a grid (GridTextDataExchange, IGridCopyPaste,
// GridCellData; Syncfusion.Grid.Wpf, not served): cells go to the clipboard as tab-separated
// lines and come back the same way, each pasted value stored in its cell.
using System;
using System.IO;
using System.Text;
using System.Windows;

namespace Syncfusion.Windows.Controls.Grid
{
    /// <summary>The cells of a copy or cut.</summary>
    public class GridCellData
    {
    }

    /// <summary>A grid's own copy, cut and paste, set on GridModel.GridCopyPaste.</summary>
    public interface IGridCopyPaste
    {
        void Copy(GridCellData gridCellData, GridRangeInfoList rangeList);

        void Cut(GridCellData gridCellData, GridRangeInfoList rangeList);

        DataObject Paste(GridRangeInfoList rangeList);
    }

    public class GridTextDataExchange
    {
        public GridTextDataExchange(GridModel model)
        {
            Model = model;
        }

        public GridModel Model { get; private set; }

        /// <summary>The cells of the first range as tab-separated lines; a cut also empties them.</summary>
        public virtual string CopyTextToBuffer(GridRangeInfoList rangeList, bool cut)
        {
            if (rangeList.Count == 0)
                return string.Empty;
            var range = rangeList[0].ExpandRange(0, 0, Model.RowCount - 1, Model.ColumnCount - 1);
            var text = new StringBuilder();
            for (int row = range.Top; row <= range.Bottom; row++)
            {
                for (int column = range.Left; column <= range.Right; column++)
                {
                    text.Append(Model[row, column].Text);
                    if (column < range.Right)
                        text.Append('\t');
                    if (cut)
                        CutValueFromCell(row, column, true);
                }
                text.Append(Environment.NewLine);
            }
            return text.ToString();
        }

        /// <summary>Pastes tab-separated lines from the top-left cell of the first range.</summary>
        public virtual bool PasteTextFromBuffer(string buffer, GridRangeInfoList rangeList)
        {
            if (string.IsNullOrEmpty(buffer) || rangeList.Count == 0)
                return false;
            int row = rangeList[0].Top;
            bool pasted = false;
            using (var reader = new StringReader(buffer))
            {
                string line;
                while ((line = reader.ReadLine()) != null && row < Model.RowCount)
                {
                    int column = rangeList[0].Left;
                    foreach (var text in line.Split('\t'))
                    {
                        if (column >= Model.ColumnCount)
                            break;
                        pasted |= PasteTextRowCol(row, column, text);
                        column++;
                    }
                    row++;
                }
            }
            return pasted;
        }

        /// <summary>Stores a pasted text in a cell unless the cell is read-only.</summary>
        public virtual bool PasteTextRowCol(int rowIndex, int colIndex, string text)
        {
            if (Model[rowIndex, colIndex].ReadOnly)
                return false;
            Model.CommitCellValue(rowIndex, colIndex, text);
            return true;
        }

        /// <summary>Empties a cell after a cut when clear is set.</summary>
        public virtual void CutValueFromCell(int rowindex, int colindex, bool clear)
        {
            if (clear && !Model[rowindex, colindex].ReadOnly)
                Model.CommitCellValue(rowindex, colindex, string.Empty);
        }
    }
}
