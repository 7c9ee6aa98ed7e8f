/*
 * Builds frozen bitmaps for the converters' static image fields. Create resolves a path inside
 * this views assembly's resources through a pack URI, and CreateFromIconPath uses the given path
 * as the URI.
 */
namespace Solrotec.LossReserving.UI.Views.Converters
{
  using System;
  using System.Windows.Media.Imaging;

  internal class ConverterUtils
  {
    internal static BitmapImage Create(String url)
    {
      var image = new BitmapImage();

      image.BeginInit();
      // OnLoad reads the whole image during EndInit, and Freeze makes it read-only so one instance
      // can be shared across bindings and threads.
      image.CacheOption = BitmapCacheOption.OnLoad;
      image.UriSource = new Uri(String.Format("pack://application:,,,/Solrotec.LossReserving.UI.Views;component{0}", url), UriKind.RelativeOrAbsolute);
      image.EndInit();
      image.Freeze();

      return image;
    }

    internal static BitmapImage CreateFromIconPath(string iconPath)
    {
      BitmapImage image = new BitmapImage();

      image.BeginInit();
      image.CacheOption = BitmapCacheOption.OnLoad;
      image.UriSource = new Uri(iconPath, UriKind.RelativeOrAbsolute);
      image.EndInit();
      image.Freeze();

      return image;
    }
  }
}
