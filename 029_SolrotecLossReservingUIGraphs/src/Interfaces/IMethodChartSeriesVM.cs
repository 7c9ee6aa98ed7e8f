/*
 * Method chart series with a settable stacking order; the generic form adds a typed Adapter.
 */
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Interfaces
{
	public interface IMethodChartSeriesVM : IChartSeriesBaseVM
	{
		int StackingOrder { get; set; }
	}

	public interface IMethodChartSeriesVM<out TAdapter> : IMethodChartSeriesVM, IChartSeriesBaseVM<TAdapter>
	{
	}
}
