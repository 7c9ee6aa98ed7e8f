// Stand-in for Syncfusion's grid ranges (GridRangeInfo, GridRangeInfoList; Syncfusion.Grid.Wpf,
// not served): a range is a block of cells, whole rows, whole columns or the whole table, with
// the cell walk, union and intersection the code uses.
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Windows.Controls.Cells;

namespace Syncfusion.Windows.Controls.Grid
{
    public enum GridRangeInfoType
    {
        None,
        Cells,
        Rows,
        Cols,
        Table
    }

    public class GridRangeInfo : CellSpanInfo, IDisposable
    {
        /// <summary>The open end of whole rows, whole columns and the table.</summary>
        private const int Unbounded = int.MaxValue - 1;

        private GridRangeInfo(GridRangeInfoType type, int top, int left, int bottom, int right)
            : base(Math.Min(top, bottom), Math.Min(left, right), Math.Max(top, bottom), Math.Max(left, right))
        {
            RangeType = type;
        }

        public static readonly GridRangeInfo Empty = new GridRangeInfo(GridRangeInfoType.None, 0, 0, -1, -1);

        public GridRangeInfoType RangeType { get; private set; }

        public bool IsEmpty
        {
            get { return RangeType == GridRangeInfoType.None; }
        }

        public bool IsCells
        {
            get { return RangeType == GridRangeInfoType.Cells; }
        }

        public bool IsRows
        {
            get { return RangeType == GridRangeInfoType.Rows; }
        }

        public bool IsCols
        {
            get { return RangeType == GridRangeInfoType.Cols; }
        }

        public bool IsTable
        {
            get { return RangeType == GridRangeInfoType.Table; }
        }

        /// <summary>Text form: "R1C2:R3C4" for cells, "R2:R5" for rows, "C1" for a column, "T" for
        /// the table.</summary>
        public string Info
        {
            get
            {
                switch (RangeType)
                {
                    case GridRangeInfoType.Cells:
                        return Top == Bottom && Left == Right
                            ? string.Format("R{0}C{1}", Top, Left)
                            : string.Format("R{0}C{1}:R{2}C{3}", Top, Left, Bottom, Right);
                    case GridRangeInfoType.Rows:
                        return Top == Bottom ? "R" + Top : string.Format("R{0}:R{1}", Top, Bottom);
                    case GridRangeInfoType.Cols:
                        return Left == Right ? "C" + Left : string.Format("C{0}:C{1}", Left, Right);
                    case GridRangeInfoType.Table:
                        return "T";
                    default:
                        return string.Empty;
                }
            }
        }

        public static GridRangeInfo Cell(int row, int column)
        {
            return new GridRangeInfo(GridRangeInfoType.Cells, row, column, row, column);
        }

        public static GridRangeInfo Cells(int top, int left, int bottom, int right)
        {
            return new GridRangeInfo(GridRangeInfoType.Cells, top, left, bottom, right);
        }

        public static GridRangeInfo Row(int row)
        {
            return Rows(row, row);
        }

        public static GridRangeInfo Rows(int top, int bottom)
        {
            return new GridRangeInfo(GridRangeInfoType.Rows, top, 0, bottom, Unbounded);
        }

        public static GridRangeInfo Col(int column)
        {
            return Cols(column, column);
        }

        public static GridRangeInfo Cols(int left, int right)
        {
            return new GridRangeInfo(GridRangeInfoType.Cols, 0, left, Unbounded, right);
        }

        public static GridRangeInfo Table()
        {
            return new GridRangeInfo(GridRangeInfoType.Table, 0, 0, Unbounded, Unbounded);
        }

        public override bool Contains(int row, int column)
        {
            return !IsEmpty && base.Contains(row, column);
        }

        public bool IntersectsWith(GridRangeInfo other)
        {
            return !IsEmpty && other != null && !other.IsEmpty
                   && other.Top <= Bottom && other.Bottom >= Top && other.Left <= Right && other.Right >= Left;
        }

        /// <summary>The cells both ranges hold, or Empty.</summary>
        public GridRangeInfo IntersectRange(GridRangeInfo other)
        {
            if (!IntersectsWith(other))
                return Empty;
            return FromBounds(Math.Max(Top, other.Top), Math.Max(Left, other.Left),
                Math.Min(Bottom, other.Bottom), Math.Min(Right, other.Right));
        }

        /// <summary>The smallest range holding both.</summary>
        public static GridRangeInfo UnionRange(GridRangeInfo a, GridRangeInfo b)
        {
            if (a == null || a.IsEmpty)
                return b ?? Empty;
            if (b == null || b.IsEmpty)
                return a;
            return FromBounds(Math.Min(a.Top, b.Top), Math.Min(a.Left, b.Left),
                Math.Max(a.Bottom, b.Bottom), Math.Max(a.Right, b.Right));
        }

        /// <summary>This range grown to take in the given cells.</summary>
        public GridRangeInfo UnionRange(GridRangeInfo other)
        {
            return UnionRange(this, other);
        }

        /// <summary>The range with its open ends cut at the last row and column of a grid.</summary>
        public GridRangeInfo ExpandRange(int minRow, int minColumn, int maxRow, int maxColumn)
        {
            if (IsEmpty)
                return this;
            return Cells(Math.Max(Top, minRow), Math.Max(Left, minColumn), Math.Min(Bottom, maxRow), Math.Min(Right, maxColumn));
        }

        private static GridRangeInfo FromBounds(int top, int left, int bottom, int right)
        {
            bool allRows = top == 0 && bottom >= Unbounded;
            bool allColumns = left == 0 && right >= Unbounded;
            if (allRows && allColumns)
                return Table();
            if (allColumns)
                return Rows(top, bottom);
            if (allRows)
                return Cols(left, right);
            return Cells(top, left, bottom, right);
        }

        /// <summary>The top-left cell; false for an empty range.</summary>
        public bool GetFirstCell(out int row, out int column)
        {
            row = Top;
            column = Left;
            return !IsEmpty;
        }

        /// <summary>
        /// The next cell along the row, then the first cell of the next row; false after the last
        /// cell. Whole rows and the table run on without end, so a caller stops at its own grid's
        /// edge.
        /// </summary>
        public bool GetNextCell(ref int row, ref int column)
        {
            if (IsEmpty)
                return false;
            if (column < Right)
            {
                column++;
                return true;
            }
            if (row < Bottom)
            {
                row++;
                column = Left;
                return true;
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            var other = obj as GridRangeInfo;
            return other != null && other.RangeType == RangeType && other.Top == Top && other.Left == Left
                   && other.Bottom == Bottom && other.Right == Right;
        }

        public override int GetHashCode()
        {
            return Info.GetHashCode();
        }

        public override string ToString()
        {
            return Info;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>An ordered list of ranges; the last one added is the active range.</summary>
    public class GridRangeInfoList : List<GridRangeInfo>
    {
        public GridRangeInfoList()
        {
        }

        public GridRangeInfoList(IEnumerable<GridRangeInfo> ranges) : base(ranges)
        {
        }

        public GridRangeInfo ActiveRange
        {
            get { return Count == 0 ? GridRangeInfo.Empty : this[Count - 1]; }
        }

        public string Info
        {
            get { return string.Join(";", this.Select(r => r.Info)); }
        }

        public new bool Remove(GridRangeInfo range)
        {
            int index = FindIndex(r => r.Equals(range));
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        public bool AnyRangeContains(int row, int column)
        {
            return this.Any(r => r.Contains(row, column));
        }

        public GridRangeInfoList GetRangesIntersecting(GridRangeInfo range)
        {
            return new GridRangeInfoList(this.Where(r => r.IntersectsWith(range)));
        }

        /// <summary>The smallest range holding every range of the list.</summary>
        public GridRangeInfo GetOuterRange()
        {
            return this.Aggregate(GridRangeInfo.Empty, GridRangeInfo.UnionRange);
        }
    }
}
