using System.Collections.Generic;

using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Interfaces
{
	public interface IMethodChartVM : IChartBaseVM
	{
		/// <summary>
		/// Gets the collection of visible series of the chart with the int indexes pointing to source table rows
		/// (unlike Series.SourceIndex, which is not neccessarily a row)
		/// This collection is used to quickly determine at what position row appear on the plot.
		/// </summary>
		IList<IMethodChartSeriesVM<IDataAdapter>> StackingSeries { get; }

		/// <summary>
		/// Rebuilds the chart series in stacking order, which also refreshes StackingSeries.
		/// </summary>
		void CreateOrderedChartSeries();
	}
}
