using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Solrotec.LossReserving.UI.Views.ContentItems.Graphs
{
    /// <summary>
    /// The fill of a development period's bar from its hetero group number: each group has its own
    /// colour (the palette repeats after its last colour); a period in no group (-1) is grey.
    /// </summary>
    public class HeteroGroupColorConverter : IValueConverter
    {
        private static readonly Color[] GroupColors =
        {
            Colors.SteelBlue, Colors.DarkOrange, Colors.ForestGreen, Colors.Firebrick, Colors.MediumPurple,
            Colors.SaddleBrown, Colors.HotPink, Colors.Olive, Colors.DarkCyan, Colors.Goldenrod
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int group = value == null ? -1 : System.Convert.ToInt32(value, culture);
            var color = group < 0 ? Colors.Gray : GroupColors[group % GroupColors.Length];
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
