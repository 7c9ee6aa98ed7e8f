using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data
{
	/// <summary>
	/// An adapter whose points carry one number each (input rows and diagonals, method columns,
	/// exhibit rows); it can be drawn as a line, a column or a stacked column, a line by default.
	/// </summary>
	public abstract class SingleValueDataAdapterBase<TSource> : ModelAdapterBase<TSource, double> where TSource : ITableModel
	{
		private static readonly ChartType[] SingleValueChartTypes = { ChartType.Line, ChartType.Column, ChartType.Stacked };

		protected SingleValueDataAdapterBase(ISeriesProvider seriesProvider) : base(seriesProvider)
		{
		}

		public override ChartType[] AvailableChartTypes => SingleValueChartTypes;
	}
}
