/*
 * Builds double arrays pre-filled with a single value, as one-dimensional, rectangular, jagged,
 * masked or triangular grids, with NaN as the default fill. Each method works on its own and
 * allocates a new array on every call, so callers can change the result freely.
 */
using System;

namespace Solrotec.LossReserving.UI.ViewModel 
{
    public static class ArrayDefault
    {
        /// <summary>
        /// The mask is read at the same row and column as the result, so it must be at least height
        /// by width or indexing throws. Cells whose mask entry is false get NaN rather than
        /// fillValue.
        /// </summary>
        public static double[,] Generate2D(int height, int width, double fillValue, bool[,] mask)
        {
            // With two lengths, Array.CreateInstance gives a zero-based rectangular array, the
            // same shape as new double[height, width].
            var result = (double[,])Array.CreateInstance(typeof(double), height, width);
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    result[y, x] = mask[y, x] ? fillValue : double.NaN;
                }
            }

            return result;
        }

        public static double[,] Generate2D(int height, int width, double fillValue = double.NaN)
        {
            var result = (double[,])Array.CreateInstance(typeof (double), height, width);
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    result[y, x] = fillValue;
                }
            }

            return result;
        }

        public static double[] Generate(int length, double fillValue = double.NaN)
        {
            var result = new double[length];
            for (var i = 0; i < length; i++)
                result[i] = fillValue;
            return result;
        }

        public static double[][] GenerateJagged2D(int height, int width, double fillValue = double.NaN)
        {
            var result = new double[height][];
            for (var y = 0; y < height; y++)
            {
                result[y] = new double[width];
                for (var x = 0; x < width; x++)
                {
                    result[y][x] = fillValue;
                }
            }

            return result;
        }

        /// <summary>
        /// Generate jagged triangular array. First doubles are zeroes, rest are NaN.
        /// </summary>
        /// <param name="height"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static double[][] GenerateJaggedTriangle(int height, int width)
        {
            // Ignores any fill argument: rows are zero up to a shrinking cutoff and NaN after it.
            var result = new double[height][];
            for (var i = 0; i < height; i++)
            {
                // last is the number of leading zeros in row i. With height 3 and width 3 the rows
                // are [0,0,0], [0,0,NaN], [0,NaN,NaN]. Once i reaches width, last is zero or less
                // and the row is all NaN.
                var last = width - i;
                result[i] = new double[width];
                for (var j = 0; j < width; j++)
                    result[i][j] = j < last ? 0 : double.NaN;
            }

            return result;
        }
    }
}
