/*
 * Declares a series contract exposing a command that removes a comparison.
 */
using System.Windows.Input;
using Syncfusion.UI.Xaml.Charts;

namespace Solrotec.LossReserving.UI.Graphs.Controls.ChartBase.ViewModel
{
    public interface IComparisonChartSeries
    {
        ICommand RemoveComparisonCommand { get; }
    }
}
