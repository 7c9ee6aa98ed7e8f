/*
 * Converts a single value, or every element of a one-dimensional row array or a two-dimensional
 * matrix, to double, int, string, DateTime or object. ConvertTypes checks the input's shape with
 * ObjectShapeHelper, builds a new array of the target element type and sends each element through
 * ConvertTypeTo. ConvertTypeTo formats and parses with the invariant culture unless a provider is
 * given. It reports conversion errors and returns a fallback value for the target type instead of
 * throwing, so one bad cell does not stop a whole array.
 */
using System;

namespace Belnevan.Client.BIL.BusinessLogic
{
    public class TypeConverter
    {


        /// <summary>
        /// Validates that typed value is Double, Int, DateTime
        /// </summary>
        public static object ConvertTypeTo(dynamic TypedValue, Type NewType, IFormatProvider Format = null)
        {
            IFormatProvider format;

            object ret;

            try
            {
                string valueType = TypedValue.GetType().ToString();

                // If format is null use invariant
                format = Format;
                if (format == null)
                    format = System.Globalization.CultureInfo.InvariantCulture;

                // Check for text that represents infinity
                if (TypedValue.GetType() == typeof(string) && String.Compare(TypedValue, "Inf") == 0)
                    ret = Double.PositiveInfinity;
                else if (TypedValue.GetType() == typeof(string) && String.Compare(TypedValue, "-Inf") == 0)
                    ret = Double.NegativeInfinity;
                else
                {
                    // Strings and doubles pass through double before becoming int, so ChangeType
                    // rounds to the nearest even integer instead of failing on text such as "3.7":
                    // "3.7" becomes 3.7 and then 4, and "2.5" becomes 2.
                    if ((TypedValue.GetType() == typeof(string) || TypedValue.GetType() == typeof(double)) && NewType == typeof(int))
                        TypedValue = Convert.ChangeType(TypedValue, typeof(double), format);
                    else if (TypedValue.GetType() == typeof(string) && NewType == typeof(DateTime))
                    {
                        DateTime newDate = DateTime.Now;
                        // TryParse uses the current culture, not the given format provider.
                        if (DateTime.TryParse(TypedValue, out newDate) == true)
                            return newDate;

                        // Used when TryParse fails, this accepts a bare four-digit year, so "1999"
                        // becomes 1 January 1999. Any other text throws and is handled by the
                        // catch below.
                        return System.DateTime.ParseExact(TypedValue, "yyyy", format);
                    }

                    ret = Convert.ChangeType(TypedValue, NewType, format);
                }
            }
            catch (Exception Ex)
            {
                Belnevan.Client.Common.ErrorHandler.Report("Failed type converstion.", Ex);
                // Failed conversions return a fallback value: empty string, int.MinValue,
                // double.MinValue or DateTime.MinValue, and null for any other type.
                if (NewType == typeof(string))
                    return "";
                else if (NewType == typeof(int))
                    return int.MinValue;
                else if (NewType == typeof(double))
                    return double.MinValue;
                else if (NewType == typeof(DateTime))
                    return System.DateTime.MinValue;

                return null;
            }

            return ret;
        }

        /// <summary>
        /// Returns null for null input. Any scalar is converted with the invariant culture.
        /// </summary>
        public static dynamic ConvertTypes(dynamic Value, Type NewType)
        {
            // If arrays are nothing return nothing

            if (Value == null)
                return null;

            if (ObjectShapeHelper.IsScalar(Value) == true)
                return ConvertTypeTo(Value, NewType);

            // If a non-empty row array already has the requested element type, the same instance
            // is returned without copying. An empty array always gets a new array.
            if (ObjectShapeHelper.IsRowArray(Value) == true && ObjectShapeHelper.IsImplementedAs2DMatrix(Value) == ObjectShapeHelper.ImplementedAs.SINGLE_DIM)
            {
                // Already of the requested type
                if (Value.Length > 0 && NewType == Value.GetType().GetElementType())
                    return Value;

                dynamic newArray = null;
                if (NewType == typeof(double))
                    newArray = new double[Value.Length];
                else if (NewType == typeof(int))
                    newArray = new int[Value.Length];
                else if (NewType == typeof(string))
                    newArray = new string[Value.Length];
                else if (NewType == typeof(DateTime))
                    newArray = new DateTime[Value.Length];
                else if (NewType == typeof(object))
                    newArray = new object[Value.Length];

                for (int i = 0; i < Value.Length; i++)
                {
                    // Convert based on Array type
                    newArray[i] = ConvertTypeTo(Value[i], NewType);
                }

                return newArray;
            }

            // Input that is neither a scalar nor a one-dimensional row array is handled as a
            // two-dimensional matrix. The result has the same dimensions, and every element is
            // converted, even when the types already match.
            dynamic newMatrix = null;
            if (NewType == typeof(double))
                newMatrix = new double[Value.GetUpperBound(0) + 1, Value.GetUpperBound(1) + 1];
            else if (NewType == typeof(int))
                newMatrix = new int[Value.GetUpperBound(0) + 1, Value.GetUpperBound(1) + 1];
            else if (NewType == typeof(string))
                newMatrix = new string[Value.GetUpperBound(0) + 1, Value.GetUpperBound(1) + 1];
            else if (NewType == typeof(DateTime))
                newMatrix = new DateTime[Value.GetUpperBound(0) + 1, Value.GetUpperBound(1) + 1];
            else if (NewType == typeof(object))
                newMatrix = new object[Value.GetUpperBound(0) + 1, Value.GetUpperBound(1) + 1];

            // Uses GetUpperBound + 1 as the length of each dimension, which assumes zero-based
            // bounds.
            for (int x = 0; x < Value.GetUpperBound(0) + 1; x++)
            {
                for (int y = 0; y < Value.GetUpperBound(1) + 1; y++)
                {
                    // Convert based on Array type
                    newMatrix[x, y] = ConvertTypeTo(Value[x, y], NewType);
                }
            }

            return newMatrix;
        }
    }
}
