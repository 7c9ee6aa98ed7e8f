/*
 * Shows one image for true. False has no dictionary entry, so it gives UnsetValue, as do values
 * that are not bools.
 */
namespace Solrotec.LossReserving.UI.Views.Converters
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Media.Imaging;

  public class SegmentTypeToImageConverter : System.Windows.Data.IValueConverter
  {
    private static readonly Dictionary<Boolean, BitmapImage> images = new Dictionary<Boolean, BitmapImage>
      {
        { true, ConverterUtils.Create("/Images/calculator_blue_16px.png") }
      };

    public static BitmapImage GetImage(Boolean isValid)
    {
      BitmapImage image;

      // Only the true key exists, so false leaves image null.
      images.TryGetValue(isValid, out image);

      return image;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      Boolean? isValid = value as bool?;
      if (!isValid.HasValue)
      {
        return DependencyProperty.UnsetValue;
      }

      return GetImage(isValid.Value) ?? DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
