/*
 * Column-style series contract with a data-point visibility flag. Its commands set or remove the
 * series as default, each with a Can check, refresh its context menu and exclude a point from
 * statistics.
 */
using System.Windows.Input;


namespace Solrotec.LossReserving.UI.Graphs.Interfaces
{
	public interface ISeriesAsColumnsChartSeriesVM : IChartSeriesBaseVM
	{
		bool ShowDataPoints { get; set; }

		ICommand SetAsDefaultCommand { get; }
		ICommand RemoveAsDefaultCommand { get; }
		ICommand UpdateContextMenuCommand { get; }
		ICommand ExcludeFromStatisticsCommand { get; }

		bool CanSetAsDefault();
		void SetAsDefault();

		bool CanRemoveAsDefault();
		void RemoveAsDefault();

		void UpdateContextMenu();

		void ExcludeFromStatistics(int? pointIndex);
	}

	public interface ISeriesAsColumnsChartSeriesVM<out TAdapter> : ISeriesAsColumnsChartSeriesVM, IChartSeriesBaseVM<TAdapter>
	{
	}
}
