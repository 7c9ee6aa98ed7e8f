/*
 * Turns a list of ColorEntry values into a Syncfusion ChartColorModel whose custom brushes follow
 * the list order, one solid brush per entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Solrotec.LossReserving.UI.Graphs.Configs;
using Syncfusion.UI.Xaml.Charts;

namespace Solrotec.LossReserving.UI.Graphs.Converters
{
	internal class ColorEntriesToColorModelConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var chartColorModel = new ChartColorModel();
			var colors = value as IList<ColorEntry>;
			var list = new List<Brush>();

			// A value that is not an IList<ColorEntry> yields null rather than a color model.
			if (colors == null)
			{
				return null;
			}

			foreach (var color in colors)
			{
				// Each color string goes through the WPF ColorConverter, and a null result falls
				// back to black.
				var newBrush = new SolidColorBrush((Color)(ColorConverter.ConvertFromString(color.Color) ?? Colors.Black));
				list.Add(newBrush);
			}

			chartColorModel.CustomBrushes = list;

			return chartColorModel;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
