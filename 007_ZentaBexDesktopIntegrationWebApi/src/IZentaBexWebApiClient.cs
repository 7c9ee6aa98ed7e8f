/*
 * Declares a client contract for the same service operations as IZentaBexWebApi, but each call is
 * keyed by a correlation Guid instead of a user key. Several signatures differ from the Refit
 * interface. Operations with no response body there return bool here, and
 * SetWorkspaceUdoDefinitions returns a TableLibraryVersionDto rather than an int. GetProject takes
 * no version, and CreateProject and UpdateProject take a ProjectDto rather than raw HttpContent.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;

namespace ZentaBex.DesktopIntegration.WebApi
{
    /// <summary>
    /// Every method takes a correlation Guid as its first argument and an optional
    /// CancellationToken as its last, which defaults to none.
    /// </summary>
    public interface IZentaBexWebApiClient
    {
        Task<TodFactDatabaseDto> GetTodFactDatabase(Guid correlationId, int todFactDatabaseId, CancellationToken cancellationToken = default);
        Task<bool> CreateProjectSegmentDimensions(Guid correlationId, int workspaceId, int projectId, int segmentId, DimensionValuesDto data, CancellationToken cancellationToken = default);
        /// <summary>
        /// version is nullable, like the optional query value in the web API, so callers may pass
        /// null.
        /// </summary>
        Task<WorkspaceUdoDefinitionsDto> GetWorkspaceUdoDefinitions(Guid correlationId, int workspaceId, int? version, CancellationToken cancellationToken = default);
        Task<TableLibraryVersionDto> SetWorkspaceUdoDefinitions(Guid correlationId, int workspaceId, WorkspaceUdoDefinitionsDto udoDefinitions, CancellationToken cancellationToken = default);
        Task<ProjectDto> GetProject(Guid correlationId, int workspaceId, int projectId, CancellationToken cancellationToken = default);
        Task<int> CreateProject(Guid correlationId, ProjectDto project, CancellationToken cancellationToken = default);
        Task<int> UpdateProject(Guid correlationId, ProjectDto project, CancellationToken cancellationToken = default);
        Task<SettingsDto> GetSettings(Guid correlationId, int workspaceId, int databaseId, int projectId, CancellationToken cancellationToken = default);
        Task<ProjectInfoDto> GetProjectInfo(Guid correlationId, int databaseId, int projectId, CancellationToken cancellationToken = default);
        /// <summary>
        /// CheckInProject and UndoCheckOutProject return bool, while CheckOutProject returns a bare
        /// Task, so a checkout gives the caller no success flag to read.
        /// </summary>
        Task<bool> CheckInProject(Guid correlationId, int workspaceid, int projectId, CancellationToken cancellationToken = default);
        Task CheckOutProject(Guid correlationId, int workspaceid, int projectId, CancellationToken cancellationToken = default);
        /// <summary>
        /// Unlike its siblings, this method names its first parameter correlationGuid, which
        /// matters only to callers who pass arguments by name.
        /// </summary>
        Task<IEnumerable<object>> GetCheckoutStatus(Guid correlationGuid, int workspaceId, int[] projects, CancellationToken cancellationToken = default);
        Task<bool> UndoCheckOutProject(Guid correlationId, int workspaceid, int projectId, CancellationToken cancellationToken = default);
        Task<bool> CheckProjectUniqueness(Guid correlationId, int workspaceId, ProjectUniquenessDto projectUniqueness, CancellationToken cancellationToken = default);
        Task<bool> UpdateProjectStatus(Guid correlationId, int workspaceId, int projectId, string status, CancellationToken cancellationToken = default);
        Task<List<WorkspaceDto>> GetWorkspaces(Guid correlationId, CancellationToken cancellationToken = default);
        Task<WorkspaceDto> GetWorkspace(Guid correlationId, int workspaceId, CancellationToken cancellationToken = default);
        Task<bool> GetWorkspaceUdoLibraryLockStatus(Guid correlationId, int workspaceId, CancellationToken cancellationToken = default);
        Task<CurrentUserDto> GetCurrentUser(Guid correlationId, CancellationToken cancellationToken = default);
        /// <summary>
        /// The four measure mapper methods are keyed by databaseId; UpdateMeasureMapper reports a
        /// bool where the web API's PutMapper returns no value.
        /// </summary>
        Task<int> CreateNewMeasureMapper(Guid correlationId, int databaseId, MeasureMapperDTO dto, CancellationToken cancellationToken = default);
        Task<IEnumerable<MeasureMapperDTO>> GetMeasureMappers(Guid correlationId, int databaseId, CancellationToken cancellationToken = default);
        Task<bool> UpdateMeasureMapper(Guid correlationId, int databaseId, int mapperId, MeasureMapperDTO dtov, CancellationToken cancellationToken = default);
        Task<MeasureMapperDTO> GetMeasureMapper(Guid correlationId, int databaseId, int mapperId, CancellationToken cancellationToken = default);
        Task<BatchScriptDto> GetBatchScript(Guid correlationId, int workspaceId, int scriptId, CancellationToken cancellationToken = default);
        /// <summary>
        /// batchJobId is a Guid, unlike the int identifiers used everywhere else in this contract.
        /// </summary>
        Task<bool> IsBatchJobCancelled(Guid correlationId, int databaseId, Guid batchJobId, CancellationToken cancellationToken = default);
        Task<IEnumerable<ExportListDTO>> GetExportedLists(Guid correlationId, int databaseId, string exportListType, CancellationToken cancellationToken = default);
        Task<int> PostExportedLists(Guid correlationId, int databaseId, NewExportListDTO exportedList, CancellationToken cancellationToken = default);
        Task<bool> UpdateExportedListData(Guid correlationId, int databaseId, UpdateExportListDataDTO exportedList, CancellationToken cancellationToken = default);
        Task<bool> CheckExportListUniqueness(Guid correlationId, int databaseId, ExportListUniquenessDto exportListUniqueness, CancellationToken cancellationToken = default);
    }
}
