/*
 * Maps a bool to one of two built-in status images loaded once into a static dictionary, and gives
 * UnsetValue for values that are not bools. Unlike BoolToImageConverter, it ignores the converter
 * parameter.
 */
namespace Solrotec.LossReserving.UI.Views.Converters
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Data;
  using System.Windows.Media.Imaging;

  public class IsValidExternalFactorSetToImageConverter : System.Windows.Data.IValueConverter
  {
    private static readonly Dictionary<Boolean, BitmapImage> images = new Dictionary<Boolean, BitmapImage>
      {
        { false, ConverterUtils.Create("/Images/circle-no_red_16.png") },
        { true, ConverterUtils.Create("/Images/check_mark_green_16.png") }
      };

    public static BitmapImage GetImage(Boolean isValid)
    {
      BitmapImage image;

      // TryGetValue leaves image null for a missing key, but both keys exist here, so every bool
      // finds an image.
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
