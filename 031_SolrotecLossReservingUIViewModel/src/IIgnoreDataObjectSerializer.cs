/*
 * Exposes a single read-only Boolean, Ignore.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	public interface IIgnoreDataObjectSerializer
	{
		bool Ignore { get; }
	}
}
