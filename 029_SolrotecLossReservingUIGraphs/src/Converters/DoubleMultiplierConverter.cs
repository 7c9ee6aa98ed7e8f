/*
 * Scales a double by the numeric converter parameter, which defaults to 1. With "100", 0.25
 * converts to 25 and 25 converts back to 0.25.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.Graphs.Converters
{
	public class DoubleMultiplierConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var d = value as double?;
			var cp = double.Parse(parameter as string ?? "1", CultureInfo.InvariantCulture);

			if (d.HasValue)
			{
				return d * cp;
			}

			// Values that are not doubles pass through unchanged.
			return value;	
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var d = value as double?;
			var cp = double.Parse(parameter as string ?? "1", CultureInfo.InvariantCulture);

			if (d.HasValue)
			{
				return d / cp;
			}

			return value;
		}
	}
}
