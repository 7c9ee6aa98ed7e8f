/*
 * Builds a box-whisker chart from a series provider. The chart is a box series, an outlier scatter
 * series and, when the provider has one, a scatter series for the selected block. Each series view
 * model is paired with a chart series, and both are added in the same order to Series and
 * ChartSeries. The horizontal axis is sized from the label positions. Series view models report
 * errors through the explicit ISupportReportErrorRequest method, which raises a notification for
 * the view.
 */
using System;
using System.Linq;
using Solrotec.LossReserving.UI.Graphs.Controls.ChartBase.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.SyncfusionExt;
using Prism.Interactivity.InteractionRequest;

namespace Solrotec.LossReserving.UI.Graphs.Controls.BoxWhiskerChart.ViewModel
{
	internal class BoxWhiskerChartVM : ChartBaseVM<IBoxWhiskerModelSeriesProvider>, IBoxWhiskerChartVM, ISupportReportErrorRequest
	{
		private IBoxWhiskerModelSeriesProvider _model;

		public BoxWhiskerChartVM(IGraphControlVM graph, IBoxWhiskerModelSeriesProvider model)
			: base(graph, model)
		{
			// Created before CreateChartSeries runs, so any series view model that reports an
			// error finds a live request.
			ReportErrorRequest = new InteractionRequest<Notification>();

			Type = "BoxWhisker";
			_model = model;
			// The base constructor has already received the model at this point, so the null check
			// runs after it.
			if (_model == null)
			{
				throw new ArgumentException("Input model should be typeof(IBoxWhiskerModelSeriesProvider)");
			}

			CreateChartSeries();
			UpdatePrimaryAxisRange();
			UpdateChartTitles();
		}

		public InteractionRequest<Notification> ReportErrorRequest { get; private set; }

		protected override void UnlinkFromSources()
		{
			base.UnlinkFromSources();
			_model = null;
		}

		public sealed override void CreateChartSeries()
		{
			// Both lists are cleared together so a rebuild does not duplicate series, and the two
			// lists stay index-aligned.
			Series.Clear();
			ChartSeries.Clear();

			var boxWhiskerAdapter = _model.GetBoxWhiskerSeries();
			var boxWhiskerVm = new BoxWhiskerChartSeriesVM<IDataAdapter>(this, boxWhiskerAdapter);
			var boxWhiskerSeries = new AriusBoxWhiskerSeries
									  {
										  ViewModel = boxWhiskerVm,
									  };

			var outliersAdapter = _model.GetOutliersSeries();
			var outliersVm = new BoxWhiskerChartSeriesVM<IDataAdapter>(this, outliersAdapter);
			var outliersSeries = new AriusScatterSeries
									{
										ViewModel = outliersVm,
									};


			Series.Add(boxWhiskerVm);
			Series.Add(outliersVm);
			ChartSeries.Add(boxWhiskerSeries);
			ChartSeries.Add(outliersSeries);

			// selected block
			var selectedBox = _model.GetSelectedBlockSeries();
			// The selected-block series is optional; without it the chart has only two series.
			if (selectedBox != null)
			{
				var selectedVm = new BoxWhiskerChartSeriesVM<IDataAdapter>(this, selectedBox);
				var selectedSeries = new AriusScatterSeries()
										 {
											 ViewModel = selectedVm,
											 Tag = selectedBox,
										 };

				Series.Add(selectedVm);
				ChartSeries.Add(selectedSeries);
			}
		}

		public override void UpdatePrimaryAxisRange()
		{
			if (Model.LabelsSource.Any())
			{
				// Pads half a unit on each side; for label positions 1 to 5 the axis runs from 0.5
				// to 5.5, so the edge boxes are fully visible.
				PrimaryAxisMax = Model.LabelsSource.Max(a => a.Position) + 0.5;
				PrimaryAxisMin = Model.LabelsSource.Min(a => a.Position) - 0.5;
			}
			else
			{
				// NaN is used here when there are no labels.
				PrimaryAxisMax = double.NaN;
				PrimaryAxisMin = double.NaN;
			}
		}

		/// <summary>
		/// Series view models call this with a null title.
		/// </summary>
		void ISupportReportErrorRequest.ReportErrorRequest(string content, string title)
		{
			ReportErrorRequest.Raise(new Notification { Content = content, Title = title });
		}
	}
}
