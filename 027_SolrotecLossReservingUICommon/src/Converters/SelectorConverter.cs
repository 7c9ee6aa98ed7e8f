/*
 * One-way converter that treats the bound number as a one-based position and returns the item at
 * that position from the IEnumerable passed as the converter parameter. When no item can be
 * produced, it returns DependencyProperty.UnsetValue so the binding falls back.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.Common.Converters
{
    public class SelectorConverter : IValueConverter
    {
        static TypeConverter _converter = new Int32Converter();

        /// <summary>
        /// Counts selector down while walking the sequence, so 1 gives the first item and 3 the
        /// third. A position past the end gives the last item: 5 on a three-item list yields the
        /// third. A null selection, a selector of zero or below, or an empty sequence gives null.
        /// </summary>
        public static object GetObject(int selector, IEnumerable selection)
        {
            if (selection == null || selector <= 0)
                return null;

            object lastObject = null;
            foreach (var obj in selection)
            {
                selector--;
                if (selector == 0)
                    return obj;
                lastObject = obj;
            }

            return lastObject;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var num = value as IConvertible;
            if (num == null)
                return DependencyProperty.UnsetValue;

            try
            {
                // Non-integer numbers are rounded by ToInt32, and unparsable strings or
                // out-of-range values throw and end in the catch.
                var index = num.ToInt32(culture);
                // A missing parameter, an out-of-range position that yields null, or a null item
                // at the position all become UnsetValue.
                return GetObject(index, parameter as IEnumerable) ?? DependencyProperty.UnsetValue;
            }
            catch
            {
                return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
