/*
 * Converts loose values, mostly objects and strings, into doubles, ints, dates and bools, and
 * moves numeric data between double arrays and object arrays. NaN is the missing-value marker:
 * MatrixFromTtoObjectMatrix turns NaN into empty strings, and the matrix and array readers turn
 * null or empty cells back into NaN. Each string parser with a failsafe value calls its throwing
 * overload, reports any exception as a warning through ErrorHandler, and returns the fallback. The
 * parsers differ in culture and in the special words they accept.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SyvaLio
{
    public static class NovusTypeConversions
    {


#region Double Methods

        /// <summary>
        /// Parses Value.ToString() with the current culture; null or unparsable input yields
        /// DefaultValue.
        /// </summary>
        public static double ToDoubleWithDefault(this object Value, double DefaultValue)
        {

#pragma warning disable IDE0059 // Unnecessary assignment of a value
            double parsedValue = 0;
#pragma warning restore IDE0059 // Unnecessary assignment of a value
            if (Value != null && double.TryParse(Value.ToString(), out parsedValue))
            {
                return parsedValue;
            }
            return DefaultValue;

        }

        /// <summary>
        /// Overwrites every element in place; a null array is ignored.
        /// </summary>
        public static void Fill<T>(this T[] array, T defaultVaue)
        {
            if (array == null)
            {
                return;
            }

            for (var i = 0; i < array.Length; i++)
            {
                array[i] = defaultVaue;
            }
        }

        public static void Fill<T>(this T[,] matrix, T defaultVaue)
        {

            if (matrix == null)
            {
                return;
            }

            for (var i = 0; i < matrix.GetLength(0); i++)
            {
                for (var j = 0; j < matrix.GetLength(1); j++)
                {
                    matrix[i, j] = defaultVaue;
                }
            }
        }
        /// <summary>
        /// Creates a new array rather than filling an existing one, so value 7 with length 3 gives
        /// [7, 7, 7].
        /// </summary>
        public static T[] VectorSetToDefaultValues<T>(this T defaultValue, int length)
        {

            var newArr = new T[length];
            for (var i = 0; i < length; i++)
            {
                newArr[i] = defaultValue;
            }
            return newArr;

        }
        public static T[,] MatrixSetToDefaultValues<T>(this T defaultValue, int dimOneLength, int dimTwoLength)
        {

            var newMatrix = new T[dimOneLength, dimTwoLength];
            for (var i = 0; i < dimOneLength; i++)
            {
                for (var j = 0; j < dimTwoLength; j++)
                {
                    newMatrix[i, j] = defaultValue;
                }
            }
            return newMatrix;

        }
        /// <summary>
        /// Repeats the first dimTwoLength entries of defaultValues in every row, so [1, 2, 3] with
        /// a 2×2 shape gives rows [1, 2] and [1, 2]. When defaultValues has fewer entries than
        /// dimTwoLength, the matrix keeps default(T) everywhere.
        /// </summary>
        public static T[,] MatrixSetToDefaultFromArray<T>(T[] defaultValues, int dimOneLength, int dimTwoLength)
        {

            var newMatrix = new T[dimOneLength, dimTwoLength];
            if (defaultValues.Length >= dimTwoLength)
            {
                for (var i = 0; i < dimOneLength; i++)
                {
                    for (var j = 0; j < dimTwoLength; j++)
                    {
                        newMatrix[i, j] = defaultValues[j];
                    }
                }
            }
            return newMatrix;

        }
        /// <summary>
        /// Boxes each double into a new object matrix of the same shape, writing an empty string
        /// for NaN so missing values become empty text.
        /// </summary>
        public static object[,] MatrixFromTtoObjectMatrix(this double[,] origMatrix)
        {

            var rows = origMatrix.GetLength(0);
            var cols = origMatrix.GetLength(1);
            var newMatrix = new object[rows, cols];

            for (var i = 0; i < rows; i++)
            {
                for (var j = 0; j < cols; j++)
                {
                    if (double.IsNaN(origMatrix[i, j]))
                    {
                        newMatrix[i, j] = "";
                    }
                    else
                    {
                        newMatrix[i, j] = origMatrix[i, j];
                    }
                }
            }
            return newMatrix;
        }


        /// <summary>
        /// Overwrites origMatrix in place from a newMatrix whose indexes start at 1, reading cell
        /// [i, j] from newMatrix[i+1, j+1]. The returned array is the same instance.
        /// </summary>
        public static double[,] UpdateDataPartMatrix(this double[,] origMatrix, object[,] newMatrix)
        {
            // Any exception, such as newMatrix lacking a row or column beyond origMatrix, is
            // swallowed. The update stops where it failed, and the partly updated matrix is
            // returned.
            try
            {
                var rows = origMatrix.GetLength(0);
                var cols = origMatrix.GetLength(1);

                for (var i = 0; i < rows; i++)
                {
                    for (var j = 0; j < cols; j++)
                    {
                        // The whole test reduces to: the cell is null or is not a boxed double, in
                        // which case NaN is stored.
                        if (((((newMatrix[i + 1, j + 1] == null) || (newMatrix[i + 1, j + 1].GetType() != typeof(double))) && (newMatrix[i + 1, j + 1] != null)) || (newMatrix[i + 1, j + 1] == null)))
                        {
                            // Check on .GetType() != typeof(double) is there to make sure something odd is not passed from VBA like 13.1E12
                            origMatrix[i, j] = double.NaN;
                        }
                        else
                        {
                            origMatrix[i, j] = ((double)(newMatrix[i + 1, j + 1]));
                        }
                    }
                }

            }
            catch (Exception)
            {
            }
            return origMatrix;
        }
        /// <summary>
        /// Fills origArr in place from newArr shifted by one, so origArr[i] comes from newArr[i+1].
        /// newArr needs at least origArr.Length + 1 elements, and its slot 0 is skipped. Null
        /// becomes NaN, and a boxed value that is not a double throws InvalidCastException.
        /// </summary>
        public static double[] ConvertArrayToPrimitiveArray(double[] origArr, object[] newArr)
        {

            var n = origArr.Length;
            for (var i = 0; i < n; i++)
            {
                if (newArr[i + 1] == null)
                {
                    origArr[i] = double.NaN;
                }
                else
                {
                    origArr[i] = ((double)(newArr[i + 1]));
                }
            }
            return origArr;
        }

        /// <summary>
        /// Copies at the same indexes, with no offset. Cells whose text is empty become NaN, and
        /// other cells must be boxed doubles. A null cell throws on ToString, so here null does not
        /// map to NaN.
        /// </summary>
        public static double[,] CopyDataPartMatrix(this double[,] origMatrix, object[,] newMatrix)
        {

            var rows = origMatrix.GetLength(0);
            var cols = origMatrix.GetLength(1);

            for (var i = 0; i < rows; i++)
            {
                for (var j = 0; j < cols; j++)
                {
                    if (string.IsNullOrEmpty(newMatrix[i, j].ToString()))
                    {
                        origMatrix[i, j] = double.NaN;
                    }
                    else
                    {
                        origMatrix[i, j] = (double)newMatrix[i, j];
                    }
                }
            }
            return origMatrix;

        }

        /// <summary>
        /// Copies element by element into a new matrix of the same shape; for reference types the
        /// elements themselves are shared.
        /// </summary>
        public static T[,] CopyMatrixAPI<T>(this T[,] origMatrix)
        {

            if (origMatrix == null)
            {
                return null;
            }

            var newMatrix = new T[origMatrix.GetLength(0), origMatrix.GetLength(1)];

            var rows = origMatrix.GetLength(0);
            var cols = origMatrix.GetLength(1);

            for (var i = 0; i < rows; i++)
            {
                for (var j = 0; j < cols; j++)
                {
                    newMatrix[i, j] = origMatrix[i, j];
                }
            }
            return newMatrix;

        }

        /// <summary>
        /// Same copy for a one-dimensional array: null in, null out.
        /// </summary>
        public static T[] CopyVectorAPI<T>(T[] origArr)
        {

            if (origArr == null)
            {
                return null;
            }

            var newArr = new T[origArr.GetLength(0)];
            var n = origArr.GetLength(0);
            for (var i = 0; i < n; i++)
            {
                newArr[i] = origArr[i];
            }

            return newArr;
        }
#endregion


#region String Methods

        /// <summary>
        /// Any exception from the strict overload, such as bad format or overflow, is reported as a
        /// warning, and FailsafeValue is returned.
        /// </summary>
        public static int N_ToInt(this string str, int FailsafeValue)
        {

            try
            {
                return str.N_ToInt();
            }
            catch (Exception e)
            {
                Belnevan.Client.Common.ErrorHandler.Report("String to Int conversion issue", e, Belnevan.Client.Common.ErrorHandler.ReportType.WARNING);
            }
            return FailsafeValue;
        }

        /// <summary>
        /// Null or empty text gives 0, and "min" and "max" in any case give int.MinValue and
        /// int.MaxValue. Other text goes through int.Parse with the current culture, which throws
        /// on invalid text.
        /// </summary>
        public static int N_ToInt(this string str)
        {

            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            var specialValues = from s in new[] { new { Value = "min", ReplaceWithValue = int.MinValue }, new { Value = "max", ReplaceWithValue = int.MaxValue } } where s.Value == str.ToLower() select s;

            var i = 0;
            // Counts matches of the lazy query; ElementAt below evaluates it again.
            foreach (var s in specialValues)
            {
                i++;
            }
            if (i == 0)
            {
                return int.Parse(str);
            }
            return specialValues.ElementAt(0).ReplaceWithValue;
        }

        public static double N_ToDouble(this string str, double FailsafeValue)
        {

            try
            {
                return str.N_ToDouble();
            }
            catch (Exception e)
            {
                Belnevan.Client.Common.ErrorHandler.Report("String to double conversion issue", e, Belnevan.Client.Common.ErrorHandler.ReportType.WARNING);
            }
            return FailsafeValue;
        }

        /// <summary>
        /// Null or empty text gives 0. Parsing uses invariant culture with NumberStyles.Any, so
        /// "1,234.5" gives 1234.5. Only if that fails are "inf" and "neginf" checked, ignoring
        /// case; anything else throws FormatException.
        /// </summary>
        public static double N_ToDouble(this string str)
        {

            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            var result = 0.0;
            if (double.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            if ("inf".Equals(str, StringComparison.InvariantCultureIgnoreCase))
            {
                return double.PositiveInfinity;
            }
            if ("neginf".Equals(str, StringComparison.InvariantCultureIgnoreCase))
            {
                return double.NegativeInfinity;
            }
            throw new FormatException();
        }


        public static DateTime N_ToDateTime(this string str, DateTime FailsafeValue)
        {

            try
            {
                return str.N_ToDateTime();
            }
            catch (Exception e)
            {
                Belnevan.Client.Common.ErrorHandler.Report("String to datetime conversion issue", e, Belnevan.Client.Common.ErrorHandler.ReportType.WARNING);
            }
            return FailsafeValue;
        }

        /// <summary>
        /// Only text whose lowercase form is "now" is special, and it yields the time captured when
        /// the query array is built. Other text is parsed with invariant culture. If that fails, it
        /// is read as a bare year in the yyyy format, giving the first day of that year at
        /// midnight; text that fits neither throws.
        /// </summary>
        public static DateTime N_ToDateTime(this string str)
        {

            var specialValues = from s in new[] { new { Value = "now", ReplaceWithValue = DateTime.Now } } where s.Value == str.ToLower() select s;

            if (specialValues.Count() == 0)
            {
                var result = DateTime.Now;
                if (DateTime.TryParse(str, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                {
                    return result;
                }
                // If nothing else worked, parse for year only
                return DateTime.ParseExact(str, "yyyy", CultureInfo.InvariantCulture);

            }
            return specialValues.ElementAt(0).ReplaceWithValue;
        }

        /// <summary>
        /// Accepted words are compared after lowercasing the input, so "YES" and "T" also count as
        /// true.
        /// </summary>
        static List<string> MatlabTrueBoolValues = new List<string>() { "true", "1", "yes", "t" };
        static List<string> MatlabFalseBoolValues = new List<string>() { "false", "0", "no", "f" };

        /// <summary>
        /// Text in neither list throws, with the offending value in the message; a null Value
        /// throws on ToLower.
        /// </summary>
        public static bool N_FromBool(this string Value)
        {

            if (MatlabTrueBoolValues.Contains(Value.ToLower()))
            {
                return true;
            }
            if (MatlabFalseBoolValues.Contains(Value.ToLower()))
            {
                return false;
            }

            throw new Exception("Requested conversion from matlab boolean string to .Net bool - value provided was not a valid boolean. Value=" + Value);

        }
        #endregion

        #region object[] methods

        /// <summary>
        /// Parses each element's ToString() with the current culture into a new array of the same
        /// length. Null elements and unparsable text both become NaN, and a null array returns
        /// null.
        /// </summary>
        public static double[] FromObjectVector(this object[] Values)
        {

            if (Values == null)
            {
                return null;
            }

            var rv = new double[Values.Length];
            var i = 0;
            foreach (var o in Values)
            {
                var d = double.NaN;

                if (o == null)
                {
                    rv[i] = d;
                }
                else if (double.TryParse(o.ToString(), out d))
                {
                    rv[i] = d;
                }
                else
                {
                    rv[i] = double.NaN;
                }
                i++;
            }

            return rv;
        }

        #endregion
    }
}
