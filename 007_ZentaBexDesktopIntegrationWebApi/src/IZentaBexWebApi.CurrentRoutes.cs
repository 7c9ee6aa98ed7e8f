/*
 * Declares the HTTP contract that Refit turns into a client for the integration service. Each
 * method maps to one route. Braced placeholders are filled from the parameters of the same name,
 * other simple parameters go into the query string, and [Body] arguments are serialized as the
 * request body. Most calls pass the user key per call in the X-AE-USERKEY header rather than
 * through shared client state; GetCheckoutStatus and GetCurrentUser set no such header themselves.
 * The check-out, check-in and undo routes all act on the same workspace and project pair.
 */
using ZentaBex.DesktopIntegration.Dtos;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace ZentaBex.DesktopIntegration.WebApi
{
    /// <summary>
    /// These two headers are added to every request built from this interface, including GET
    /// requests that carry no body.
    /// </summary>
    [Headers("Content-Type: application/json", "Accept: application/json")]
    public interface IZentaBexWebApi
    {
        /// <summary>
        /// A placeholder binds only to a parameter with exactly the same name, so renaming
        /// factDatabaseId in just one place breaks the mapping.
        /// </summary>
        [Get("/factdatabases/{factDatabaseId}")]
        Task<TodFactDatabaseDto> GetTodFactDatabase([Header("X-AE-USERKEY")] string userKey, int factDatabaseId, CancellationToken cancellationToken = default);

        /// <summary>
        /// A Task with no result completes once a success status arrives; Refit raises an
        /// ApiException for an error status, so callers learn of failure only through that
        /// exception.
        /// </summary>
        [Post("/integration/dimensions/{workspaceId}/{projectId}/{segmentId}")]
        Task PostProjectSegmentDimensions([Header("X-AE-USERKEY")] string userKey, int workspaceId, int projectId, int segmentId, [Body] DimensionValuesDto data, CancellationToken cancellationToken = default);

        /// <summary>
        /// version is not in the route template, so it is sent as a query parameter; when it is
        /// null, Refit leaves it out of the query string.
        /// </summary>
        [Get("/integration/udodefinition/{workspaceId}")]
        Task<WorkspaceUdoDefinitionsDto> GetWorkspaceUdoDefinitions([Header("X-AE-USERKEY")] string userKey, int workspaceId, int? version = null, CancellationToken cancellationToken = default);

        [Post("/integration/udodefinition/{workspaceId}")]
        Task<int> PostWorkspaceUdoDefinitions([Header("X-AE-USERKEY")] string userKey, int workspaceId, [Body] WorkspaceUdoDefinitionsDto udoDefinitions, CancellationToken cancellationToken = default);

        /// <summary>
        /// Here version is a non-nullable int, so it is always sent in the query string, even when
        /// its value is 0.
        /// </summary>
        [Get("/integration/projects/{workspaceId}/{projectId}")]
        Task<ProjectDto> GetProject([Header("X-AE-USERKEY")] string userKey, int workspaceId, int projectId, int version, CancellationToken cancellationToken = default);

        /// <summary>
        /// Because the body is an HttpContent, Refit sends it as given rather than serializing it.
        /// The caller builds the content and its own content type, which may differ from the
        /// interface-wide JSON header.
        /// </summary>
        [Post("/integration/projects")]
        Task<int> PostProject([Header("X-AE-USERKEY")] string userKey, [Body] HttpContent project, CancellationToken cancellationToken = default);

        [Put("/integration/projects")]
        Task<int> PutProject([Header("X-AE-USERKEY")] string userKey, [Body] HttpContent project, CancellationToken cancellationToken = default);

        /// <summary>
        /// The command string is escaped into a path segment. The result is typed as object because
        /// no fixed response shape is declared here.
        /// </summary>
        [Get("/integration/projects/async/{dbid}/{command}/{taskId}")]
        Task<object> GetAsyncProject([Header("X-AE-USERKEY")] string userKey, int dbid, string command, int taskId, CancellationToken cancellationToken = default);

        [Get("/integration/settings/{workspaceId}/{databaseId}/{projectId}")]
        Task<SettingsDto> GetSettings([Header("X-AE-USERKEY")] string userKey, int workspaceId, int databaseId, int projectId, CancellationToken cancellationToken = default);

        [Get("/integration/projects/{databaseId}/{projectId}/info")]
        Task<ProjectInfoDto> GetProjectInfo([Header("X-AE-USERKEY")] string userKey, int databaseId, int projectId, CancellationToken cancellationToken = default);

        [Put("/workspaces/{workspaceId}/projects/{projectId}/checkin")]
        Task CheckInProject([Header("X-AE-USERKEY")] string userKey, int workspaceId, int projectId, CancellationToken cancellationToken = default);

        /// <summary>
        /// No user key header is declared for this call. The projectId array is sent as query
        /// values named projectId, and a null array adds nothing to the query.
        /// </summary>
        [Get("/workspaces/{workspaceId}/checkoutstatus")]
        Task<IEnumerable<object>> GetCheckoutStatus(int workspaceId, int[] projectId = null, CancellationToken cancellationToken = default);

        [Put("/workspaces/{workspaceId}/projects/{projectId}/checkout")]
        Task CheckOutProject([Header("X-AE-USERKEY")] string userKey, int workspaceId, int projectId, CancellationToken cancellationToken = default);

        [Put("/workspaces/{workspaceId}/projects/{projectId}/checkout/undo")]
        Task UndoCheckOutProject([Header("X-AE-USERKEY")] string userKey, int workspaceId, int projectId, CancellationToken cancellationToken = default);

        [Post("/workspaces/{workspaceId}/projects/check-uniqueness")]
        Task<bool> CheckProjectUniqueness([Header("X-AE-USERKEY")] string userKey, int workspaceId, [Body] ProjectUniquenessDto projectUniqueness, CancellationToken cancellationToken = default);

        [Post("/integration/projects/{databaseId}/{projectId}/status/{status}")]
        Task UpdateProjectStatus([Header("X-AE-USERKEY")] string userKey, int databaseId, int projectId, string status, CancellationToken cancellationToken = default);

        [Get("/workspaces")]
        Task<List<WorkspaceDto>> GetWorkspaces([Header("X-AE-USERKEY")] string userKey, CancellationToken cancellationToken = default);

        [Get("/workspaces/{workspaceId}")]
        Task<WorkspaceDto> GetWorkspace([Header("X-AE-USERKEY")] string userKey, int workspaceId, CancellationToken cancellationToken = default);

        [Get("/workspaces/{workspaceId}/udolibrary/lockstatus")]
        Task<bool> GetWorkspaceUdoLibraryLockStatus([Header("X-AE-USERKEY")] string userKey, int workspaceId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Shares its route with GetCurrentUserWithKey but sends no X-AE-USERKEY header, so the
        /// server sees only what the underlying HttpClient adds.
        /// </summary>
        [Get("/currentuser")]
        Task<CurrentUserDto> GetCurrentUser(CancellationToken cancellationToken = default);

        [Get("/currentuser")]
        Task<CurrentUserDto> GetCurrentUserWithKey([Header("X-AE-USERKEY")] string userKey, CancellationToken cancellationToken = default);

        /// <summary>
        /// The path segment is named databaseId even though the route sits under /workspaces, so
        /// callers pass the database id here.
        /// </summary>
        [Post("/workspaces/{databaseId}/measures")]
        Task<int> PostMapper([Header("X-AE-USERKEY")] string userKey, int databaseId, MeasureMapperDTO mapper, CancellationToken cancellationToken = default);

        [Get("/workspaces/{databaseId}/measures")]
        Task<IEnumerable<MeasureMapperDTO>> GetMappers([Header("X-AE-USERKEY")] string userKey, int databaseId, CancellationToken cancellationToken = default);

        [Put("/workspaces/{databaseId}/measures/{mapperId}")]
        Task PutMapper([Header("X-AE-USERKEY")] string userKey, int databaseId, int mapperId, MeasureMapperDTO dto, CancellationToken cancellationToken = default);

        [Get("/workspaces/{databaseId}/measures/{mapperId}")]
        Task<MeasureMapperDTO> GetMapper([Header("X-AE-USERKEY")] string userKey, int databaseId, int mapperId, CancellationToken cancellationToken = default);

        [Get("/aebatchscripts/{databaseId}/scripts/{scriptId}")]
        Task<BatchScriptDto> GetBatchScript([Header("X-AE-USERKEY")] string userKey, int databaseId, int scriptId, CancellationToken cancellationToken = default);

        /// <summary>
        /// The Guid is written into the path using its string form. The bool result is read from
        /// the response body.
        /// </summary>
        [Get("/aebatchscripts/{databaseId}/batchjobs/{batchJobId}")]
        Task<bool> IsBatchJobCancelled([Header("X-AE-USERKEY")] string userKey, int databaseId, Guid batchJobId, CancellationToken cancellationToken = default);

        /// <summary>
        /// exportListType is inserted into the path as an escaped string, so values containing
        /// slashes do not split the route.
        /// </summary>
        [Get("/aeexportedlists/{databaseId}/{exportListType}")]
        Task<IEnumerable<ExportListDTO>> GetExportedLists([Header("X-AE-USERKEY")] string userKey, int databaseId, string exportListType, CancellationToken cancellationToken = default);

        [Post("/aeexportedlists/{databaseId}")]
        Task<int> PostExportedLists([Header("X-AE-USERKEY")] string userKey, int databaseId, [Body] NewExportListDTO exportedList, CancellationToken cancellationToken = default);

        /// <summary>
        /// The bool result is deserialized from the response body, and an error status raises an
        /// exception instead of returning false.
        /// </summary>
        [Put("/aeexportedlists/{databaseId}/list-data")]
        Task<bool> UpdateExportedListData([Header("X-AE-USERKEY")] string userKey, int databaseId, [Body] UpdateExportListDataDTO exportedList, CancellationToken cancellationToken = default);

        [Post("/aeexportedlists/{databaseId}/check-uniqueness")]
        Task<bool> CheckExportListUniqueness([Header("X-AE-USERKEY")] string userKey, int databaseId, [Body] ExportListUniquenessDto exportListUniqueness, CancellationToken cancellationToken = default);
    }
}
