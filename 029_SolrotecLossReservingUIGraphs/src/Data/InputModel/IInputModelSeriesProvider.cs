/*
 * Contract for a series provider over an IInputModel. It adds cumulative and graph-mode switches,
 * and returns adapters for the last diagonal and for each row.
 */
using System.Collections.ObjectModel;

using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.InputModel.Adapters;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;

namespace Solrotec.LossReserving.UI.Graphs.Data.InputModel
{
	public interface IInputModelSeriesProvider : ISeriesProvider<IInputModel>
	{
		bool IsCumulative { get; set; }
		InputGraphMode GraphMode { get; set; }

		LastDiagonalInputModelAdapter GetLastDiagonalCells();

		ReadOnlyCollection<RowInputModelAdapter> GetRowsDataAdapters();
	}
}
