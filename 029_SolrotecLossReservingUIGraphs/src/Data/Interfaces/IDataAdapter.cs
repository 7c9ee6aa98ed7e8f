/*
 * Contract for one chart data series bound to an ITableModel. It exposes display metadata, chart
 * type choices, and visibility and exclusion flags. Cell values come as a notifying collection,
 * and a DataChanged subject pushes TableUpdate notifications.
 */
using System.ComponentModel;

using System.Reactive.Subjects;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;

using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;


namespace Solrotec.LossReserving.UI.Graphs.Data.Interfaces
{
	public interface IDataAdapter : INotifyPropertyChanged, ISupportsMappedToColumn
	{
		ITableModel SourceModel { get; }
		/// <summary>
		/// Compares this adapter with another one; the rule for a match is up to each implementer.
		/// </summary>
		bool Matches(IDataAdapter adapter);
		int Order { get; set; }

		string ChartDataType { get; }

		string NumberFormat { get; }

		ChartType ChartType { get; set; }
		ChartType[] AvailableChartTypes { get; }

		IDisplaySettings DisplaySettings { get; }

		string Name { get; }

		bool IsVisible { get; set; }
		bool IsEnabled { get; set; }

		bool IsExcluded { get; set; }

		/// <summary>
		/// Only relevant to method model. Force inclusion datapoint in zero first type of charts.
		/// </summary>
		bool ForceInclude { get; set; }

		ISubject<TableUpdate> DataChanged { get; }

		/// <summary>
		/// Each ICellData in this collection carries its own row, column and index.
		/// </summary>
		NotifyCollection<ICellData> Values { get; }

		string GetTitle(int row);
		string GetFormattedLabel(int index);
	}

}
