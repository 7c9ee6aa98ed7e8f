/*
 * Checks the project's user-defined object names and returns any table errors found.
 */
using Solrotec.LossReserving.UI.ViewModel.Templates;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
	public interface IDuplicateUdoNameChecker
	{
		IList<TableError> CheckIfProjectUdoNamesAreValid();
	}
}
