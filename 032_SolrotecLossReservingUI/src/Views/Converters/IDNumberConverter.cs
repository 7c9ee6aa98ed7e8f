using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Solrotec.LossReserving.UI.Views.Converters
{
    /// <summary>
    /// Markup extension so XAML can use it inline; ProvideValue always hands back the one shared
    /// instance.
    /// </summary>
    public class IDNumberConverter : MarkupExtension, IValueConverter
    {
        private static IDNumberConverter Instance = new IDNumberConverter();
        public IDNumberConverter()
        {

        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        // convert a 6 digit unique ID number into a 3 digit ID number.
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws if value is null or not a boxed int. Example: 123456 gives
            // "456", and because C# keeps the sign of a remainder, -1234 gives "-234".
            int id = (int)value;
            if (id == 0)
                return String.Empty;   // return no value for 0 value IDs
            else if (id == int.MaxValue || id == int.MinValue) // return "N/A" for min/max int values
                return "N/A";
            else
                return (id % 1000).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
