using System;
using System.Globalization;
using SyvaLio;

namespace Belnevan.Client.Common.Matrix
{
    /// <summary>
    /// A matrix read from the text form used for Matlab values: commas separate the values in a
    /// row, semicolons separate rows ("1,2;3,4"). The cells are kept as text and converted when
    /// extracted. A row shorter than the longest is read as if padded with empty cells.
    /// </summary>
    public class Matrix
    {
        private readonly string[][] _cells;

        public Matrix(string text)
        {
            var rows = (text ?? string.Empty).Split(';');
            _cells = new string[rows.Length][];
            for (int row = 0; row < rows.Length; row++)
            {
                _cells[row] = rows[row].Split(',');
                ColumnCount = Math.Max(ColumnCount, _cells[row].Length);
            }
        }

        public int RowCount => _cells.Length;

        public int ColumnCount { get; private set; }

        public T[] ExtractRow<T>(int row)
        {
            var result = new T[ColumnCount];
            for (int col = 0; col < ColumnCount; col++)
                result[col] = Cell<T>(row, col);
            return result;
        }

        public T[] ExtractColumn<T>(int col)
        {
            var result = new T[RowCount];
            for (int row = 0; row < RowCount; row++)
                result[row] = Cell<T>(row, col);
            return result;
        }

        public T[,] ExtractMatrix<T>()
        {
            var result = new T[RowCount, ColumnCount];
            for (int row = 0; row < RowCount; row++)
                for (int col = 0; col < ColumnCount; col++)
                    result[row, col] = Cell<T>(row, col);
            return result;
        }

        /// <summary>
        /// Numbers are read with the invariant culture: a double as StringToDouble reads it (an
        /// empty cell is NaN, "Inf" and "-Inf" the infinities), a bool as N_FromBool reads it
        /// ("true", "1", "yes", ...). Strings are the cell text as it stands. Any other empty cell
        /// gives the type's default.
        /// </summary>
        private T Cell<T>(int row, int col)
        {
            var text = col < _cells[row].Length ? _cells[row][col] : string.Empty;

            if (typeof(T) == typeof(string))
                return (T)(object)text;
            if (typeof(T) == typeof(double))
                return (T)(object)text.StringToDouble();
            if (string.IsNullOrWhiteSpace(text))
                return default(T);
            if (typeof(T) == typeof(bool))
                return (T)(object)text.Trim().N_FromBool();
            return (T)Convert.ChangeType(text.Trim(), typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
