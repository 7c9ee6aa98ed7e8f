/*
 * Pairs a check, CanAcceptDraggedItem, with AcceptDraggedItem, both taking a WPF IDataObject from
 * a drag.
 */
using System.Windows;

namespace Solrotec.LossReserving.UI.Graphs
{
	public interface IDropTarget
	{
		bool CanAcceptDraggedItem(IDataObject data);

		void AcceptDraggedItem(IDataObject data);
	}
}
