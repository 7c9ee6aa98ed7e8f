/*
 * Keeps a local cache of interim project snapshots and of workspace lists. Each snapshot is stored
 * as a project DTO and found again through its descriptor. Listing, saving and deleting snapshots
 * are asynchronous, while loading a snapshot and loading or saving workspaces are synchronous.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration
{
	public interface IEnterpriseProjectCache
	{
		Task<Models.InterimProjectFileDescriptor[]> GetAllSavedInterimProjects();
		Task<Models.InterimProjectFileDescriptor> SaveInterimProject(global::ZentaBex.DesktopIntegration.Dtos.ProjectDto projectDto);
		global::ZentaBex.DesktopIntegration.Dtos.ProjectDto LoadInterimProject(Models.InterimProjectFileDescriptor projectDescriptor);
		/// <summary>
		/// Returns whether the snapshot was deleted.
		/// </summary>
		Task<bool> DeleteInterimProject(Models.InterimProjectFileDescriptor projectDescriptor);

		IEnumerable<global::ZentaBex.DesktopIntegration.Dtos.WorkspaceDto> LoadWorkspaces();
		void SaveWorkspaces(IEnumerable<global::ZentaBex.DesktopIntegration.Dtos.WorkspaceDto> workspaces);
	}
}
