/*
 * Turns a bool into a bitmap for image bindings. Convert filters out values that are not bools,
 * then GetImage picks the image. A BitmapImage parameter, or a list of them, overrides the two
 * built-in images, which are loaded once and shared by all instances.
 */
namespace Solrotec.LossReserving.UI.Views.Converters
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using System.Windows;
  using System.Windows.Data;
  using System.Windows.Media.Imaging;

  public class BoolToImageConverter : IValueConverter
  {
    private static readonly Dictionary<Boolean, BitmapImage> stdImages =
      new Dictionary<Boolean, BitmapImage>
        {
          { false, ConverterUtils.Create("/Images/circle-no_red_16.png") },
          { true, ConverterUtils.Create("/Images/check_mark_green_16.png") }
        };

    /// <summary>
    /// Order of choice: a single BitmapImage parameter shows only for true and gives null for
    /// false. A list with two or more images uses item 0 for true and item 1 for false. A list with
    /// one image acts like the single case. Anything else, including a string or a list with no
    /// images, falls back to stdImages.
    /// </summary>
    public static BitmapImage GetImage(Boolean isValid, Object parameter)
    {
      var customImage = parameter as BitmapImage;
      if (customImage != null)
      {
        return isValid ? customImage : null;
      }

      var customImageList = parameter as IEnumerable;
      if (customImageList != null)
      {
        List<BitmapImage> images = customImageList.OfType<BitmapImage>().ToList();
        if (images.Count > 1)
        {
          return images[isValid ? 0 : 1];
        }

        if (images.Count > 0)
        {
          return isValid ? images[0] : null;
        }
      }

      return stdImages[isValid];
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      bool? isValid = value as bool?;
      if (!isValid.HasValue)
      {
        return DependencyProperty.UnsetValue;
      }

      BitmapImage image = GetImage(isValid.Value, parameter);

      // A null image becomes UnsetValue, so the binding uses its fallback instead of a null
      // source.
      return image ?? DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
