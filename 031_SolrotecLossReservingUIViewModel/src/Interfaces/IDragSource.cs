/*
 * Lets a view model supply the WPF data object for a drag.
 */
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
	public interface IDragSource
	{
		DataObject GetDataObject();
	}
}
