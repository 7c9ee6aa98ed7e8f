namespace Solrotec.LossReserving.UI.Graphs.Interfaces
{
	/// <summary>
	/// Implemented by view models that report errors in the main status line.
	/// </summary>
	public interface ISupportReportErrorRequest
	{
		/// <summary>
		/// Sends error notification which is displayed by main statusline.
		/// </summary>
		/// <param name="content">Message the main text.</param>
		/// <param name="title">Optional error title. If not set, then default title is displayed.</param>
		void ReportErrorRequest(string content, string title = null);
	}
}
