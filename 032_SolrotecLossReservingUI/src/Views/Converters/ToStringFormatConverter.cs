using System;
using System.Globalization;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.Views.Converters
{
    public class ToStringFormatConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// values[0] is the value to format and values[1] the format string. Fewer than two values
        /// throws.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var strFormat = values[1] as string;

            // can't do anything if the format string (values[1] isn't present)
            if (strFormat == null) return values[0];

            // First check the type of the value being formatted    -------------
            // if its a string try to parse it as double, then int, then decimal before formatting ...
            if (values[0] is string)
            {
                var strValue = (string) values[0];

                double dblValue;
                // Parsing and formatting use the current thread culture, not the culture argument.
                // Example under en-US: "1234.5" with "N1" gives "1,234.5". Text that parses as
                // none of the three types falls through and comes back unchanged.
                if (Double.TryParse(strValue, out dblValue)) return dblValue.ToString(strFormat);

                int intValue;
                if (Int32.TryParse(strValue, out intValue)) return intValue.ToString(strFormat);

                decimal decValue;
                if (Decimal.TryParse(strValue, out decValue)) return decValue.ToString(strFormat);
            }

            // otherwise, if its a number format it ... double first, then int, then decimal ..... anything else is returned unchanged
            if (values[0] is double)
                return ((double) values[0]).ToString(strFormat);
            if (values[0] is Int32)
                return ((Int32) values[0]).ToString(strFormat);
            if (values[0] is Decimal)
                return ((Decimal) values[0]).ToString(strFormat);

            return values[0];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }

        #endregion
    }
}
