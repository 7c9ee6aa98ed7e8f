using System.Windows;
using System.Windows.Input;

using Syncfusion.UI.Xaml.Charts;
using Solrotec.LossReserving.UI.Graphs.Classes;

using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel;


namespace Solrotec.LossReserving.UI.Graphs.Interfaces
{
	/// <summary>
	/// Ratio-to-ultimate chart; in compare mode it can show other exhibit tables dropped onto it.
	/// </summary>
	public interface IRatioToUltimateChartVM : IChartBaseVM
	{
		ICommand DropExhibitTableCommand { get; }

		bool ShowComparisonTools { get; }

		/// <summary>
		/// Indicates that we are in the mode that allows comparison of multiple exhibit tables at once
		/// </summary>
		bool IsCompareMode { get; set; }

		/// <summary>
		/// Index into ComparisonPages.
		/// </summary>
		int CurrentPage { get; set; }

		/// <summary>
		/// Each page contains chart comparing exhibit row with one source
		/// </summary> 
		NotifyCollection<ChartSeriesCollection> ComparisonPages { get; set;} 

		/// <summary>
		/// Accepts dropped data for an exhibit table to compare against.
		/// </summary>
		void DropExhibitTable(IDataObject obj);

		/// <summary>
		/// Builds comparison pages from the given exhibit provider.
		/// </summary>
		void CreateComparisonRows(IExhibitModelSeriesProvider cmpModel);
	}
}
