/*
 * Builds the view model for the input-data chart, and picks the series shape from the model's
 * graph mode. By origin, it makes one fast line series per row adapter. By development, it makes a
 * single column series over the last diagonal cells. The cumulative/incremental flag is written
 * into the model and shown in both titles. The constructor sets that flag before it creates the
 * series, the axis range and the titles, so the model's cumulative state is already set when the
 * series are built.
 */
using Solrotec.LossReserving.UI.Graphs.Controls.ChartBase.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Data;
using Solrotec.LossReserving.UI.Graphs.Data.InputModel;
using Solrotec.LossReserving.UI.Graphs.Data.InputModel.Adapters;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.SyncfusionExt;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Syncfusion.UI.Xaml.Charts;
using System;
using System.Dynamic;
using System.Linq;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.Graphs.Controls.InputChart.ViewModel
{
    /// <summary>
    /// Defines the <see cref="InputChartSeriesVM" />
    /// </summary>
    /// <typeparam name="TAdapter">
    /// Defines the adapter type
    /// </typeparam>
    /// <seealso cref="ChartSeriesBaseVM{TAdapter}" />
    /// <seealso cref="IInputChartSeriesVM{TAdapter}" />
    /// <seealso cref="IInputChartSeriesVM" />
    internal class InputChartSeriesVM<TAdapter> : ChartSeriesBaseVM<TAdapter>, IInputChartSeriesVM<TAdapter>
    {
        /// <summary>
        /// Adds no behaviour of its own; it only pairs an adapter with the input chart for the base
        /// series view model.
        /// </summary>
        public InputChartSeriesVM(IInputChartVM chartVm, TAdapter adapter) : base(chartVm, adapter)
        {
            
        }
    }

    internal class InputChartVM : ChartBaseVM<IInputModelSeriesProvider>, IInputChartVM
    {
        /// <summary>
        /// Holds the same model as the base Model, typed for this chart. UnlinkFromSources sets it
        /// to null, so the methods that read it must run before unlinking.
        /// </summary>
        private IInputModelSeriesProvider _model;

        // Toggle Cumulative-incremental.
        private bool _showCumulative;
        /// <summary>
        /// Set only in the constructor, and true only when the model graphs by development.
        /// </summary>
        private bool _showCumulativeToggle;

        public InputChartVM(IGraphControlVM graph, IInputModelSeriesProvider model) : base(graph, model)
        {
            Type = "Input";
            _model = model;
            if (_model == null) throw new ArgumentException($"Input model should be typeof({nameof(IInputModelSeriesProvider)})");

            // Goes through the property rather than the field, so SetProperty sees a change from
            // false to true, writes IsCumulative into the model and builds the titles.
            ShowCumulative = true;
            ShowCumulativeToggle = _model.GraphMode == InputGraphMode.ByDevelopment;

            CreateChartSeries();
            UpdatePrimaryAxisRange();
            UpdateChartTitles();
        }

        public override void UpdateChartTitles()
        {
            // For example, a CatalogRefName of "Paid" with ShowCumulative false gives "Paid -
            // Incremental".
            ChartTitle = ShowCumulative ? Model.CatalogRefName + " - Cumulative" : Model.CatalogRefName + " - Incremental";
            // The composite title uses the short name and falls back to the full name when the
            // short name is null or empty.
            CompositeTitle = string.IsNullOrEmpty(Model.CatalogRefShortName) ? Model.CatalogRefName : Model.CatalogRefShortName;
            CompositeTitle = ShowCumulative ? CompositeTitle + " - Cumulative" : CompositeTitle + " - Incremental";
        }

        // Toggle Cumulative-incremental.
        public bool ShowCumulative
        {
            get => _showCumulative;
            set
            {
                // When the value has not changed, the model is not rewritten and the titles are
                // not rebuilt.
                if (!SetProperty(ref _showCumulative, value)) return;
                _model.IsCumulative = _showCumulative;
                UpdateChartTitles();
            }
        }

        // Toggle Cumulative-incremental.
        public bool ShowCumulativeToggle
        {
            get => _showCumulativeToggle;
            set => SetProperty(ref _showCumulativeToggle, value);
        }

        protected override void UnlinkFromSources()
        {
            _model = null;
            base.UnlinkFromSources();
        }

        /// <summary>
        /// Sets the primary range.
        /// </summary>
        public override void UpdatePrimaryAxisRange()
        {
            if (Model.LabelsSource.Any())
            {
                PrimaryAxisMax = Model.LabelsSource.Max(a => a.Position) + .5d;
                // By origin the axis starts at the first position; otherwise it gets half a unit
                // of padding. For example, positions 1 to 10 give [1, 10.5] by origin and [0.5,
                // 10.5] by development.
                PrimaryAxisMin = Model.LabelsSource.Min(a => a.Position) - (_model.GraphMode == InputGraphMode.ByOrigin ? 0d : .5d);
            }
            else
            {
                // NaN is used for both bounds when there are no labels.
                PrimaryAxisMax = double.NaN;
                PrimaryAxisMin = double.NaN;
            }
        }

        public sealed override void CreateChartSeries()
        {
            Series.Clear();
            ChartSeries.Clear();

            if (_model.GraphMode == InputGraphMode.ByOrigin)
            {
                System.Collections.ObjectModel.ReadOnlyCollection<RowInputModelAdapter> rowData = _model.GetRowsDataAdapters();
                // Rows are added last row first. If the row collection is null, the method returns
                // and leaves the chart empty, because both lists were already cleared.
                var dataAdapters = rowData?.Reverse();
                if (dataAdapters == null) return;

                foreach (var dataAdapter in dataAdapters.Where(a => a != null))
                {
                    var seriesVm = new InputChartSeriesVM<IDataAdapter>(this, dataAdapter);
                    Series.Add(seriesVm);
                }

                var series = new ChartSeriesCollection();
                foreach (var serie in Series)
                {
                    AriusFastLineSeries dataSeries = new AriusFastLineSeries();
                    // Each line series gets its view model through a binding whose Source is that
                    // series view model.
                    dataSeries.SetBinding(AriusFastLineSeries.ViewModelProperty, new Binding { Source = serie });
                    series.Add(dataSeries);
                }

                ChartSeries = series;
            }
            else if (_model.GraphMode == InputGraphMode.ByDevelopment)
            {
                // A null result, or any graph mode other than these two, leaves the chart with no
                // series.
                var dataAdapter = _model.GetLastDiagonalCells();
                if (dataAdapter == null) return;
                var seriesVm = new InputChartSeriesVM<ModelAdapterBase<Prirebex.Model.Interface.IInputModel, double>>(this, dataAdapter);
                Series.Add(seriesVm);
                var series = new ChartSeriesCollection();
                AriusColumnSeries dataSeries = new AriusColumnSeries();
                dataSeries.SetBinding(AriusColumnSeries.ViewModelProperty, new Binding { Source = seriesVm });
                series.Add(dataSeries);
                ChartSeries = series;
            }
        }
    }
}
