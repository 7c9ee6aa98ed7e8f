/*
 * Declares the operations on a named set of composites: find one by name, create one from a
 * row-and-column grid of elements, and rename.
 */
using ZentaBex.DesktopIntegration.Dtos;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.CompositesViewModel
{
	public interface ICompositeList
	{
		Composite Find(string name);
		Composite Create(string name, string description, int rowCount, int columnCount, List<CompositeElement> compositeElements);
		void Rename(string newName);
	}
}
