/*
 * Reads one chart series from a table model. The series is identified by Reference, and its name
 * and numeric values are both read from the same provider.
 */
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.ViewModel.Options;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
	/// <summary>
	/// T must be a reference type that implements ITableModel.
	/// </summary>
	public interface IAriusSeriesAccessor<T>
		where T : class, ITableModel
	{
		GraphSeriesRef Reference { get; }

		string GetName(T provider);
		IReadOnlyList<double> GetValues(T provider);
	}
}
