/*
 * Declares the asynchronous client surface for the desktop integration web API: workspaces,
 * projects and their check-out state, UDO definitions, settings, measure mappers, batch jobs and
 * exported lists. Apart from the settable SiteUrl, every member returns a Task and accepts an
 * optional CancellationToken that defaults to none. Most operations identify their target by
 * integer ids such as workspaceId, databaseId and projectId, with DTOs carrying larger payloads.
 * Several members parallel the methods of IZentaBexWebApiCommandFactory, though some result types
 * differ from the matching command's.
 */
namespace ZentaBex.DesktopIntegration.WebApi.Sdk
{
    using DesktopIntegration.Dtos;

    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines the <see cref="IZentaBexSdk" />
    /// </summary>
    public interface IZentaBexSdk
    {
        /// <summary>
        /// The only synchronous, writable member; its value can be changed between calls.
        /// </summary>
        string SiteUrl { get; set; }
        Task<TodFactDatabaseDto> GetTodFactDatabase(int todFactDatabaseId, CancellationToken cancellationToken = default(CancellationToken));
        Task<bool> CreateSegmentDimensions(int workspaceId, int projectId, int segmentId, DimensionValuesDto dimensions, CancellationToken cts = default(CancellationToken));
        /// <summary>
        /// version is nullable, so callers may omit a specific version.
        /// </summary>
        Task<WorkspaceUdoDefinitionsDto> GetWorkspaceUdoDefinitions(int workspaceId, int? version, CancellationToken cts = default(CancellationToken));
        Task<TableLibraryVersionDto> SetWorkspaceUdoDefinitions(int workspaceId, WorkspaceUdoDefinitionsDto udoDefinitions, CancellationToken cts = default(CancellationToken));
        /// <summary>
        /// Yields CreatedProjectDto, while the factory's create-project command yields an int.
        /// </summary>
        Task<CreatedProjectDto> CreateProject(ProjectDto project, CancellationToken cts = default(CancellationToken));
        Task<ProjectDto> GetProject(int workspaceId, int projectId, CancellationToken cts = default(CancellationToken));
        /// <summary>
        /// Yields bool, while the factory's update-project command yields an int; the default
        /// literal here gives the same token as default(CancellationToken).
        /// </summary>
        Task<bool> UpdateProject(ProjectDto project, CancellationToken cts = default);
        Task<SettingsDto> GetSettings(int workspaceId, int databaseId, int projectId, CancellationToken cts = default(CancellationToken));
        Task<ProjectInfoDto> GetProjectInfo(int databaseId, int projectId, CancellationToken cts = default(CancellationToken));
        Task<bool> CheckInProject(int workspaceId, int projectId, CancellationToken cts = default(CancellationToken));
        Task<bool> CheckOutProject(int workspaceId, int projectId, CancellationToken cts = default(CancellationToken));
        /// <summary>
        /// Takes an array of project ids in one call and yields untyped objects.
        /// </summary>
        Task<IEnumerable<object>> GetCheckoutStatus(int workspaceId, int[] projects, CancellationToken cts = default(CancellationToken));
        /// <summary>
        /// Overload of CheckInProject that also takes a correlation Guid as its first argument.
        /// </summary>
        Task<bool> CheckInProject(Guid correlationId, int workspaceId, int projectId, CancellationToken cts = default(CancellationToken));
        Task<bool> UpdateAndCheckInProject(ProjectDto project, CancellationToken cts = default(CancellationToken));
        Task<bool> UndoCheckOutProject(int workspaceId, int projectId, CancellationToken cts = default(CancellationToken));
        Task<bool> CheckProjectUniqueness(int workspaceId, ProjectUniquenessDto projectUniqueness, CancellationToken cts = default(CancellationToken));
        Task<bool> UpdateProjectStatus(int workspaceId, int projectId, string status, CancellationToken cts = default(CancellationToken));
        /// <summary>
        /// Yields IEnumerable, while the factory's workspaces command yields an IList.
        /// </summary>
        Task<IEnumerable<WorkspaceDto>> GetWorkspaces(CancellationToken cts = default(CancellationToken));
        Task<WorkspaceDto> GetWorkspace(int workspaceId, CancellationToken cts = default(CancellationToken));
        Task<bool> GetWorkspaceUdoLibraryLockStatus(int workspaceId, CancellationToken cts = default(CancellationToken));
        Task<CurrentUserDto> GetCurrentUser(CancellationToken cts = default(CancellationToken));
        Task<int> CreateNewMeasureMapper(int databaseId, MeasureMapperDTO dto, CancellationToken cts = default(CancellationToken));
        Task<IEnumerable<MeasureMapperDTO>> GetMeasureMappers(int databaseId, CancellationToken cts = default(CancellationToken));
        /// <summary>
        /// The only operation whose Task carries no result value.
        /// </summary>
        Task UpdateMeasureMapper(int databaseId, int mapperId, MeasureMapperDTO dto, CancellationToken cts = default(CancellationToken));
        Task<MeasureMapperDTO> GetMeasureMapper(int databaseId, int mapperId, CancellationToken cts = default(CancellationToken));
        Task<BatchScriptDto> GetBatchScript(int workspaceId, int scriptId, CancellationToken cts = default(CancellationToken));
        /// <summary>
        /// The batch job is identified by a Guid rather than an int id.
        /// </summary>
        Task<bool> IsBatchJobCancelled(int databaseId, Guid batchJobId, CancellationToken cts = default(CancellationToken));
        Task<IEnumerable<ExportListDTO>> GetExportedLists(int databaseId, string exportListType, CancellationToken cts = default(CancellationToken));
        Task<int> CreateExportedList(int databaseId, NewExportListDTO exportedList, CancellationToken cts = default(CancellationToken));
        Task<bool> UpdateExportedListData(int databaseId, UpdateExportListDataDTO exportedList, CancellationToken cts = default(CancellationToken));
        Task<bool> CheckExportListUniqueness(int databaseId, ExportListUniquenessDto exportListUniqueness, CancellationToken cts = default(CancellationToken));
    }
}
