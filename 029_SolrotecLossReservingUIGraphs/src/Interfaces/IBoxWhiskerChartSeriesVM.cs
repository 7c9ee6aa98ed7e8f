/*
 * Box-and-whisker series contract with an outlier flag, plus a command and a method that exclude
 * one ICellData point.
 */
using System.Windows.Input;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Interfaces
{
	public interface IBoxWhiskerChartSeriesVM : IChartSeriesBaseVM
	{
		bool IsOutliers { get; set; }

		ICommand ExcludeOutlierCommand { get; }

		void ExcludeOutlier(ICellData point);
	}

	public interface IBoxWhiskerChartSeriesVM<out TAdapter> : IBoxWhiskerChartSeriesVM, IChartSeriesBaseVM<TAdapter>
	{
	}
}
