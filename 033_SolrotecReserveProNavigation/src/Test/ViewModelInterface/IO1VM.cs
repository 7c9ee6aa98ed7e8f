/*
 * The read-only menu list that the test navigation views bind to.
 */
using System.Collections.Generic;
using Solrotec.ReservePro.Service.Domain;

namespace Solrotec.ReservePro.Navigation.Test.ViewModelInterface
{
	public interface IO1VM
	{
		IList<Level1_MenuItem> MenuList { get; }
	}
}
