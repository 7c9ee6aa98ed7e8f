/*
 * Names the three kinds of catalog update; Added is 0, so a default-initialized value reads as
 * Added.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	public enum CatalogUpdateType
	{
		Added,
		Modified,
		Deleted
	}
}
