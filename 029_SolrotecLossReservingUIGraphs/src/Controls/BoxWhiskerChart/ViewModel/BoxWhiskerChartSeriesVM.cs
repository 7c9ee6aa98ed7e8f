/*
 * View model for one box-whisker chart series. It records whether its adapter supplies outlier
 * points, and it offers a command that marks a clicked cell as excluded. The exclusion goes
 * through the adapter's ISupportsExclude support; when the adapter refuses, the parent chart view
 * model is asked to show an error.
 */
using System.Windows.Input;
using Solrotec.LossReserving.UI.Graphs.Controls.ChartBase.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Interfaces;
using Prism.Commands;

namespace Solrotec.LossReserving.UI.Graphs.Controls.BoxWhiskerChart.ViewModel
{
	internal class BoxWhiskerChartSeriesVM<TAdapter> : ChartSeriesBaseVM<TAdapter>, IBoxWhiskerChartSeriesVM<TAdapter>
	{
		private readonly DelegateCommand<ICellData> _excludeOutlierCommand;
		public ICommand ExcludeOutlierCommand
		{
			get { return _excludeOutlierCommand; }
		}

		private bool _isOutliers;
		public bool IsOutliers
		{
			get { return _isOutliers; }
			set { SetProperty(ref _isOutliers, value); }
		}

		public BoxWhiskerChartSeriesVM(IBoxWhiskerChartVM chartVm, TAdapter adapter)
			: base(chartVm, adapter)
		{
			// Only an OutliersDataModelAdapter sets this flag, so the box series and the
			// selected-block series built by the chart always report false.
			IsOutliers = adapter is OutliersDataModelAdapter;
			_excludeOutlierCommand = new DelegateCommand<ICellData>(ExcludeOutlier);
		}

		public void ExcludeOutlier(ICellData point)
		{
			var supportExcluded = Adapter as ISupportsExclude;
			// A null point or an adapter without exclude support makes the command a silent no-op.
			if (point == null || supportExcluded == null)
			{
				return;
			}

			// The adapter decides per row and column; a refused cell leaves the data unchanged and
			// shows the smoothed-factor message.
			if (supportExcluded.CanExclude(point.Row, point.Column))
			{
				supportExcluded.SetExcluded(point.Row, point.Column, true);
			}
			else
			{
				(ChartVm as ISupportReportErrorRequest)?.ReportErrorRequest("Cannot exclude a smoothed factor.", null);
			}
		}
	}
}
