/*
 * Reads and writes the model's table and series interfaces as plain sequences of doubles, and
 * adapts a jagged array into a read-only table. Throughout, dimension 0 of a table is its rows and
 * dimension 1 is its columns. The readers are lazy iterators, so nothing is read until they are
 * enumerated, and the column, row and GetValues readers give an empty sequence for a null table.
 * The writers stop at the target's length, and the nullable overloads leave a position unchanged
 * on null while still moving on to the next one.
 */
using System;
using System.Collections.Generic;

namespace Prirebex.Model.Interface
{
    /// <summary>
    /// A read-only table view of a jagged array indexed as [row][column]. The column count is taken
    /// from the first row, so data needs at least one row or the constructor throws.
    /// </summary>
    public class RowsArrayAdapter : IDataTable
    {
        public RowsArrayAdapter(double[][] data)
        {
            _data = data;
            _numCols = data[0].Length;
            _numRows = data.Length;
        }

        public int GetCount(int n)
        {
            switch (n)
            {
                case 0:
                    return _numRows;
                case 1:
                    return _numCols;
                default:
                    throw new ArgumentException();
            }
        }

        public CellState GetCellState(int x, int y)
        {
            return CellState.ReadOnly;
        }

        public bool IsReadOnly { get { return true; } }

        public double GetValue(int x, int y)
        {
            // Indices past the array, or past the end of a shorter row, read as NaN, so ragged
            // rows are padded to the width of the first row. For example, in [[1,2,3],[4]] the
            // cell (1,2) reads as NaN.
            return x >= _data?.Length || y >= _data[x]?.Length ? double.NaN : _data[x][y];
        }

        /// <summary>
        /// Writes and copies always throw, which matches IsReadOnly and the ReadOnly state reported
        /// for every cell.
        /// </summary>
        public void SetValue(int x, int y, double val)
        {
            throw new InvalidOperationException();
        }

        public void CopyFrom(IDataTable src)
        {
            throw new InvalidOperationException();
        } 

        private readonly double[][] _data;
        private int _numCols;
        private int _numRows;
    }

    public static class DataTableHelper
    {
        /// <summary>
        /// The row count, the length of a table read as one column.
        /// </summary>
        public static int GetCount(this IDataTable table) => table.GetCount(0);

        /// <summary>
        /// Yields the value in column col for every row, Missing cells included. The counts are
        /// read when enumeration starts.
        /// </summary>
        public static IEnumerable<double> GetColumn(this IDataTable table, int col)
        {
            if (table != null && col < table.GetCount(1))
            {
                for (int count = table.GetCount(0), r = 0; r < count; r++)
                {
                    yield return table.GetValue(r, col);
                }
            }
        }

        public static IEnumerable<double> GetRow(this IDataTable table, int row)
        {
            if (table != null && row < table.GetCount(0))
            {
                for (int count = table.GetCount(1), c = 0; c < count; c++)
                {
                    // Missing cells are skipped, so the positions close up. If column 1 of 4 is
                    // missing, the row yields 3 values and the third of them comes from column 3.
                    if (table.GetCellState(row, c) != CellState.Missing)
                    {
                        yield return table.GetValue(row, c);
                    }
                }
            }
        }

        /// <summary>
        /// Reads one row of a block across the full width of the development axis. Unlike the
        /// IDataTable readers, it has no null check and no bounds check.
        /// </summary>
        public static IEnumerable<double> GetRow(this IExhibitModel table, ExhibitBlockType block, int row)
        {
            for (int c = 0; c < table.DevelopmentAxis.Count; c++)
            {
                yield return (double)table.GetValue(block, row, c);
            }
        }

        public static void SetColumn(this IDataTable table, IEnumerable<double> values)
        {
            if (table != null && values != null)
            {
                int rows = table.GetCount(0), r = 0;
                foreach (var val in values)
                {
                    if (r < rows)
                    {
                        // Writes into column index -1 of each row in turn. Values past the row
                        // count are dropped, but the whole sequence is still enumerated.
                        table.SetValue(r++, -1, val);
                    }
                }
            }
        }

        public static void SetColumn(this IDataTable table, IEnumerable<double?> values)
        {
            if (table != null && values != null)
            {
                int rows = table.GetCount(0), r = 0;
                foreach (double? val in values)
                {
                    if (r < rows)
                    {
                        // A null keeps the row's current value but still advances, so [1, null, 3]
                        // writes rows 0 and 2.
                        if (val != null)
                        {
                            table.SetValue(r, -1, val.Value);
                        }
                        r++;
                    }
                }
            }
        }

        public static void SetValues(this ISeriesModel table, IEnumerable<double> values)
        {
            if (table != null && values != null)
            {
                int d = table.GetCount(), i = 0;
                foreach (var val in values)
                {
                    if (i < d)
                    {
                        // Clamped to the series length in the same way as SetColumn, and the
                        // sequence is still read to its end.
                        table.SetValue(i++, val);
                    }
                }
            }
        }

        /// <summary>
        /// A running product from the last entry back to the first, yielded in that reversed order,
        /// so factors [1.5, 1.2, 1.1] give 1.1, 1.32, 1.98. A NaN entry yields NaN and is left out
        /// of the product without resetting it.
        /// </summary>
        public static IEnumerable<double> ReverseCumulativeFactors(this ISeriesModel series)
        {
            double cumulative = double.NaN;
            for (int i = series.GetCount() - 1; i >= 0; i--)
            {
                var factor = series.GetValue(i).Value;
                if (double.IsNaN(factor))
                {
                    yield return double.NaN;
                }
                else
                {
                    if (double.IsNaN(cumulative))
                    {
                        cumulative = factor;
                    }
                    else
                    {
                        cumulative *= factor;
                    }
                    yield return cumulative;
                }
            }
        } 

        /// <summary>
        /// Reads indices 0 to count-1 without checking them against GetCount.
        /// </summary>
        public static IEnumerable<double> Take(this ISeriesModel series, int count)
        {
            for (int i = 0; i < count; i++)
            {
                yield return (double)series.GetValue(i);
            }
        }
         
        /// <summary>
        /// The forward form of the running product above: [1.5, NaN, 1.2] gives 1.5, NaN, 1.8.
        /// </summary>
        public static IEnumerable<double> CumulateFactors(this IEnumerable<double> source)
        {
            double cumulative = double.NaN;
            foreach (double val in source)
            {
                if (double.IsNaN(val))
                {
                    yield return double.NaN;
                }
                else
                {
                    if (double.IsNaN(cumulative))
                    {
                        cumulative = val;
                    }
                    else
                    {
                        cumulative *= val;
                    }
                    yield return cumulative;
                }
            }
        }

        public static void SetValues(this ISeriesModel table, IEnumerable<double?> values)
        {
            if (table != null && values != null)
            {
                int d = table.GetCount(), i = 0;
                foreach (double? val in values)
                {
                    // Unlike the double overload, this one stops reading the sequence as soon as
                    // the series is full.
                    if (i >= d)
                    {
                        break;
                    }
                    if (val != null)
                    {
                        table.SetValue(i, val.Value);
                    }
                    i++;
                }
            }
        }

        public static IEnumerable<double> GetValues(this ISeriesModel table)
        {
            if (table != null)
            {
                for (int rowCount = table.GetCount(), r = 0; r < rowCount; r++)
                {
                    yield return (double) table.GetValue(r);
                } 
            }
        }

        /// <summary>
        /// Copies cell by cell over dest's own row and column counts, reading source at the same
        /// coordinates. RowsArrayAdapter, for example, returns NaN for cells past its data.
        /// </summary>
        public static void CopyFrom(this IDataTable dest, IDataTable source)
        {
            if (source != null && dest != null)
            {
                for (int r = 0; r < dest.GetCount(0); r++)
                {
                    for (int c = 0; c < dest.GetCount(1); c++)
                    {
                        dest.SetValue(r, c, source.GetValue(r, c));
                    }
                }
            }
        }

        public static void CopyFrom(this IFactorSeries dest, IFactorSeries source)
        {
            if (source != null && dest != null)
            {
                // Reads source at every index up to dest's length.
                for (int r = 0; r < dest.GetCount(); r++)
                {
                    dest.SetValue(r, source.GetValue(r));
                }
            }
        }

        public static void CopyFrom(this IFactorSeries dest, IEnumerable<double> source)
        {
            if (source != null && dest != null)
            {
                int r = 0;
                foreach (var item in source)
                {
                    // Items past dest's length are ignored.
                    if (r < dest.GetCount())
                    {
                        dest.SetValue(r++, item);   
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the series in a SeriesModelToColumnTableAdapter so that it can be passed wherever
        /// an IDataTable is expected.
        /// </summary>
        public static IDataTable AsColumn(this ISeriesModel series)
        {
            return new SeriesModelToColumnTableAdapter(series);
        }
    }
}
