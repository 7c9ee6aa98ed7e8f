using System.Collections.Generic;
using System.Windows.Input;

using Syncfusion.UI.Xaml.Charts;
using Solrotec.LossReserving.UI.Graphs.Classes;


namespace Solrotec.LossReserving.UI.Graphs.Interfaces
{
	/// <summary>
	/// Chart that pages through columns, one column of series per view.
	/// </summary>
	public interface ISeriesAsColumnsChartVM : IChartBaseVM
	{
		ICommand PrevColumnCommand { get; }
		ICommand NextColumnCommand { get; }
		ICommand SelectNextSeriesCommand { get; }
		ICommand SelectPrevSeriesCommand { get; }
		
		/// <summary>
		/// Kept within range by the CanShowPrevColumn and CanShowNextColumn checks.
		/// </summary>
		int CurrentColumn { get; set; }

		/// <summary>
		/// The series shown for CurrentColumn.
		/// </summary>
		IList<IChartSeriesBaseVM> CurrentSeries { get; }

		/// <summary>
		/// Each page contains a new set of plots for each source row. Exhibits has single page, segment entries (alt. mode) - 2 or 3
		/// </summary>
		NotifyCollection<ChartSeriesCollection> AvailableChartSeries { get; set; }

		bool CanShowPrevColumn();

		void ShowPrevColumn();

		bool CanShowNextColumn();

		void ShowNextColumn();

		/// <summary>
		/// Moves the selection to the neighbouring series within the current column.
		/// </summary>
		void SelectPrevSeries();
		void SelectNextSeries();
	}
}
