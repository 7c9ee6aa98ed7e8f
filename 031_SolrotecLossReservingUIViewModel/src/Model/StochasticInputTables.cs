/*
 * Wraps a caller-supplied list of table references so it can be enumerated, generically or not.
 * Only enumeration is exposed, and the list is held by reference rather than copied.
 */
using System.Collections.Generic;
using Solrotec.LossReserving.UI.ViewModel.Utility;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
	public class StochasticInputTables : IEnumerable<TableRef>
	{
		private List<TableRef> _availableTables;

		public StochasticInputTables(List<TableRef> tables)
		{
			_availableTables = tables;
		}

		public IEnumerator<TableRef> GetEnumerator()
		{
			return _availableTables.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _availableTables.GetEnumerator();
		}
	}
}
