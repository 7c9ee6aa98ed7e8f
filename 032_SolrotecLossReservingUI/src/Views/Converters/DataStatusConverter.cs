/*
 * Maps a DataObjectStatus to a small tree icon and serves one shared instance to XAML as a markup
 * extension. The four images are loaded once into static fields. Final, Computed and Locked each
 * have their own image and every other status gets the empty image. A value that is not a
 * DataObjectStatus yields UnsetValue.
 */
namespace Solrotec.LossReserving.UI.Views.Converters
{
  using System;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Data;
  using System.Windows.Markup;
  using System.Windows.Media.Imaging;

  using Prirebex.Model;

  public class DataStatusConverter : MarkupExtension, System.Windows.Data.IValueConverter
  {
    private static readonly DataStatusConverter Instance = new DataStatusConverter();

    private static readonly BitmapImage
      empty = ConverterUtils.Create("/Images/empty16.png"),
      check = ConverterUtils.Create("/Images/check_forTree_16.png"),
      calc = ConverterUtils.Create("/Images/calculator_forTree_16.png"),
      _locked = ConverterUtils.Create("/Images/lock_blue_14px_72dpi.png");
         
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return DataStatusConverter.Instance;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var stat = value as DataObjectStatus?;

      if (!stat.HasValue)
      {
        return DependencyProperty.UnsetValue;
      }

      if (stat.HasValue)
      {
        // Statuses not listed in this switch fall out of it and get the empty image below.
        switch(stat.GetValueOrDefault())
        {
          case DataObjectStatus.Final:
            return check;
          case DataObjectStatus.Computed:
            return calc;
          case DataObjectStatus.Locked:
            return _locked;
        }
      }

      return empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
