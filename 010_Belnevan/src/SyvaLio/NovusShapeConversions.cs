/*
 * Converts values between scalar, 1-D, 2-D rectangular and jagged array shapes, mostly through
 * generic extension methods that pick an overload by the static type of the receiver. Each method
 * is independent and shares no state. Some helpers expect rectangular arrays whose indexes start
 * at 1, such as those arriving from COM or VBA callers. The zero-based helpers near the end turn
 * those into ordinary C# arrays. Shape mismatches are reported by throwing a plain Exception or by
 * the runtime's own index, cast or binder exceptions.
 */
using Belnevan.Client.Common;
using System;
using System.Linq;

namespace SyvaLio
{
    public static class NovusShapeConversions
    {

        #region Matlab -> .NET Conversions

        #region Scalar Conversions

        /// <summary>
        /// Identity overload, so generic callers can ask for a scalar whatever shape they hold.
        /// </summary>
        public static T N_ToScalar<T>(this T Source)
        {
            return Source;
        }

        /// <summary>
        /// Returns the first element and throws for null or empty input, so [7,8] gives 7.
        /// </summary>
        public static T N_ToScalar<T>(this T[] Source)
        {
            if (Source != null && Source.Any())
            {
                return Source[0];
            }

            throw new Exception("N_ToScalar failed. Source is either null or contains 0 elements.");
        }

        /// <summary>
        /// Accepts only a single row or single column, and returns element [0,0] in either case. A
        /// 2x2 matrix fails both length checks and reaches the throw.
        /// </summary>
        public static T N_ToScalar<T>(this T[,] Source)
        {
            if (Source != null)
            {
                if (Source.GetLength(1) == 1 || Source.GetLength(0) == 1)
                {
                    if (Source.GetLength(1) == 1)
                    {
                        return Source[0, 0];
                    }
                    if (Source.GetLength(0) == 1)
                    {
                        return Source[0, 0];
                    }
                }
            }
            throw new Exception("N_ToScalar failed. Source is either null or contains 0 elements.");
        }
        #endregion

        #region Row Vector Conversions

        public static T[] N_ToRowVector<T>(this T Source)
        {
            return new T[] { Source };
        }

        public static T[] N_ToRowVector<T>(this T[] Source)
        {
            return Source;
        }

        /// <summary>
        /// Flattens an N×1 or 1×N matrix into a 1-D array. A 1×1 matrix takes the column branch,
        /// and anything wider in both dimensions throws.
        /// </summary>
        public static T[] N_ToRowVector<T>(this T[,] Source)
        {
            if (Source != null)
            {
                if (Source.GetLength(1) == 1 || Source.GetLength(0) == 1)
                {
                    // Length comes from whichever dimension is not 1: a 3×1 source gives length 3,
                    // and a 1×4 source gives length 4.
                    var ret = new T[Source.GetLength(1) == 1 ? Source.GetLength(0) : Source.GetLength(1)];

                    if (Source.GetLength(1) == 1)
                    {
                        for (var i = 0; i < ret.Length; i++)
                        {
                            ret[i] = Source[i, 0];
                        }
                    }
                    else if (Source.GetLength(0) == 1)
                    {
                        for (var i = 0; i < ret.Length; i++)
                        {
                            ret[i] = Source[0, i];
                        }
                    }
                    return ret;
                }
            }
            throw new Exception("N_ToScalar failed. Source is either null or contains 0 elements.");
        }
        #endregion

        #region Column Vector Conversions
        public static T[,] N_ToColumnVector<T>(this T Source)
        {
            return new T[,] { { Source } };
        }

        /// <summary>
        /// Builds an N×1 matrix, so [1,2,3] becomes rows {1},{2},{3}. Null or empty input throws.
        /// </summary>
        public static T[,] N_ToColumnVector<T>(this T[] Source)
        {
            if (Source != null && Source.Any())
            {
                var ret = new T[Source.Length, 1];
                for (var i = 0; i < Source.Length; i++)
                {
                    ret[i, 0] = Source[i];
                }
                return ret;
            }
            throw new Exception("N_ToColumnVector failed. Source is either null or contains more than 1,N or N,1 elements.");
        }

        /// <summary>
        /// Takes one column of a 1-based object matrix and returns it as doubles, one per source
        /// row. After the transpose, row 'position' holds source column position+1, so 'position'
        /// is a zero-based column number. Null or empty cells become NaN.
        /// </summary>
        public static double[] N_FromMatrixToMultipleCol(int position, object[,] Source)
        {
            // The transposed array is zero-based, so the loop below can index from 0.
            Source = ConvertHorizontalRangeToVertical(Source);
            var matrixCols = Source.GetLength(1);

            var rv = new double[matrixCols];

            for (var i = 0; i < matrixCols; i++)
            {
                if (((((Source[position, i] == null) || (Source[position, i] == "")))))
                {
                    rv[i] = double.NaN;
                }
                else
                {
                    var parsedValue = Source[position, i].ToString().N_ToDouble();
                    rv[i] = parsedValue;
                }
            }
            return rv;
        }

        /// <summary>
        /// Reads source row position+1 across columns 1..N of a 1-based matrix and returns one
        /// double per column. The result index is shifted down by one to become zero-based.
        /// </summary>
        public static double[] N_FromMatrixToMultipleColHorizontal(int position, object[,] Source)
        {

            var matrixCols = Source.GetLength(1);


            var rv = new double[matrixCols];

            for (var i = 1; i <= matrixCols; i++)
            {

                if (((((Source[position + 1, i] == null) || (Source[position + 1, i] == "")))))
                {
                    rv[i - 1] = double.NaN;
                }
                else
                {
                    var parsedValue = Convert.ToDouble(Source[position + 1, i]);
                    rv[i - 1] = parsedValue;
                }
            }
            return rv;
        }

        /// <summary>
        /// Swaps rows and columns and rebases to zero: source [j+1, i+1] lands in [i, j]. Both
        /// source dimensions must start at 1, or the last read runs past the upper bound.
        /// </summary>
        private static object[,] ConvertHorizontalRangeToVertical(object[,] Source)
        {
            var retArray = new object[Source.GetLength(1), Source.GetLength(0)];
            for (var i = 0; i < Source.GetLength(1); i++)
            {
                for (var j = 0; j < Source.GetLength(0); j++)
                {
                    retArray[i, j] = Source[j + 1, i + 1];
                }
            }
            return retArray;
        }


        /// <summary>
        /// Stacks each argument as a row of a matrix with 'length' columns. Rows shorter than
        /// 'length' leave trailing zeros, and longer rows throw. For example, length 3 with args
        /// [1,2] and [4,5,6] gives {1,2,0},{4,5,6}.
        /// </summary>
        public static double[,] N_MultipleColToMatrixHorizontal(this int length, params object[] args)
        {
            var ret = new double[args.Length, length];
            for (var index = 0; index < args.Length; index++)
            {
                var row = getValue<double>(args[index]);
                for (var i = 0; i < row.Length; i++)
                {
                    ret[index, i] = row[i];
                }
            }
            return ret;
        }


        /// <summary>
        /// Places each argument as a column of a matrix with 'length' rows, so argument i fills
        /// ret[0..,i]. Columns longer than 'length' throw, and shorter ones leave zeros below.
        /// </summary>
        public static double[,] N_MultipleColToMatrix(this int length, params object[] args)
        {
            var ret = new double[length, args.Length];
            for (var i = 0; i < args.Length; i++)
            {
                var column = getValue<double>(args[i]);
                for (var j = 0; j < column.Length; j++)
                {
                    ret[j, i] = column[j];
                }
            }
            return ret;
        }

        /// <summary>
        /// An array is not IConvertible, so Convert.ChangeType only succeeds when 'o' already is a
        /// T[]. Any other argument throws InvalidCastException.
        /// </summary>
        private static T[] getValue<T>(object o)
        {
            return (T[])Convert.ChangeType(o, typeof(T[]));
        }

        public static T[,] N_ToColumnVector<T>(this T[,] Source)
        {
            return Source;
        }

        #endregion
        #endregion

        #region .Net->Matlab Methods

        /// <summary>
        /// Allocates and fills a vector with FillValue. A negative Cols throws on allocation.
        /// </summary>
        public static T[] N_NewVector<T>(this int Cols, T FillValue)
        {
            var retVector = new T[Cols];
            for (var x = 0; x < Cols; x++)
            {
                retVector[x] = FillValue;
            }
            return retVector;
        }

        public static T[,] N_NewMatrix<T>(this int Rows, int Cols, T FillValue)
        {
            var retMatrix = new T[Rows, Cols];
            for (var x = 0; x < Rows; x++)
            {
                for (var y = 0; y < Cols; y++)
                {
                    retMatrix[x, y] = FillValue;
                }
            }
            return retMatrix;
        }


        public static T[,] N_ToMatrix<T>(this T Source)
        {
            return new[,] { { Source } };
        }

        public static T[,] N_ToMatrix<T>(this T[] Source)
        {
            if (Source != null && Source.Any())
            {
                var ret = new T[Source.Length, 1];
                for (var i = 0; i < Source.Length; i++)
                {
                    ret[i, 0] = Source[i];
                }
                return ret;
            }
            throw new Exception("N_ToMatrix failed. Source is either null or contains more than 1,N or N,1 elements.");
        }

        /// <summary>
        /// Produces the 1×N row form, unlike N_ToMatrix's N×1 column form: [1,2,3] becomes
        /// {{1,2,3}}.
        /// </summary>
        public static T[,] N_ToMatrixWithTranspose<T>(this T[] Source)
        {
            if (Source != null && Source.Any())
            {
                var ret = new T[1, Source.Length];
                for (var i = 0; i < Source.Length; i++)
                {
                    ret[0, i] = Source[i];
                }
                return ret;
            }
            throw new Exception("N_ToMatrix failed. Source is either null or contains more than 1,N or N,1 elements.");
        }

        public static T[,] N_ToMatrix<T>(this T[,] Source)
        {
            return Source;
        }

        #region Jagged Conversions
        /// <summary>
        /// Puts each element into its own one-element row. GetUpperBound(0)+1 equals Length for a
        /// zero-based vector.
        /// </summary>
        public static T[][] N_ToJaggedMatrix<T>(this T[] Source)
        {

            var retArray = new T[Source.GetUpperBound(0) + 1][];
            for (var i = 0; i < Source.GetUpperBound(0) + 1; i++)
            {
                retArray[i] = new T[1];
                retArray[i][0] = Source[i];

            }
            return retArray;
        }

        public static T[][] N_ToJaggedMatrix<T>(this T[,] Source)
        {

            var retArray = new T[Source.GetUpperBound(0) + 1][];
            for (var i = 0; i < Source.GetUpperBound(0) + 1; i++)
            {
                retArray[i] = new T[Source.GetUpperBound(1) + 1];
                for (var j = 0; j < Source.GetUpperBound(1) + 1; j++)
                {
                    retArray[i][j] = Source[i, j];
                }
            }
            return retArray;
        }

        /// <summary>
        /// Column count is taken from the first row only. An empty outer array throws at Source[0],
        /// a shorter later row throws, and extra entries in a longer row are dropped.
        /// </summary>
        public static T[,] N_FromJaggedMatrix<T>(this T[][] Source)
        {
            var rows = Source.Length;
            var cols = Source[0].Length;

            var retArray = new T[rows, cols];

            for (var i = 0; i < rows; i++)
            {
                for (var j = 0; j < cols; j++)
                {
                    retArray[i, j] = Source[i][j];
                }
            }
            return retArray;
        }

        /// <summary>
        /// FillValue is converted to T at runtime through dynamic. An int fill for a double matrix
        /// works, but an incompatible type throws a binder exception on the first assignment.
        /// </summary>
        public static T[][] N_NewJaggedMatrix<T>(this int Rows, int Cols, object FillValue)
        {

            var retArray = new T[Rows][];
            for (var i = 0; i < Rows; i++)
            {
                retArray[i] = new T[Cols];
                for (var j = 0; j < Cols; j++)
                {
                    retArray[i][j] = (dynamic)FillValue;
                }
            }
            return retArray;
        }

        /// <summary>
        /// A null source returns null. A source already of NewSize is returned as the same
        /// instance, not a copy.
        /// </summary>
        public static T[] N_ResizeAndCopy<T>(this T[] Source, int NewSize, int CopyIndexOffset, object FillValue)
        {

            T[] retArray = null;
            if (Source == null)
            {
                return Source;
            }
            if (Source.Length == NewSize)
            {
                return Source;
            }

            if (Source.Length > NewSize)
            {
                retArray = NovusShapeConversions.N_NewVector<T>(NewSize, (dynamic)FillValue);
                // Shrinking keeps the leading values: [1,2,3] resized to 2 gives [1,2].
                Array.Copy(Source, 0, retArray, 0, retArray.Length);
            }
            else
            {
                // Growing right-aligns the old values after the fill: [1,2,3] resized to 5 with
                // fill 0 gives [0,0,1,2,3].
                retArray = NovusShapeConversions.N_NewVector<T>(NewSize, (dynamic)FillValue);
                Array.Copy(Source, 0, retArray, retArray.Length - Source.Length, Source.Length);
            }
            return retArray;
        }

        /// <summary>
        /// Drops element 0 and keeps the rest, so [x,a,b] becomes [a,b]. An empty array gives
        /// length -1, and the allocation throws OverflowException.
        /// </summary>
        public static T[] N_ToZeroBasedVector<T>(this T[] array)
        {
            var arrayLength = array.Length - 1;
            var retArray = new T[arrayLength];
            Array.Copy(array, 1, retArray, 0, arrayLength);
            return retArray;
        }

        /// <summary>
        /// A null matrix, or one whose rows already start at 0, is returned unchanged. Otherwise
        /// both dimensions are assumed to start at 1.
        /// </summary>
        public static T[,] N_ToZeroBasedMatrix<T>(this T[,] Matrix)
        {
            if (Matrix == null || Matrix.GetLowerBound(0) == 0)
            {
                return Matrix;
            }

            var newMatrix = new T[Matrix.GetLength(0), Matrix.GetLength(1)];
            for (var i = 1; i <= Matrix.GetLength(0); i++)
            {
                for (var j = 1; j <= Matrix.GetLength(1); j++)
                {
                    // For example, a 1-based 2×3 matrix indexed [1..2,1..3] is copied into
                    // [0..1,0..2].
                    newMatrix[i - 1, j - 1] = Matrix[i, j];
                }
            }
            return newMatrix;
        }

        #endregion

        #endregion

        #region VBA->.NET Methods
        /// <summary>
        /// A non-array value is wrapped as a 1×1 matrix. An array must already be object[,], or the
        /// cast throws InvalidCastException. A null Value throws at GetType.
        /// </summary>
        public static object[,] N_ForceToObjectMatrix(object Value)
        {
            if (!Value.GetType().IsArray)
            {
                return new object[,] { { Value } };
            }

            return (object[,])Value;
        }
#endregion

        #region triangle operations

        /// <summary>
        /// Mirrors the strict lower triangle into the upper one and leaves the diagonal and the
        /// rest null. In a 3×3 input, [2,0] moves to [0,2] and [1,0] moves to [0,1]. When the input
        /// has more rows than columns, the transposed write can exceed the column bound and throw.
        /// </summary>
        public static object[,] InvertTriangle(object[,] matrix)
        {
            var newTriangle = new object[matrix.GetLength(0),matrix.GetLength(1)];
            for (int i = 0; i < (matrix.GetLength(0)); i++)
            {
                for (int j = 0; j < matrix.GetLength(1); j++)
                {
                    if (j < i)
                    {
                        newTriangle[j, i] = matrix[i, j];
                    }
                }
            }
            return newTriangle;
        }

        #endregion

    }
}
