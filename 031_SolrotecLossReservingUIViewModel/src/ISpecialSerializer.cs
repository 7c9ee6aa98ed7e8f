/*
 * Declares one Serialize call for both directions, with isLoading telling the implementer which
 * one.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	public interface ISpecialSerializer
	{
		void Serialize(Serializer serializer, bool isLoading);
	}
}
