/*
 * Formats an integer id for display and shows -1 as "N/A". The bound value must be a boxed int, or
 * the cast throws.
 */
using System;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.Views.Converters
{
    public class ShortIDToStringConverter:IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var shortId = (int) value;

            // some places uses -1 to indicate N/A
            if (shortId == -1) return "N/A";

            // Other values, negatives included, print as plain numbers, so -5 shows "-5".
            return shortId.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
