using System;

namespace AriusDataServer
{
    internal static class Extensions
    {
        public static bool EqualIgnoreCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A value as a spreadsheet cell takes it: no value or NaN is a blank cell (null).
        /// </summary>
        public static object GetValueForExcel(this double? value)
        {
            if (!value.HasValue || double.IsNaN(value.Value))
                return null;

            return value.Value;
        }
    }
}
