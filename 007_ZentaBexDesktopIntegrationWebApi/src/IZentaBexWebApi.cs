/*
 * Declares a Refit HTTP client contract. Refit builds an implementation at runtime that turns each
 * method into one HTTP request: it fills each {placeholder} in the route from the parameter of the
 * same name, sends [Header("userKey")] arguments as a userKey request header, serializes [Body]
 * arguments as the request body, and deserializes the response into the Task's result type. Every
 * method takes a CancellationToken, which Refit passes to the send so a caller can abort the
 * request. Methods whose Task has no result only signal completion, and under Refit's default
 * settings a non-success status surfaces as an ApiException.
 */
using ZentaBex.DesktopIntegration.Dtos;
using Refit;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ZentaBex.DesktopIntegration.WebApi
{
    public interface IZentaBexWebApi
    {
        /// <summary>
        /// factDatabaseId is not in the route, so Refit appends it as a query string parameter; for
        /// example, 5 gives /fddto?factDatabaseId=5.
        /// </summary>
        [Get("/fddto")]
        Task<TodFactDatabaseDto> GetTodFactDatabase([Header("userKey")]string userKey,
            int factDatabaseId,
            CancellationToken cancellationToken);

        [Post("/workspaces/{workspaceId}/projects/{projectId}/segments/{segmentId}/dimensions")]
        Task PostProjectSegmentDimensions([Header("userKey")] string userKey,
            int workspaceId,
            int projectId,
            int segmentId,
            [Body]DimensionValuesDto data,
            CancellationToken cancellationToken);

        /// <summary>
        /// version is nullable and fills the last route segment; workspace 3 with version 2
        /// requests /workspaces/3/udo-definitions/2.
        /// </summary>
        [Get("/workspaces/{workspaceId}/udo-definitions/{version?}")]
        Task<WorkspaceUdoDefinitionsDto> GetWorkspaceUdoDefinitions([Header("userKey")] string userKey,
            int workspaceId,
            int? version,
            CancellationToken cancellationToken);

        /// <summary>
        /// Sends back the same DTO type that GetWorkspaceUdoDefinitions returns, and reads the int
        /// result from the response body.
        /// </summary>
        [Post("/workspaces/{workspaceId}/udo-definitions")]
        Task<int> PostWorkspaceUdoDefinitions([Header("userKey")] string userKey,
            int workspaceId,
            [Body] WorkspaceUdoDefinitionsDto udoDefinitions,
            CancellationToken cancellationToken);

        [Get("/workspaces/{workspaceId}/projects/{projectId}/versions/{version}")]
        Task<ProjectDto> GetProject([Header("userKey")] string userKey,
            int workspaceId,
            int projectId,
            int version,
            CancellationToken cancellationToken);

        /// <summary>
        /// Takes a prebuilt HttpContent, which Refit sends as given instead of serializing it, so
        /// the caller decides the content type and encoding; PutProject does the same with PUT.
        /// </summary>
        [Post("/projects")]
        Task<int> PostProject([Header("userKey")]string userKey,
            [Body]HttpContent project,
            CancellationToken cancellationToken);

        [Put("/projects")]
        Task<int> PutProject([Header("userKey")] string userKey,
            [Body] HttpContent project,
            CancellationToken cancellationToken);

        /// <summary>
        /// command is not in the route, and AliasAs fixes its query key as command, so dbid 4,
        /// taskId 9 and command "x" request /async/4/9/project?command=x. The result is typed only
        /// as object, so the caller gets the response without a fixed shape.
        /// </summary>
        [Get("/async/{dbid}/{taskId}/project")]
        Task<object> GetAsyncProject([Header("userKey")]string userKey,
            int dbid,
            [AliasAs("command")]string command,
            int taskId,
            CancellationToken cancellationToken);

        [Get("/workspaces/{workspaceId}/databases/{databaseId}/projects/{projectId}/settings")]
        Task<SettingsDto> GetSettings([Header("userKey")] string userKey,
            int workspaceId,
            int databaseId,
            int projectId,
            CancellationToken cancellationToken);

        [Get("/databases/{databaseId}/projects/{projectId}")]
        Task<ProjectInfoDto> GetProjectInfo([Header("userKey")]string userKey,
            int databaseId,
            int projectId,
            CancellationToken cancellationToken);

        [Put("/workspaces/{workspaceId}/projects/{projectId}/actions/checkin")]
        Task CheckInProject([Header("userKey")] string userKey,
            int workspaceId,
            int projectId,
            CancellationToken cancellationToken);

        /// <summary>
        /// Sends no userKey header. CollectionFormat.Multi repeats the key once per array element,
        /// so workspace 7 with projectId [1, 2] requests
        /// /workspaces/7/projects/checkout?projectId=1&amp;projectId=2.
        /// </summary>
        [Get("/workspaces/{workspaceId}/projects/checkout")]
        Task<IEnumerable<object>> GetCheckoutStatus(int workspaceId,
            [Query(CollectionFormat.Multi)] int[] projectId,
            CancellationToken cancellationToken);

        /// <summary>
        /// Check-out, check-in and undo-check-out differ only in the final action segment of the
        /// PUT route, and none of them returns a body.
        /// </summary>
        [Put("/workspaces/{workspaceId}/projects/{projectId}/actions/checkout")]
        Task CheckOutProject([Header("userKey")] string userKey,
            int workspaceId,
            int projectId,
            CancellationToken cancellationToken);

        [Put("/workspaces/{workspaceId}/projects/{projectId}/actions/undo-checkout")]
        Task UndoCheckOutProject([Header("userKey")] string userKey,
            int workspaceId,
            int projectId,
            CancellationToken cancellationToken);

        [Put("/workspaces/{workspaceId}/actions/check-project-uniqueness")]
        Task<bool> CheckProjectUniqueness([Header("userKey")] string userKey,
            int workspaceId,
            [Body] ProjectUniquenessDto projectUniqueness,
            CancellationToken cancellationToken);

        /// <summary>
        /// status is a string placed into the route as its own path segment, and Refit URL-escapes
        /// it there.
        /// </summary>
        [Put("/databases/{databaseId}/projects/{projectId}/status/{status}")]
        Task UpdateProjectStatus([Header("userKey")] string userKey,
            int databaseId,
            int projectId,
            string status,
            CancellationToken cancellationToken);

        [Get("/workspaces")]
        Task<List<WorkspaceDto>> GetWorkspaces([Header("userKey")] string userKey,
            CancellationToken cancellationToken);

        [Get("/workspaces/{workspaceId}")]
        Task<WorkspaceDto> GetWorkspace([Header("userKey")] string userKey,
            int workspaceId,
            CancellationToken cancellationToken);

        [Get("/workspaces/{workspaceId}/udos/library/actions/lockstatus")]
        Task<bool> GetWorkspaceUdoLibraryLockStatus([Header("userKey")] string userKey,
            int workspaceId,
            CancellationToken cancellationToken);

        /// <summary>
        /// Sends no userKey header and calls /users/default, while GetCurrentUserWithKey sends the
        /// header and calls /users/current.
        /// </summary>
        [Get("/users/default")]
        Task<CurrentUserDto> GetCurrentUser(CancellationToken cancellationToken);

        [Get("/users/current")]
        Task<CurrentUserDto> GetCurrentUserWithKey([Header("userKey")] string userKey,
            CancellationToken cancellationToken);

        [Post("/databases/{databaseId}/mappers")]
        Task<int> PostMapper([Header("userKey")] string userKey,
            int databaseId,
            [Body] MeasureMapperDTO mapper,
            CancellationToken cancellationToken);

        /// <summary>
        /// Returns the collection of mappers for one database; GetMapper fetches a single one by
        /// mapperId, and PutMapper replaces it.
        /// </summary>
        [Get("/databases/{databaseId}/mappers")]
        Task<IEnumerable<MeasureMapperDTO>> GetMappers([Header("userKey")] string userKey,
            int databaseId,
            CancellationToken cancellationToken);

        [Put("/databases/{databaseId}/mappers/{mapperId}")]
        Task PutMapper([Header("userKey")] string userKey,
            int databaseId,
            int mapperId,
            [Body] MeasureMapperDTO dto,
            CancellationToken cancellationToken);

        [Get("/databases/{databaseId}/mappers/{mapperId}")]
        Task<MeasureMapperDTO> GetMapper([Header("userKey")] string userKey,
            int databaseId,
            int mapperId,
            CancellationToken cancellationToken);

        [Get("/databases/{databaseId}/batch-scripts/{scriptId}/processing")]
        Task<BatchScriptDto> GetBatchScript([Header("userKey")] string userKey,
            int databaseId,
            int scriptId,
            CancellationToken cancellationToken);

        /// <summary>
        /// The Guid batchJobId is written into the route in its string form, and the bool result is
        /// read from the response body.
        /// </summary>
        [Get("/databases/{databaseId}/batch-jobs/{batchJobId}/processing/iscancelled")]
        Task<bool> IsBatchJobCancelled([Header("userKey")]string userKey,
            int databaseId,
            Guid batchJobId,
            CancellationToken cancellationToken);

        /// <summary>
        /// exportListType is a string route segment, so this one GET serves every list type through
        /// the same path.
        /// </summary>
        [Get("/databases/{databaseId}/export-list/{exportListType}")]
        Task<IEnumerable<ExportListDTO>> GetExportedLists(string userKey,
            int databaseId,
            string exportListType,
            CancellationToken cancellationToken);

        [Post("/databases/{databaseId}/export-list")]
        Task<int> PostExportedLists(string userKey,
            int databaseId,
            NewExportListDTO exportedList,
            CancellationToken cancellationToken);

        [Put("/databases/{databaseId}/export-list")]
        Task<bool> UpdateExportedListData(string userKey,
            int databaseId,
            UpdateExportListDataDTO exportedList,
            CancellationToken cancellationToken);

        /// <summary>
        /// Like CheckProjectUniqueness, this uniqueness check is a PUT with the candidate in the
        /// request and a bool read from the response.
        /// </summary>
        [Put("/databases/{databaseId}/export-list/actions/check-export-list-uniqueness")]
        Task<bool> CheckExportListUniqueness(string userKey,
            int databaseId,
            ExportListUniquenessDto exportListUniqueness,
            CancellationToken cancellationToken);
    }
}
