/*
 * Shows a value one higher than its source and subtracts one when writing back. Ints, doubles and
 * integer strings are handled; any other type, null included, throws NotSupportedException.
 */
namespace Solrotec.LossReserving.UI.Views.Converters
{
  using System;
  using System.Globalization;
  using System.Windows.Data;

  public class IncrementConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // A boxed int matches int?, while null matches neither check and reaches the exception.
      if (value is int?)
      {
        return ((int?)value) + 1;
      }

      if (value is double?)
      {
        return ((double?)value) + 1;
      }

      var valueStr = value as string;
      if (valueStr != null)
      {
        // The text is parsed with the binding culture, so a non-integer string throws
        // FormatException. Example: "41" becomes "42".
        int valInt = int.Parse(valueStr, culture);
        int valIntIncremented = valInt + 1;
        return valIntIncremented.ToString();
      }

      throw new NotSupportedException(string.Format("{0} type could not be incremented. Parameter: {1}", targetType == null ? null : targetType.FullName, parameter));
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value is int?)
      {
        return ((int?)value) - 1;
      }

      if (value is double?)
      {
        return ((double?)value) - 1;
      }

      var valueStr = value as string;
      if (valueStr != null)
      {
        // Mirrors Convert: "42" becomes "41".
        int valInt = int.Parse(valueStr, culture);
        int valIntIncremented = valInt - 1;
        return valIntIncremented.ToString();
      }

      throw new NotSupportedException(string.Format("{0} type could not be decremented. Parameter: {1}", targetType == null ? null : targetType.FullName, parameter));
    }
  }
}
