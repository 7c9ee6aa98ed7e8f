/*
 * Multi-value converter that joins the bound values into one string separated by " > ", and only
 * for string targets.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.Infrastructure
{
    public class JoinStringConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // For a non-string target, the binding leaves the target unchanged.
            if (targetType != typeof(string))
            {
                return Binding.DoNothing;
            }
            if (values == null)
            {
                return string.Empty;
            }

            // Null and unset inputs are skipped: "Root", null and "Leaf" become "Root > Leaf".
            return string.Join(" > ", values.Where(a => a != null && (a != DependencyProperty.UnsetValue)).Select(a => a.ToString()));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Returns one DoNothing per target type, so no source is updated.
            return targetTypes.Select(t => Binding.DoNothing).ToArray();
        }
    }
}
