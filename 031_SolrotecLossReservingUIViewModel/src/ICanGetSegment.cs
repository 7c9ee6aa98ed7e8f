/*
 * Lets an implementer expose a Segment through a single read-only property.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	public interface ICanGetSegment
	{
		Segment Segment { get; }
	}
}
