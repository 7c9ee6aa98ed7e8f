/*
 * Supplies default chart series for a chart type built from one or more source tables, and a set
 * of int ids to compare against a base table.
 */
using System.Collections.Generic;
using Prirebex.Model;
using Solrotec.LossReserving.UI.ViewModel.Options;

namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
	public interface IChartDefaultOptionsProvider
	{
		IEnumerable<GraphSeriesEntry> Get(string chartType, params CatalogItemReference[] sources);
		IEnumerable<int> GetComparisonSet(CatalogItemReference baseTbl);
	}
}
