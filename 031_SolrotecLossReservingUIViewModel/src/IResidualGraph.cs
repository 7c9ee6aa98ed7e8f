/*
 * Exposes an int array, DevAge, as its only member.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	public interface IResidualGraph
	{
		int[] DevAge { get; }
	}
}
