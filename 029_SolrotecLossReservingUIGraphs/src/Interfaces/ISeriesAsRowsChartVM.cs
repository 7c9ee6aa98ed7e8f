using System.Windows;
using System.Windows.Input;

using Syncfusion.UI.Xaml.Charts;
using Solrotec.LossReserving.UI.Graphs.Classes;

using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;

using Prirebex.Model;

namespace Solrotec.LossReserving.UI.Graphs.Interfaces
{
	/// <summary>
	/// Chart that pages through exhibit rows, optionally comparing each one with dropped tables.
	/// </summary>
	public interface ISeriesAsRowsChartVM : IChartBaseVM
	{
		ICommand PrevRowCommand { get; }
		ICommand NextRowCommand { get; }
		ICommand DropExhibitTableCommand { get; }

		bool ShowComparisonTools { get; }

		/// <summary>
		/// Indicates that we are in the mode that allows comparison of multiple exhibit tables at once
		/// </summary>
		bool IsCompareMode { get; set; }

		/// <summary>
		/// The row shown, kept within range by the CanShowPrevRow and CanShowNextRow checks.
		/// </summary>
		int CurrentRow { get; set; }

		/// <summary>
		/// Each page contains chart comparing exhibit row with one source
		/// </summary>
		NotifyCollection<ChartSeriesCollection> ComparisonRows { get; set; }

		/// <summary>
		/// Gets the current exhibit series
		/// </summary>
		ChartSeriesCollection RowChartSeries { get; set; }

		bool CanShowPrevRow();

		void ShowPrevRow();

		bool CanShowNextRow();

		void ShowNextRow();

		/// <summary>
		/// Takes a dropped exhibit table for comparison.
		/// </summary>
		void DropExhibitTable(IDataObject obj);

		/// <summary>
		/// Resolves a catalog reference to the provider used for comparison.
		/// </summary>
		ISeriesProvider GetComparisonModel(CatalogItemReference catRef);

		/// <summary>
		/// Fills ComparisonRows with one chart per source of the provider.
		/// </summary>
		void CreateComparisonRows(IExhibitModelSeriesProvider cmpModel);
	}
}
