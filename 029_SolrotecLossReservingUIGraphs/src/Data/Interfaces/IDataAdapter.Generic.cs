using System.ComponentModel;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.Interfaces
{
	/// <summary>
	/// Single series (row, column or portion) via indexers
	/// </summary>
	public interface IDataAdapter<TItem> : IDataAdapter, INotifyPropertyChanged, ISupportsMappedToColumn
	{
		/// <summary>
		/// Typed cell access by source row and column.
		/// </summary>
		void SetValue(int row, int col, TItem value);

		TItem GetValue(int row, int col);

		/// <summary>
		/// Reports a cell's state, such as whether it exists or is NaN, separately from its value.
		/// </summary>
		CellState GetCellState(int row, int col);
	}
}
