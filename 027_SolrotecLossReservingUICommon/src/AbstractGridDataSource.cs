/*
 * Defines CellPoint, an immutable row and column pair compared by value and used as grid
 * coordinates. It also defines two holders that pair a data value with what is shown for it; the
 * generic one converts implicitly to its data and prints as its display text.
 */
namespace Solrotec.LossReserving.UI.Common
{
    public struct CellPoint
    {
        private readonly int row;
        private readonly int column;

        public CellPoint(int r, int c)
            : this()
        {
            row = r;
            column = c;
        }

        public int Row
        {
            get { return row; }
        }

        public int Column
        {
            get { return column; }
        }

        public override int GetHashCode()
        {
            // The column's two 16-bit halves are swapped before the XOR with the row, so (1, 2)
            // hashes to 131073 instead of 3.
            return row ^ ((column & 0xFFFF) << 16 | (column >> 16) & 0xFFFF);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is CellPoint))
                return false;
            CellPoint p = (CellPoint)obj;
            return row == p.row && column == p.column;
        }
    }

    public class DataDisplay
    {
        public object Data { get; set; }
        public object Display { get; set; }
    }

    public class DataDisplay<T>
    {
        public T Data { get; set; }
        public string Display { get; set; }

        public static implicit operator T(DataDisplay<T> model)
        {
            return model.Data;
        }

        public override string ToString()
        {
            return this.Display;
        }
    }
}
