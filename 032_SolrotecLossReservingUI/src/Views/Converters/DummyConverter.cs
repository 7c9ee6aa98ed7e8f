/*
 * Passes values through unchanged in both directions, so a binding that needs a converter can be
 * given one that has no effect.
 */
using System;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.Views.Converters
{
  public class DummyConverter: IValueConverter
  {
    public DummyConverter() { }
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return value;
    }

    #endregion
  }
}
