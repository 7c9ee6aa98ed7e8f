/*
 * Wraps one data adapter as a series of the series-as-rows chart, handing the chart view model and
 * adapter to the comparison series base and also keeping the chart view model in a field.
 */
using System.Diagnostics.CodeAnalysis;
using Solrotec.LossReserving.UI.Graphs.Controls.ChartBase.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Controls.SeriesAsRowsChart.ViewModel
{
    [ExcludeFromCodeCoverage]
    internal class SeriesAsRowsChartSeriesVM<TAdapter> : ComparisonChartSeriesBaseVM<TAdapter>, ISeriesAsRowsChartSeriesVM<TAdapter>
    {
        private readonly ISeriesAsRowsChartVM _chartVm;

        public SeriesAsRowsChartSeriesVM(ISeriesAsRowsChartVM chartVm, TAdapter adapter)
            : base(chartVm, adapter)
        {
            _chartVm = chartVm;
        }
    }
}
