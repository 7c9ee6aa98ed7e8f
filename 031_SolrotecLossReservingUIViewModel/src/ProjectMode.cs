/*
 * Lists the modes a project can be in.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	public enum ProjectMode
	{
		/// <summary>
		/// Desktop is pinned at -1, so ReadOnly is 0 and the later values count up to Unknown at 4.
		/// </summary>
		Desktop = -1,
		ReadOnly,
		CheckedOut,
		Cached,
		New,
		Unknown
	}
}
