/*
 * Reports whether a bound double, int or decimal is below zero. Only these exact boxed types
 * match, so a float, a long or null yields null.
 */
namespace Solrotec.LossReserving.UI.Views.Converters
{
  using System;
  using System.Globalization;

  using System.Windows.Data;

  public class IsNegativeConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value is double)
      {
        return (double)value < 0.0;
      }

      if (value is int)
      {
        return (int)value < 0;
      }

      if (value is decimal)
      {
        return (decimal)value < 0.0m;
      }

      return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
