/*
 * Multi-value converter that picks an item from a list by index, wrapping the index around the
 * list length.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.Infrastructure
{
    public class IndexConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The first value must be an IList. Anything else is returned unchanged.
                IList collection = values[0] as IList;
                if (collection == null)
                    return values[0];

                int index = System.Convert.ToInt32(values[1]);
                // Example: index 7 on a 3-item list returns the item at position 1. An empty list
                // makes the modulo divide by zero, and that error, like any other here, returns
                // DoNothing.
                return collection[index % collection.Count];
            }
            catch
            {
                return Binding.DoNothing;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Convert back on index multibinding is not supported");
        }
    }
}
