using System;
using System.Globalization;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.Graphs.Converters
{
	internal class ChartSeriesIsVisibleFilter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Anything that is not a series collection passes through unchanged.
			var result = value as Syncfusion.UI.Xaml.Charts.ChartSeriesCollection;
			if (result == null)
			{
				return value;
			}

			// A new collection is built so the bound one is not modified; series without a view
			// model of the expected type are dropped as well.
			Syncfusion.UI.Xaml.Charts.ChartSeriesCollection col = new Syncfusion.UI.Xaml.Charts.ChartSeriesCollection();
			foreach (var chartSeries in result)
			{
				var data = ((chartSeries as IHasVM)?.ViewModel as Interfaces.IChartSeriesBaseVM<Data.Interfaces.IDataAdapter>)?.Adapter;
				//Chart series could have no data assigned if it was not been bind yet.
				//In this case data will be null.
				if (data != null && data.IsVisible)
				{
					col.Add(chartSeries);
				}
			}

			return col;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
