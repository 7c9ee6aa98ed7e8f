using System;
using System.ComponentModel;

namespace Solrotec.LossReserving.UI.Graphs.Data.Interfaces
{
	/// <summary>
	/// One plotted point tied to a source cell; it raises change notifications and must be disposed
	/// to release its subscriptions.
	/// </summary>
	public interface ICellData : INotifyPropertyChanged, IDisposable
	{
		int Row { get; }
		int Column { get; }
		/// <summary>
		/// Position within the series, which can differ from Row or Column.
		/// </summary>
		int Index { get; }

		string FormattedLabel { get; }
		IDataAdapter Adapter { get; }

		bool IsSelected { get; set; }

		/// <summary>
		/// Gets a value indicating whether value is exist in the source data model.
		/// Returns false until corresponding source cell is created
		/// </summary>
		bool IsExists { get; }

		/// <summary>
		/// Gets a value indicating whether source data cell is marked as NaN
		/// </summary>
		bool IsNaN { get; }

		object GetValue();
		/// <summary>
		/// Untyped access to the value; Value is the numeric form the chart plots.
		/// </summary>
		void SetValue(object val);

		double Value { get; set; }

		/// <summary>
		/// Index into the source data, which is not necessarily the same as Index.
		/// </summary>
		int SourceDataIndex { get; }
	}
}
