/*
 * Picks an item from a collection passed as the converter parameter, treating the bound value as a
 * one-based position. Values that are not IConvertible, that fail conversion to Int32 or that give
 * no item yield UnsetValue.
 */
namespace Solrotec.LossReserving.UI.Views.Converters
{
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Data;

  public class SelectorConverter : IValueConverter
  {
    private static TypeConverter _converter = new Int32Converter();

    /// <summary>
    /// One-based walk: selector 2 over [a, b, c] returns b. Zero, a negative selector, a null
    /// selection or an empty collection gives null, and a position past the end returns the last
    /// item.
    /// </summary>
    public static object GetObject(Int32 selector, IEnumerable selection)
    {
      if (selection == null || selector <= 0)
      {
        return null;
      }

      object current = null;

      foreach (object o in selection)
      {
        selector--;
        if (selector == 0)
        {
          return o;
        }

        current = o;
      }

      return current;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (!(value is IConvertible))
      {
        return DependencyProperty.UnsetValue;
      }

      try
      {
        // ToInt32 throws for values such as non-numeric strings, and the catch turns that into
        // UnsetValue.
        return GetObject(((IConvertible)value).ToInt32(culture), parameter as IEnumerable) ?? DependencyProperty.UnsetValue;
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
