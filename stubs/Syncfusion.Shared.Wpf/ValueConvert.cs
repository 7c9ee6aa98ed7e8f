// Stand-in for Syncfusion's value conversion helper (Syncfusion.Windows.Styles.ValueConvert, not
// served): converts a cell value to another type through its type converter.
using System;
using System.ComponentModel;
using System.Globalization;

namespace Syncfusion.Windows.Styles
{
    public static class ValueConvert
    {
        /// <summary>
        /// Null or DBNull gives null (an empty string for string); a value already of the type is
        /// returned as it is; otherwise the type converters of both types are tried, then
        /// IConvertible.
        /// </summary>
        public static object ChangeType(object value, Type type, IFormatProvider provider)
        {
            if (value == null || value is DBNull)
                return type == typeof(string) ? string.Empty : null;
            if (type.IsInstanceOfType(value))
                return value;
            var culture = provider as CultureInfo ?? CultureInfo.CurrentCulture;
            if (type == typeof(string))
            {
                var formattable = value as IFormattable;
                return formattable != null ? formattable.ToString(null, provider) : value.ToString();
            }
            var target = Nullable.GetUnderlyingType(type) ?? type;
            var from = TypeDescriptor.GetConverter(target);
            if (from.CanConvertFrom(value.GetType()))
                return from.ConvertFrom(null, culture, value);
            var to = TypeDescriptor.GetConverter(value.GetType());
            if (to.CanConvertTo(target))
                return to.ConvertTo(null, culture, value, target);
            return Convert.ChangeType(value, target, provider);
        }
    }
}
