// Stand-in for Syncfusion's grid cell basics (Syncfusion.Windows.Controls.Cells, part of
// Syncfusion.Grid.Wpf, not served): cell positions, spans, borders and margins, kept as plain data.
using System;
using System.Windows;
using System.Windows.Media;

namespace Syncfusion.Windows.Controls.Cells
{
    /// <summary>A cell's row and column.</summary>
    public class RowColumnIndex
    {
        public RowColumnIndex(int rowIndex, int columnIndex)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public int RowIndex { get; set; }

        public int ColumnIndex { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as RowColumnIndex;
            return other != null && other.RowIndex == RowIndex && other.ColumnIndex == ColumnIndex;
        }

        public override int GetHashCode()
        {
            return RowIndex * 397 ^ ColumnIndex;
        }

        public override string ToString()
        {
            return string.Format("R{0}C{1}", RowIndex, ColumnIndex);
        }
    }

    /// <summary>A block of cells from (Top, Left) to (Bottom, Right), both corners included.</summary>
    public class CellSpanInfo
    {
        public CellSpanInfo(int top, int left, int bottom, int right)
        {
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
        }

        public int Top { get; protected set; }

        public int Left { get; protected set; }

        public int Bottom { get; protected set; }

        public int Right { get; protected set; }

        public int Height
        {
            get { return Bottom - Top + 1; }
        }

        public int Width
        {
            get { return Right - Left + 1; }
        }

        public virtual bool Contains(int row, int column)
        {
            return row >= Top && row <= Bottom && column >= Left && column <= Right;
        }
    }

    /// <summary>The pens of a cell's four borders; All sets or reads them together.</summary>
    public class CellBordersInfo
    {
        public Pen Left { get; set; }

        public Pen Top { get; set; }

        public Pen Right { get; set; }

        public Pen Bottom { get; set; }

        /// <summary>The common pen, or null when the four borders differ.</summary>
        public Pen All
        {
            get { return Left == Top && Top == Right && Right == Bottom ? Left : null; }
            set { Left = Top = Right = Bottom = value; }
        }

        public CellBordersInfo Clone()
        {
            return (CellBordersInfo)MemberwiseClone();
        }

        /// <summary>The border thicknesses, taken from the pens' widths.</summary>
        public Thickness ToThickness()
        {
            return new Thickness(Width(Left), Width(Top), Width(Right), Width(Bottom));
        }

        private static double Width(Pen pen)
        {
            return pen == null ? 0 : pen.Thickness;
        }
    }

    /// <summary>The space between a cell's border and its text.</summary>
    public class CellMarginsInfo
    {
        public CellMarginsInfo()
        {
        }

        public CellMarginsInfo(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }

        public CellMarginsInfo Clone()
        {
            return (CellMarginsInfo)MemberwiseClone();
        }

        public Thickness ToThickness()
        {
            return new Thickness(Left, Top, Right, Bottom);
        }
    }
}
