/*
 * Shows any bound value as text by calling its ToString, and null stays null. ConvertBack throws,
 * so bindings must be one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace Solrotec.LossReserving.UI
{
    public class ObjectToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
