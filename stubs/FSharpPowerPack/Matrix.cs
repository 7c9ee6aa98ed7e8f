// Stand-in for the F# PowerPack's Microsoft.FSharp.Math.Matrix<T> (not served): a dense row-major
// matrix with the members the project calls (size, cells, transpose, rows, columns, slices, minus).
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Microsoft.FSharp.Math
{
    public class Matrix<T>
    {
        private readonly T[,] _values;

        internal Matrix(T[,] values)
        {
            _values = values;
        }

        public int NumRows => _values.GetLength(0);

        public int NumCols => _values.GetLength(1);

        public T this[int row, int col]
        {
            get { return _values[row, col]; }
            set { _values[row, col] = value; }
        }

        public Matrix<T> Transpose
        {
            get
            {
                var result = new T[NumCols, NumRows];
                for (int i = 0; i < NumRows; i++)
                    for (int j = 0; j < NumCols; j++)
                        result[j, i] = _values[i, j];
                return new Matrix<T>(result);
            }
        }

        public Vector<T> Column(int col)
        {
            var result = new T[NumRows];
            for (int i = 0; i < NumRows; i++)
                result[i] = _values[i, col];
            return new Vector<T>(result);
        }

        public RowVector<T> Row(int row)
        {
            var result = new T[NumCols];
            for (int j = 0; j < NumCols; j++)
                result[j] = _values[row, j];
            return new RowVector<T>(result);
        }

        /// <summary>The count columns starting at column start.</summary>
        public Matrix<T> Columns(int start, int count) => Slice(0, NumRows - 1, start, start + count - 1);

        /// <summary>F# slice m.[r1..r2, c1..c2]: bounds are inclusive, None means the edge.</summary>
        public Matrix<T> GetSlice(FSharpOption<int> rowStart, FSharpOption<int> rowFinish, FSharpOption<int> colStart, FSharpOption<int> colFinish)
        {
            return Slice(rowStart == null ? 0 : rowStart.Value,
                         rowFinish == null ? NumRows - 1 : rowFinish.Value,
                         colStart == null ? 0 : colStart.Value,
                         colFinish == null ? NumCols - 1 : colFinish.Value);
        }

        private Matrix<T> Slice(int r1, int r2, int c1, int c2)
        {
            if (r1 < 0 || c1 < 0 || r2 >= NumRows || c2 >= NumCols)
                throw new ArgumentOutOfRangeException("slice", "The slice lies outside the matrix.");
            var result = new T[System.Math.Max(0, r2 - r1 + 1), System.Math.Max(0, c2 - c1 + 1)];
            for (int i = 0; i < result.GetLength(0); i++)
                for (int j = 0; j < result.GetLength(1); j++)
                    result[i, j] = _values[r1 + i, c1 + j];
            return new Matrix<T>(result);
        }

        internal Matrix<T> Zip(Matrix<T> other, Func<T, T, T> f)
        {
            if (other.NumRows != NumRows || other.NumCols != NumCols)
                throw new ArgumentException("The matrices differ in size.");
            var result = new T[NumRows, NumCols];
            for (int i = 0; i < NumRows; i++)
                for (int j = 0; j < NumCols; j++)
                    result[i, j] = f(_values[i, j], other._values[i, j]);
            return new Matrix<T>(result);
        }

        internal T[,] ToArray2D() => (T[,])_values.Clone();

        public static Matrix<T> operator -(Matrix<T> a, Matrix<T> b) => a.Zip(b, Arithmetic<T>.Subtract);
    }

    /// <summary>Element arithmetic; the project computes on double only.</summary>
    internal static class Arithmetic<T>
    {
        /// <summary>
        /// Subtraction works only when T is double: for any other T the delegate throws
        /// NotSupportedException when it is called. The F# PowerPack instead looks up the numeric
        /// operations registered for the element type, so matrices of other numeric types, such as
        /// float32, can subtract there.
        /// </summary>
        public static readonly Func<T, T, T> Subtract = typeof(T) == typeof(double)
            ? (Func<T, T, T>)(object)new Func<double, double, double>((x, y) => x - y)
            : (x, y) => throw new NotSupportedException("Matrix arithmetic on " + typeof(T).Name);
    }
}
