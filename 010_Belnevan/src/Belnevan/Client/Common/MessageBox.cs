/*
 * Shows a confirmation through the interaction service and returns its Confirmed flag, read as
 * soon as NovusRaise returns.
 */
using CommonServiceLocator;
using Belnevan.Client.Common.Interaction;

namespace Belnevan.Client.Common
{
	public class MessageBox
	{
		public static bool Show(string _UserMessage, string _Title = "")
		{
			var confirmation = new Confirmation
			{
				Title = _Title,
				Content = _UserMessage,
			};

			ServiceLocator.Current.GetInstance<IInteractionService>().NovusInteractionRequest.NovusRaise(confirmation);

			return confirmation.Confirmed;
		}
	}
}
