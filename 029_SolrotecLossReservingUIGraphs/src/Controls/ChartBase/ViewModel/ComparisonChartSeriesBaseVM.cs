/*
 * Series view model for a comparison chart that adds a command for removing the comparison.
 */
using System.Windows.Input;
using Solrotec.LossReserving.UI.Graphs.Interfaces;
using Prism.Commands;

namespace Solrotec.LossReserving.UI.Graphs.Controls.ChartBase.ViewModel
{
    internal class ComparisonChartSeriesBaseVM<TAdapter> : ChartSeriesBaseVM<TAdapter>, IComparisonChartSeries
    {
        public ComparisonChartSeriesBaseVM(IChartBaseVM chartVm, TAdapter adapter)
            : base(chartVm, adapter)
        {
        }

        /// <summary>
        /// The explicit interface member exposes the settable DelegateCommand as ICommand. It stays
        /// null until whoever creates the series assigns it.
        /// </summary>
        ICommand IComparisonChartSeries.RemoveComparisonCommand => RemoveComparisonCommand;
        public DelegateCommand RemoveComparisonCommand { get; set; }
    }
}
