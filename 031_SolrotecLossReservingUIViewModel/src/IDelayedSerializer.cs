/*
 * Extends ISpecialSerializer with Apply, which takes an ISegmentModel to act on.
 */
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.ViewModel
{
	public interface IDelayedSerializer : ISpecialSerializer
	{
		void Apply(ISegmentModel segment);
	}
}
