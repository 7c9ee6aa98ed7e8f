using System.Windows;
using System.Windows.Controls;
using Prism.Interactivity.InteractionRequest;
using Solrotec.LossReserving.UI.Graphs.Controls.BoxWhiskerChart.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Controls.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Controls.View
{
	/// <summary>
	/// Shows the chart view that fits its data context, a chart view model; the view takes the same
	/// data context. It is the chart half of a GraphControlView and the print root's parent. The
	/// errors a chart reports (an exclusion it refuses) are shown in a message box.
	/// </summary>
	internal class ChartBaseView : UserControl
	{
		private IInteractionRequest _errors;

		public ChartBaseView()
		{
			DataContextChanged += (sender, args) =>
			{
				Content = CreateView(args.NewValue);
				if (_errors != null)
					_errors.Raised -= ShowError;
				_errors = (args.NewValue as BoxWhiskerChartVM)?.ReportErrorRequest ?? (IInteractionRequest)(args.NewValue as SeriesAsColumnsChartVM)?.ReportErrorRequest;
				if (_errors != null)
					_errors.Raised += ShowError;
			};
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

		private static void ShowError(object sender, InteractionRequestedEventArgs args)
		{
			MessageBox.Show(args.Context.Content?.ToString(), args.Context.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
			args.Callback();
		}
	}
}
