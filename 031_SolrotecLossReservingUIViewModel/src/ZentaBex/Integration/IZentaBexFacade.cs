/*
 * Gives view models one entry point to the remote project service. It covers loading, creating and
 * saving projects, check-out control, workspaces, user-defined object libraries, measure mappers,
 * batch scripts and exported lists. Project calls are keyed by workspace id, while mapper,
 * batch-job and most exported-list calls are keyed by database id. The interim cache calls are
 * repeated here, but the save takes a view model and a flag to suppress segment recalculation,
 * which is the same flag each descriptor stores. Only Connect and LoadInterimProject are
 * synchronous; every other member returns a Task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration
{
	public interface IZentaBexFacade
	{
		Task<global::ZentaBex.DesktopIntegration.Dtos.TodFactDatabaseDto> GetTodFactDatabase(int todFactDatabaseId);
		Task<global::ZentaBex.DesktopIntegration.Dtos.ProjectDto> LoadProject(int workspaceId, int projectId);
		/// <summary>
		/// The version is nullable, so a call need not name one.
		/// </summary>
		Task<global::ZentaBex.DesktopIntegration.Dtos.WorkspaceUdoDefinitionsDto> LoadWorkspaceUdoDefinitions(int workspaceId, int? version);
		/// <summary>
		/// SaveProject and CreateProject take the same arguments and both report the outcome as a
		/// bool. The comment can be omitted.
		/// </summary>
		Task<bool> SaveProject(int workspaceId, ProjectViewModel projectViewModel, string projectComment = "");
		Task<bool> CreateProject(int workspaceId, ProjectViewModel projectViewModel, string projectComment = "");
		Task<bool> SaveProjectSegmentDimensions(int workspaceId, int projectId, int segmentId, global::ZentaBex.DesktopIntegration.Dtos.DimensionValuesDto dimensions);
		/// <summary>
		/// Saving definitions returns a table library version object rather than a success flag.
		/// </summary>
		Task<global::ZentaBex.DesktopIntegration.Dtos.TableLibraryVersionDto> SaveWorkspaceUdoDefinitions(int workspaceId, global::ZentaBex.DesktopIntegration.Dtos.WorkspaceUdoDefinitionsDto udoDefinitions);
		Task<global::ZentaBex.DesktopIntegration.Dtos.SettingsDto> GetSettings(int workspaceId,int databaseId, int projectId);
		Task<global::ZentaBex.DesktopIntegration.Dtos.ProjectInfoDto> GetProjectInfo(int databaseId, int projectId);
		/// <summary>
		/// Saves and checks in with one call. The check-in, check-out and undo calls below send
		/// only ids, not project contents.
		/// </summary>
		Task<bool> SaveAndCheckInProject(int workspaceId, ProjectViewModel projectViewModel, string projectComment = "");
		Task<bool> CheckInProject(int workspaceId, int projectId);
		Task<bool> CheckOutProject(int workspaceId, int projectId);
		Task<bool> UndoCheckOutProject(int workspaceId, int projectId);
		/// <summary>
		/// Takes an array of project ids and returns untyped objects, so callers must know what
		/// shape they have.
		/// </summary>
		Task<IEnumerable<object>> GetCheckoutStatus(int workspaceId, int[] projects);
		Task<bool> CheckProjectUniqueness(int workspaceId, global::ZentaBex.DesktopIntegration.Dtos.ProjectUniquenessDto projectUniqueness);
		Task<bool> UpdateProjectStatus(int workspaceId, int projectId, string status);

		Task<System.Tuple<IEnumerable<global::ZentaBex.DesktopIntegration.Dtos.WorkspaceDto>, bool>> GetWorkspaces();
		Task<global::ZentaBex.DesktopIntegration.Dtos.WorkspaceDto> GetWorkspace(int workspaceId);
		Task<bool> GetWorkspaceUdoLibraryLockStatus(int workspaceId);
		Task<global::ZentaBex.DesktopIntegration.Dtos.CurrentUserDto> GetCurrentUser();

		// The following methods are used by the project load/save optimization code to manage a serialized cache of projects
		Task<Models.InterimProjectFileDescriptor> SaveInterimProject(int workspaceId, ProjectViewModel projectViewModel, bool suppressSegmentRecalc);
		Task<Models.InterimProjectFileDescriptor[]> GetAllSavedInterimProjects();
		global::ZentaBex.DesktopIntegration.Dtos.ProjectDto LoadInterimProject(Models.InterimProjectFileDescriptor projectDescriptor);
		Task<bool> DeleteInterimProject(Models.InterimProjectFileDescriptor projectDescriptor);

		/// <summary>
		/// Returns an int. The update and single-read calls address a mapper by database id plus
		/// mapper id.
		/// </summary>
		Task<int> CreateNewMeasureMapper(int databaseId, global::ZentaBex.DesktopIntegration.Dtos.MeasureMapperDTO dto);
		Task<IEnumerable<global::ZentaBex.DesktopIntegration.Dtos.MeasureMapperDTO>> GetMeasureMappers(int databaseId);
		Task UpdateMeasureMapper(int databaseId, int mapperId, global::ZentaBex.DesktopIntegration.Dtos.MeasureMapperDTO dto);
		Task<global::ZentaBex.DesktopIntegration.Dtos.MeasureMapperDTO> GetMeasureMapper(int databaseId, int mapperId);

		Task<global::ZentaBex.DesktopIntegration.Dtos.BatchScriptDto> GetBatchScript(int workspaceId, int batchScriptId);
		/// <summary>
		/// Batch jobs are identified by a Guid, unlike the int ids used elsewhere.
		/// </summary>
		Task<bool> IsBatchJobCancelled(int databaseId, System.Guid batchJobId);

		Task<IEnumerable<global::ZentaBex.DesktopIntegration.Dtos.ExportListDTO>> GetExportedLists(int databaseId, string exportListType);
		Task<int> CreateExportedList(int databaseId, global::ZentaBex.DesktopIntegration.Dtos.NewExportListDTO exportedList);
		Task<bool> UpdateExportedListData(int databaseId, global::ZentaBex.DesktopIntegration.Dtos.UpdateExportListDataDTO exportedList);
		Task<bool> CheckExportListUniqueness(int workspaceId, global::ZentaBex.DesktopIntegration.Dtos.ExportListUniquenessDto exportListUniqueness);

		/// <summary>
		/// Takes a site address and reports success as a bool, without awaiting.
		/// </summary>
		bool Connect(string siteUrl);
	}
}
