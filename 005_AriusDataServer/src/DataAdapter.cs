using System.Collections.Generic;

using Prirebex.Model.Interface;

namespace AriusDataServer
{
    /// <summary>
    /// One table of a segment as the spreadsheet sees it: its data as a grid (or a single value),
    /// its column labels, and the parts a partref may name. Blank cells are null.
    /// </summary>
    internal abstract class DataAdapter
    {
        /// <summary>
        /// When set, blank cells of a write leave the table's values as they are instead of
        /// clearing them.
        /// </summary>
        public bool IgnoreBlanks { get; set; }

        public abstract object GetData(object partref);

        public abstract bool SetData(object partref, object value);

        public abstract object GetColumnLabels(object partref);

        /// <summary>
        /// The names a partref may take; null for tables without named parts.
        /// </summary>
        public virtual object GetTableParts()
        {
            return null;
        }

        /// <summary>
        /// One column as a grid of one column, a row per period of the axis.
        /// </summary>
        protected object GetMethodColumn(ISeriesModel column, IDateAxis axis)
        {
            return this.GetData(new[] { column }, axis);
        }

        /// <summary>
        /// The columns side by side, a row per period of the axis.
        /// </summary>
        protected object GetData(IReadOnlyList<ISeriesModel> columns, IDateAxis axis)
        {
            object[,] data = new object[axis.Count, columns.Count];
            for (int row = 0; row < axis.Count; row++)
                for (int col = 0; col < columns.Count; col++)
                    data[row, col] = new double?(columns[col].GetValue(row)).GetValueForExcel();

            return data;
        }
    }
}
