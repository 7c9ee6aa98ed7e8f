using System;
using System.Globalization;

namespace AriusDataServer
{
    /// <summary>
    /// Reads numbers out of an array sent by the spreadsheet: a vector, or a grid whose single row
    /// or column is then read as a vector. Blank, non-numeric and missing cells read as null.
    /// </summary>
    internal class ArrayHelper
    {
        private readonly Array _array;
        private readonly bool _fromLowerBound;

        /// <summary>
        /// With fromLowerBound, index 0 is the array's first element whatever its lower bound (the
        /// spreadsheet's arrays start at 1); otherwise indexes are the array's own.
        /// </summary>
        public ArrayHelper(Array array, bool fromLowerBound)
        {
            this._array = array;
            this._fromLowerBound = fromLowerBound;
        }

        public double? GetValueFromExcel(int index)
        {
            if (this._array.Rank == 1)
                return this.GetValue(new[] { index });

            // A grid of one row is read along the row, any other grid down its first column.
            return this._array.GetLength(0) == 1 ? this.GetValueFromExcel(0, index) : this.GetValueFromExcel(index, 0);
        }

        public double? GetValueFromExcel(int row, int column)
        {
            if (this._array.Rank != 2)
                return null;

            return this.GetValue(new[] { row, column });
        }

        private double? GetValue(int[] indexes)
        {
            for (int dim = 0; dim < indexes.Length; dim++)
            {
                if (this._fromLowerBound)
                    indexes[dim] += this._array.GetLowerBound(dim);
                if (indexes[dim] < this._array.GetLowerBound(dim) || indexes[dim] > this._array.GetUpperBound(dim))
                    return null;
            }

            // Numbers, and text that reads as a number; anything else is blank.
            double number;
            return double.TryParse(Convert.ToString(this._array.GetValue(indexes), CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                ? number
                : (double?)null;
        }
    }
}
