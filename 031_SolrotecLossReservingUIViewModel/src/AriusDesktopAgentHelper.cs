namespace Solrotec.LossReserving.UI.ViewModel
{
	/// <summary>
	/// This class can be used to host Arius helper methods.
	/// </summary>
	public class AriusDesktopAgentHelper
    {
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AriusDesktopAgentHelper"/> class.
		/// </summary>
		public AriusDesktopAgentHelper()
        {
		}

		#endregion
	}
}
