using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.Graphs.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Controls.View
{
	/// <summary>
	/// Shows the chart view that fits its data context, a chart view model; the view takes the same
	/// data context. It is the chart half of a GraphControlView and the print root's parent.
	/// </summary>
	internal class ChartBaseView : UserControl
	{
		public ChartBaseView()
		{
			DataContextChanged += (sender, args) => Content = CreateView(args.NewValue);
		}

		private static UserControl CreateView(object chart)
		{
			switch (chart)
			{
				case IMethodChartVM _:
					return new MethodChartView();
				case IBoxWhiskerChartVM _:
					return new BoxWhiskerChartView();
				case IRatioToUltimateChartVM _:
					return new RatioToUltimateChartView();
				case ISeriesAsRowsChartVM _:
					return new SeriesAsRowsChartView();
				case ISeriesAsColumnsChartVM _:
					return new SeriesAsColumnsChartView();
				case IInputChartVM _:
					return new InputChartView();
				default:
					return null;
			}
		}
	}
}
