/*
 * A view model contract: a read-only navigation tree, and a loader keyed by an object-type string.
 */
using Belnevan.Client.Common;
using System.Collections.Generic;

namespace Solrotec.ReservePro.Navigation.ViewModelInterface
{
	public interface INavigationObjectsVM
	{
		IReadOnlyList<INavigationElement> NavObjectTree { get; }
		void LoadNavigationTree(string navObjectType);
	}
}
