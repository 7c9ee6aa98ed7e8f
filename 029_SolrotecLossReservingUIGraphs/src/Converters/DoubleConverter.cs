/*
 * Two-way conversion between double and invariant-culture text, e.g. 1.5 to "1.5".
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.Graphs.Converters
{
	[ValueConversion(typeof(double), typeof(string))]
	public class DoubleConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null value leaves the target unchanged.
			return value != null ? ((double)value).ToString(CultureInfo.InvariantCulture) : Binding.DoNothing;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var valueString = value as string;
			if (valueString == null)
			{
				return value;
			}

			// Empty text writes back 0.
			if (valueString.Equals(string.Empty))
			{
				return 0d;
			}

			if (!string.IsNullOrEmpty(valueString))
			{
				// Partial input such as "12." or "-0" is left unapplied so typing can continue;
				// unparsable text is likewise ignored through DoNothing.
				if (valueString.EndsWith(".") || valueString.Equals("-0"))
				{
					return Binding.DoNothing;
				}

				double result;
				if (double.TryParse(valueString, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				{
					return result;
				}
			}

			return Binding.DoNothing;
		}
	}
}
