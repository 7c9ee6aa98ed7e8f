/*
 * Builds a Syncfusion DoubleRange from bound values. With two bound values they become start and
 * end. With one, the converter parameter supplies the other end as a comma-separated pair. Any
 * exception during conversion yields UnsetValue, and input that cannot form a range yields
 * Binding.DoNothing.
 */
namespace Solrotec.LossReserving.UI.Views.Converters
{
  using System;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Data;
  using System.Windows.Markup;

  using Syncfusion.Windows.Chart;

  public class DoubleRangeConverter : MarkupExtension, IMultiValueConverter
  {
    private static readonly DoubleRangeConverter Instance = new DoubleRangeConverter();

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return DoubleRangeConverter.Instance;
    }

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      try
      {
        if (values.Length == 2)
        {
          return new DoubleRange(System.Convert.ToDouble(values[0]), System.Convert.ToDouble(values[1]));
        }

        if (values.Length == 1)
        {
          if (values[0] == DependencyProperty.UnsetValue)
          {
            return values[0];
          }

          string rangeStr = parameter as String;
          if (string.IsNullOrWhiteSpace(rangeStr))
          {
            return Binding.DoNothing;
          }

          // The parameter must split into exactly two parts, and the first part that parses wins.
          // With bound 50: "0," gives 0 to 50, ",100" gives 50 to 100, and "0,100" gives 0 to 50
          // because the second part is then ignored.
          string[] rangeElements = rangeStr.Trim().Split(',');
          if (rangeElements.Length != 2)
          {
            return Binding.DoNothing;
          }

          double elementVal;
          if (Double.TryParse(rangeElements[0], NumberStyles.Any, CultureInfo.InvariantCulture, out elementVal))
          {
            return new DoubleRange(elementVal, System.Convert.ToDouble(values[0]));
          }

          if (Double.TryParse(rangeElements[1], NumberStyles.Any, CultureInfo.InvariantCulture, out elementVal))
          {
            return new DoubleRange(System.Convert.ToDouble(values[0]), elementVal);
          }
        }
      }
      catch
      {
        // Reached when a bound value cannot be converted to double, such as a non-numeric string.
        return DependencyProperty.UnsetValue;
      }

      // Reached for zero or three or more bound values, or for one value when neither parameter
      // part parses.
      return Binding.DoNothing;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
