/*
 * Converts .NET arrays to and from Matlab-style text, where commas separate values within a row
 * and semicolons separate rows. Every writer formats single values through N_ToScalarString, and
 * the NN_ writers join several inputs side by side into one row or matrix. The readers pass text
 * to the Matrix type for parsing and extraction. Double matrices are the exception:
 * DoubleMatrixFromString splits the text itself and reads each cell with StringToDouble. Readers
 * return null for null or empty text, and writers return an empty string for null input.
 */
using Belnevan.Client.Common.Matrix;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SyvaLio
{
    public static class CalsavexMatlabFormatConversions
    {
        public enum ValueShape
        {
            SCALAR_VALUE = 0,
            ROW_VECTOR_VALUE = 1,
            COL_VECTOR_VALUE = 2,
            MATRIX_VALUE = 3,
            DEFAULT = 4
        }



        /// <summary>
        /// A value that implements IFormattable is written with a null format and the invariant
        /// culture, so 1.5 gives "1.5" under any thread culture. Any other value uses its plain
        /// ToString(). The vector writers check for null before calling this.
        /// </summary>
        public static string N_ToScalarString<T>(this T item)
        {
            if (item is System.IFormattable formattable)
                return formattable.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
            return item.ToString();
        }

        // UI to Matlab:
        // Scalar( Single value only )
        // RowVector( x long single row )
        // ColVector( y long single column )
        // Matrix( x long,  y long ) with commas separating values along the same row and
        //      semicolons separating rows
        public static string N_ToRowVectorString<T>(this T[] Input)
        {
            StringBuilder outStrb = new StringBuilder();
            if (Input != null)
            {
                for (int ind = 0; ind < Input.Length; ind++)
                {
                    // A null element writes nothing, but its separator is still added, so { 1,
                    // null, 3 } gives "1,,3". StringToDouble reads that empty slot back as NaN.
                    if (Input[ind] != null)
                    {
                        outStrb.Append(N_ToScalarString(Input[ind]));
                    }
                    // A comma follows every element except the last, so a one-element array gives
                    // just its value.
                    if (ind != (Input.Length - 1))
                    {
                        outStrb.Append(",");
                    }
                }
            }
            return outStrb.ToString();
        }

        /// <summary>
        /// Joins all the arrays into a single row, so { 1, 2 } and { 3 } give "1,2,3".
        /// </summary>
        public static string NN_ToRowVectorString<T>(params T[][] Inputs)
        {
            StringBuilder outStrb = new StringBuilder();
            if (Inputs != null)
            {
                // Only the first array is checked for null. When it is null the result is empty,
                // even if later arrays hold values.
                if (Inputs[0] == null)
                {
                    return string.Empty;
                }

                bool outerFirstPass = true;
                foreach (T[] inp in Inputs)
                {

                    // This comma joins the last value of the previous array to the first value of
                    // the next one. It is written even when the previous array was empty.
                    if (!outerFirstPass)
                    {
                        outStrb.Append(",");
                    }
                    else
                    {
                        outerFirstPass = false;
                    }

                    bool innerFirstPass = true;
                    for (int i = 0; i < inp.Length; i++)
                    {
                        if (!innerFirstPass)
                        {
                            outStrb.Append(",");
                        }
                        else
                        {
                            innerFirstPass = false;
                        }
                        outStrb.Append(N_ToScalarString(inp[i]));
                    }
                }
            }
            return outStrb.ToString();
        }


        /// <summary>
        /// The same as the row form but with semicolons, so { 1, 2, 3 } gives "1;2;3" and a null
        /// element leaves an empty slot.
        /// </summary>
        public static string N_ToColumnVectorString<T>(this T[] Input)
        {
            StringBuilder outStrb = new StringBuilder();
            if (Input != null)
            {
                for (int ind = 0; ind < Input.Length; ind++)
                {
                    if (Input[ind] != null)
                    {
                        outStrb.Append(N_ToScalarString(Input[ind]));
                    }

                    if (ind != (Input.Length - 1))
                    {
                        outStrb.Append(";");
                    }
                }
            }
            return outStrb.ToString();
        }

        public static string N_ToMatrixString<T>(this T[,] Input)
        {
            StringBuilder outStrb = new StringBuilder();
            if (Input != null)
            {

                // Output is row-major, so { { 1, 2 }, { 3, 4 } } gives "1,2;3,4". A matrix with
                // zero rows or zero columns gives an empty string.
                for (int rowInd = 0; rowInd < Input.GetLength(0); rowInd++)
                {
                    for (int colInd = 0; colInd < Input.GetLength(1); colInd++)
                    {
                        outStrb.Append(N_ToScalarString(Input[rowInd, colInd]));
                        if (colInd != Input.GetLength(1) - 1)
                        {
                            outStrb.Append(",");
                        }
                    }

                    if (rowInd != (Input.GetLength(0) - 1))
                    {
                        outStrb.Append(";");
                    }
                }
            }

            return outStrb.ToString();
        }

        /// <summary>
        /// Uses sb.Length to decide whether a row separator is needed, so the semicolon is skipped
        /// only while nothing has been written yet. An empty first row writes nothing, so rows {}
        /// and { 1 } give "1".
        /// </summary>
        private static void AppendRow<T>(StringBuilder sb, IEnumerable<T> row)
        {
            if (sb.Length != 0)
                sb.Append(';');

            bool first = true;
            foreach (T t in row)
            {
                if (!first) 
                    sb.Append(',');        
                else 
                    first = false;

                sb.Append(N_ToScalarString(t)); // culture-invariant formatting
            }
        }


        // for T[*][] rows
        public static string N_ToMatrixString<T>(this IEnumerable<T[]> rows)
        {
            // Each row keeps its own length, so jagged rows { 1, 2 } and { 3 } give "1,2;3".
            // Reading that text back as doubles pads the short row with NaN.
            var sb = new StringBuilder();
            foreach (T[] row in rows)
                AppendRow(sb, row);
            return sb.ToString();
        }

  
        /// <summary>
        /// Places the matrices side by side, so row r of the result is row r of every input in
        /// turn. For example, { { 1 }, { 2 } } and { { 3, 4 }, { 5, 6 } } give "1,3,4;2,5,6".
        /// </summary>
        public static string NN_ToMatrixString<T>(params T[][,] Inputs)
        {
            StringBuilder outStrb = new StringBuilder();

            if (Inputs != null && Inputs.Length > 0)
            {
                if (Inputs[0] == null)
                    return string.Empty;

                // We really don't want to check for jagged rows cause the encoding will no longer be possible --- well
                // maybe for NN_ToMatrixString<String[,]>

                int expectedRowCount = Inputs[0].GetLength(0);

                bool processFurther = true;
                // Every matrix must have the same row count as the first one. A mismatch leaves
                // processFurther false, and the method returns an empty string.
                for (int idx = 1; idx < Inputs.Length; idx++)
                {
                    if (Inputs[idx].GetLength(0) != expectedRowCount)
                    {
                        processFurther = false;
                        break;
                    }
                }

                if (processFurther)
                {
                    for (int rowIdx = 0; rowIdx < expectedRowCount; rowIdx++)
                    {
                        bool outerFirstPass = true;
                        foreach (T[,] inp in Inputs)
                        {
                            if (!outerFirstPass)
                                outStrb.Append(","); // appending the column separator (after having appended first column strings
                            else 
                                outerFirstPass = false;

                            bool innerFirstPass = true;
                            for (int colIdx = 0; colIdx < inp.GetLength(1); colIdx++)
                            {
                                if (!innerFirstPass)
                                    outStrb.Append(","); // appending the column separator (after having appended first column strings
                                else
                                    innerFirstPass = false;

                                outStrb.Append(N_ToScalarString(inp[rowIdx, colIdx]));
                            }
                        }
                        if (rowIdx != (expectedRowCount - 1))
                            outStrb.Append(";");
                    }
                }
            }

            return outStrb.ToString();
        }

        // From Matlab:
        // Scalar( Single value only )
        // RowVector( x long single row )
        // ColVector( y long single column )
        // Matrix( x long,  y long ) with commas separating values along the same row and
        //      semicolons separating rows
        public static T[] N_FromRowVectorString<T>(this string Input)
        {
            // Null or empty text yields null rather than an empty array. Whitespace-only text is
            // passed on to Matrix.
            if (string.IsNullOrEmpty(Input))
            {
                return null;
            }

            Matrix Matrix = new Matrix(Input);

            // Text with more than one row throws instead of dropping data. A single-row string is
            // handed to ExtractRow.
            if (Matrix.RowCount > 1)
            {
                throw new Exception("Cannot convert multi-row matrix to single row vector without loss of data");
            }
            return Matrix.ExtractRow<T>(0);
        }
        public static T[] N_FromColVectorString<T>(this string Input)
        {
            if (string.IsNullOrEmpty(Input))
            {
                return null;
            }

            Matrix Matrix = new Matrix(Input);

            // This mirrors the row reader: more than one column throws, and a single column goes
            // to ExtractColumn.
            if (Matrix.ColumnCount > 1)
            {
                throw new Exception("Cannot convert multi-column matrix to single column vector without loss of data");
            }

            return Matrix.ExtractColumn<T>(0);
        }

        public static T[,] N_FromMatrixString<T>(this string Input)
        {
            if (string.IsNullOrEmpty(Input))
            {
                return null;
            }

            // matrices & vectors of doubles are parsed culture-invariantly here
            if (typeof(T) == typeof(double))
            {
                // Double matrices skip Matrix and use the invariant-culture splitter. The cast
                // goes through object because double[,] cannot be converted to T[,] directly.
                // Whitespace-only text gets past the empty check above and comes back null from
                // here.
                return (T[,])(object)DoubleMatrixFromString(Input);
            }

            Matrix Matrix = new Matrix(Input);
            return Matrix.ExtractMatrix<T>();
        }

        /// <summary>
        /// The first row fixes the width. Shorter later rows are padded with NaN, and extra values
        /// in longer rows are dropped. For example, "1,2;3" gives { { 1, 2 }, { 3, NaN } }, and
        /// "1;2,3" gives { { 1 }, { 2 } }.
        /// </summary>
        public static double[,] DoubleMatrixFromString(this string Input)
        {
            if (string.IsNullOrWhiteSpace(Input))
            {
                return null;
            }

            double[,] outVar = null;
            int rowWidth = 0;
            var rowStrings = Input.Split(';');
            for (int rowIdx = 0; rowIdx < rowStrings.Length; rowIdx++)
            {
                var colStrings = rowStrings[rowIdx].Split(',');
                if (outVar == null)
                {
                    // The array is allocated while the first row is handled, with one row per
                    // semicolon-separated piece. The assignment inside the argument is what sets
                    // rowWidth for all later rows.
                    outVar = (double[,])Array.CreateInstance(typeof(double), rowStrings.Length, rowWidth = colStrings.Length);
                }

                for (int colIdx = 0; colIdx < rowWidth; colIdx++)
                {
                    // This is reached only when a row has fewer values than the first row.
                    if (colIdx >= colStrings.Length)
                    {
                        outVar[rowIdx, colIdx] = double.NaN;
                    }
                    else
                    {
                        outVar[rowIdx, colIdx] = StringToDouble(colStrings[colIdx]);
                    }
                }
            }

            return outVar;
        }

        /// <summary>
        /// Blank or null text gives NaN, so the empty slots written for null elements read back as
        /// NaN.
        /// </summary>
        public static double StringToDouble(this string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return double.NaN;
            }

            // The value is trimmed before matching, so " Inf " is accepted. The "Inf" and "-Inf"
            // matches are exact and case-sensitive.
            s = s.Trim();
            if ("-Inf".Equals(s))
            {
                return double.NegativeInfinity;
            }
            if ("Inf".Equals(s))
            {
                return double.PositiveInfinity;
            }

            // All other text goes to double.Parse with the invariant culture, which also accepts
            // "NaN" and "Infinity". Text it cannot parse throws FormatException, and a comma
            // decimal such as "1,5" never reaches this point because the row was already split on
            // commas.
            return double.Parse(s, CultureInfo.InvariantCulture);
        }
    }
}
