/*
 * Wraps a data adapter as one series of a ratio-to-ultimate chart and tells whether another view
 * model stands for the same data.
 */
using System.Diagnostics.CodeAnalysis;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Controls.ChartBase.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Controls.ViewModel
{
    [ExcludeFromCodeCoverage]
    internal class RatioToUltimateChartSeriesVM<TAdapter> : ComparisonChartSeriesBaseVM<TAdapter>, IRatioToUltimateChartSeriesVM<TAdapter>
        where TAdapter : IDataAdapter
    {
        public RatioToUltimateChartSeriesVM(IChartBaseVM chartVm, TAdapter adapter)
            : base(chartVm, adapter)
        {
        }

        internal bool Matches(object viewModel)
        {
            // True only if the other object is this same closed generic type and this adapter's
            // own Matches accepts the other's adapter; any other object, null included, gives
            // false.
            return (viewModel is RatioToUltimateChartSeriesVM<TAdapter>) && Adapter.Matches(((RatioToUltimateChartSeriesVM<TAdapter>)viewModel).Adapter);
        }
    }
}
