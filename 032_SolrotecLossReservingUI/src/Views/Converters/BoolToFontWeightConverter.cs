/*
 * Maps a bool binding value to a font weight, true to bold and false to normal, and as a markup
 * extension hands XAML the one shared Instance instead of a new converter per use.
 */
namespace Solrotec.LossReserving.UI.Views.Converters
{
  using System;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Markup;

  public class BoolToFontWeightConverter : MarkupExtension, System.Windows.Data.IValueConverter
  {
    public BoolToFontWeightConverter()
    {
    }
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return BoolToFontWeightConverter.Instance;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The cast throws for null or any non-bool value, so bind it only to non-null bool sources.
      return (bool)value ? FontWeights.Bold : FontWeights.Normal;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }

    private static BoolToFontWeightConverter Instance = new BoolToFontWeightConverter();
  }
}
