/*
 * Supplies a root CatalogItem on request.
 */
namespace Belnevan.Client.Common.Interfaces
{
	public interface INavigationSource
	{
		CatalogItem GetCatalogRoot();
	}
}
