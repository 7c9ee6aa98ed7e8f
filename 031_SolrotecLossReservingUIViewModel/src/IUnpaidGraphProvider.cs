/*
 * Hands out an UnpaidGraph and a title for its provider.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	public interface IUnpaidGraphProvider
	{
		UnpaidGraph UnpaidGrph { get; }

		string ProviderTitle { get; }
	}
}
