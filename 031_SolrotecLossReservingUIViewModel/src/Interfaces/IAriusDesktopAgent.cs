/*
 * Passes one argument string to a desktop agent helper.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
	public interface IAriusDesktopAgent
	{
		void CallAriusDesktopAgentHelper(string arguments);
	}
}
