/*
 * Loads and saves a collection view as a JSON string for one project controller, asynchronously.
 */
using System.Threading.Tasks;

namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
	public interface ICollectionViewFileAccess
	{
		Task<string> LoadCollectionView(ProjectController controller);
		Task SaveCollectionView(ProjectController controller, string navigationAsJson);
	}
}
