/*
 * Wraps a Refit-generated IZentaBexWebApi proxy with logging, correlation ids and mapping of HTTP
 * errors to .NET exceptions, covering workspaces, projects, table-library definitions, measure
 * mappers, batch jobs and exported lists. The proxy and its authenticated connection are built
 * once, lazily, from the site URL plus the optional token and user key given to the constructor. A
 * proxy assigned through ZentaBexWebApi replaces the built one. Most calls first await the proxy
 * and then the user key, which is either the one supplied or read once from the current-user
 * endpoint through that same proxy. Public methods differ in how they log failures and which HTTP
 * statuses they convert, return as null or false, or rethrow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Solrotec.Data.Net;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Refit;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi
{
    /// <summary>
    /// All calls on one instance share a single lazily built proxy and a single lazily resolved
    /// user key. Nothing here resets either of them, so a different token, key or site needs a new
    /// instance.
    /// </summary>
    public class ZentaBexWebApiClient : IZentaBexWebApiClient
    {
        private readonly ILogger _logger;
        /// <summary>
        /// _externalToken and _givenUserKey are read only once, when GetZentaBexWebApi first asks
        /// the connection manager for a connection.
        /// </summary>
        private string _externalToken;
        private string _givenUserKey;
        private DateTime? _tokenExpiration;
        /// <summary>
        /// Shared text for most 403 conversions. SetWorkspaceUdoDefinitions, UpdateProject and
        /// CheckOutProject supply their own messages instead.
        /// </summary>
        private static string unauthorizedMessage = "You are not authorized to perform this operation.";
        /// <summary>
        /// new Guid() equals Guid.Empty. It serves as the logged correlation id for the user-key
        /// lookup, which no caller's correlation id reaches.
        /// </summary>
        private static Guid uncorrelated = new Guid();

        /// <summary>
        /// Does no I/O. Both the proxy and the user key are wrapped in Lazy, so the first network
        /// traffic happens on the first call that awaits ZentaBexWebApi, IsConnected or UserKey.
        /// </summary>
        public ZentaBexWebApiClient(string siteUrl, ILogger logger, string token = null, string userKey = null)
        {
            _logger = logger;

            ZentaBexWebApiEndpoint = siteUrl;
            // Lazy caches the Task that GetZentaBexWebApi returns. If the build fails, that
            // faulted task stays cached, and every later call sees the same failure for the life
            // of the instance.
            _apiClient = new Lazy<Task<Tuple<IZentaBexWebApi, IAuthenticatedConnection>>>(
                () => GetZentaBexWebApi(siteUrl));
            _externalToken = token;
            _givenUserKey = userKey;
            _userKey = new Lazy<Task<string>>(() =>
            {
                // Only null triggers a server lookup. An empty string is not null, so it is
                // returned as the key unchanged.
                if (userKey == null)
                {
                    // Passes the still-null key, so GetCurrentUser takes its no-key branch. If the
                    // lookup fails, t.Result throws AggregateException, so code awaiting UserKey
                    // receives that wrapper rather than the ApiException inside it. The wrapped
                    // failure therefore lands in a general catch (Exception), not in catch
                    // (ApiException).
                    return GetCurrentUser(uncorrelated, userKey).ContinueWith(t => t.Result.UserKey);
                }

                // A supplied key needs no round trip and is available immediately.
                return Task.FromResult(userKey);
            });
        }

        /// <summary>
        /// Gets or sets the connection manager.  Setting to a custom value is optional.
        /// </summary>
        public IServerConnectionManager ConnectionManager
        {
            // Created on first read. A custom manager must be assigned before the first API call,
            // because GetZentaBexWebApi reads this property only once, inside the Lazy.
            get => _connectionManager ?? (_connectionManager = new ServerConnectionManager());
            // Assigning after the proxy has been built has no effect on the existing connection.
            set => _connectionManager = value;
        }

        #region IZentaBexWebApiClient Members

        /// <summary>
        /// Holds the siteUrl given to the constructor. The lazy proxy captures the same argument
        /// directly rather than reading this property.
        /// </summary>
        public string ZentaBexWebApiEndpoint { get; private set; }

        /// <summary>
        /// Every API method reads this property first. The user-key lookup also goes through it, so
        /// an override set before the first call serves that lookup as well.
        /// </summary>
        public Task<IZentaBexWebApi> ZentaBexWebApi
        {
            get
            {
                // Without an override, each read adds a continuation to the cached build task and
                // unwraps the proxy from Item1. A faulted build surfaces as AggregateException
                // through t.Result.
                return _apiClientOverride ??
                       _apiClient.Value.ContinueWith(t => t.Result.Item1);
            }
            set
            {
                // Assigning null makes later reads fall back to the lazily built proxy.
                _apiClientOverride = value;
            }
        }

        /// <summary>
        /// Reports the state of the authenticated connection that was built with the proxy.
        /// </summary>
        public async Task<bool> IsConnected()
        {
            if (_apiClientOverride != null)
            {
                // An injected proxy has no connection object to ask, so it always counts as
                // connected.
                return true;
            }
            else
            {
                // Awaiting the lazy builds the proxy and connection if no earlier call has done
                // so.
                return (await _apiClient.Value).Item2.IsConnected();
            }
        }

        public ILogger Logger => _logger;

        /// <summary>
        /// The first await starts the lookup. Later awaits reuse the same task, including its
        /// result or its failure.
        /// </summary>
        private Task<string> UserKey => _userKey.Value;

        /// <summary>
        /// For an ApiException, only 403 changes type. Any other status falls out of the catch, and
        /// the method returns null. Non-API failures, such as a failed proxy build or key lookup,
        /// are logged and rethrown.
        /// </summary>
        public async Task<TodFactDatabaseDto> GetTodFactDatabase(Guid correlationId, int todFactDatabaseId, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.GetTodFactDatabase with  todFactDatabaseId {TodFactDatabaseId}", correlationId, todFactDatabaseId);
            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                string userKey = await UserKey;
                var result = await webApi.GetTodFactDatabase(userKey, todFactDatabaseId, cancellationToken);
                Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.GetTodFactDatabase with workspaceId {TodFactDatabaseId} returned", correlationId, todFactDatabaseId);
                return result;
            }
            catch (ApiException apiEx)
            {
                Logger.Error(apiEx, "[CorrelationId = {CorrelationId}] WebApiClient.GetTodFactDatabase with workspaceId {TodFactDatabaseId} had this error", correlationId, todFactDatabaseId);

                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    // An exception thrown from a catch block is not caught by the sibling catch
                    // (Exception) below, so this goes straight to the caller. The same holds in
                    // every method here.
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {CorrelationId}] WebApiClient.GetTodFactDatabase with workspaceId {TodFactDatabaseId} had this error", correlationId, todFactDatabaseId);
                throw;
            }

            // Reached only after an ApiException whose status is not 403.
            return null;
        }

        #region Project Dimensions
        /// <summary>
        /// Returns true once the POST completes. It returns false, after logging, for any
        /// ApiException other than 403 and for every non-API failure, so callers must check the
        /// result.
        /// </summary>
        public async Task<bool> CreateProjectSegmentDimensions(Guid correlationId, int workspaceId, int projectId, int segmentId, [Body] DimensionValuesDto data, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.CreateProjectSegmentDimensions with workspaceId {WorkspaceId}, projectId {ProjectId}, segmentId {SegmentId}",
                correlationId,
                workspaceId,
                projectId,
                segmentId);
            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                string userKey = await UserKey;

                // Only completion matters; whatever the proxy call produces is not read.
                await webApi.PostProjectSegmentDimensions(userKey, workspaceId, projectId, segmentId, data, cancellationToken);
                Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.CreateProjectSegmentDimensions with workspaceId {WorkspaceId}, projectId {ProjectId}, segmentId {SegmentId} returned",
                    correlationId,
                    workspaceId,
                    projectId,
                    segmentId);

                return true;
            }
            catch (ApiException apiEx)
            {
                Logger.Error(apiEx,
                    "[CorrelationId = {CorrelationId}] WebApiClient.CreateProjectSegmentDimensions with workspaceId {WorkspaceId}, projectId {ProjectId}, segmentId {SegmentId} had this error",
                    correlationId,
                    workspaceId,
                    projectId,
                    segmentId);

                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex,
                    "[CorrelationId = {CorrelationId}] WebApiClient.CreateProjectSegmentDimensions with workspaceId {WorkspaceId}, projectId {ProjectId}, segmentId {SegmentId} had this error",
                    correlationId,
                    workspaceId,
                    projectId,
                    segmentId);
            }

            // The false result covers both non-403 API errors and non-API errors swallowed by the
            // general catch.
            return false;
        }
        #endregion

        /// <summary>
        /// version is forwarded to the proxy unchanged, including null. Every failure except 403 is
        /// logged and ends in a null return.
        /// </summary>
        public async Task<WorkspaceUdoDefinitionsDto> GetWorkspaceUdoDefinitions(Guid correlationId, int workspaceId, int? version, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.GetWorkspaceUdoDefinitions with workspaceId {WorkspaceId}",
                correlationId, workspaceId);
            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                string userKey = await UserKey;
                var workspaceUdoDefinitions = await webApi.GetWorkspaceUdoDefinitions(userKey, workspaceId, version, cancellationToken);

                Logger.Information("[correlationId = {CorrelationId}] WebApiClient.GetWorkspaceUdoDefinitions with workspaceId {WorkspaceId} returned",
                    correlationId, workspaceId);

                return workspaceUdoDefinitions;
            }
            catch (ApiException apiEx)
            {
                Logger.Error(apiEx,
                    "[CorrelationId = {CorrelationId}] WebApiClient.GetWorkspaceUdoDefinitions with workspaceId {WorkspaceId} had this error",
                    correlationId, workspaceId);

                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex,
                    "[CorrelationId = {CorrelationId}] WebApiClient.GetWorkspaceUdoDefinitions with workspaceId {WorkspaceId} had this error",
                    correlationId, workspaceId);
            }

            return null;
        }

        /// <summary>
        /// Posts the definitions and wraps the version number the server returns in a new
        /// TableLibraryVersionDto.
        /// </summary>
        public async Task<TableLibraryVersionDto> SetWorkspaceUdoDefinitions(Guid correlationId,
            int workspaceId, WorkspaceUdoDefinitionsDto udoDefinitions, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.CreateProjectSegmentDimensions with  workspaceId {WorkspaceId}",
                correlationId, workspaceId);
            try
            {
                var tableLibraryVersion = new TableLibraryVersionDto();
                IZentaBexWebApi webApi = await ZentaBexWebApi;

                // The user key is awaited inside the argument list, after the proxy has been
                // obtained, which matches the order used by the other methods.
                tableLibraryVersion.Version = await webApi.PostWorkspaceUdoDefinitions(await UserKey, workspaceId,
                    udoDefinitions, cancellationToken);

                Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.PostWorkspaceUdoDefinitions with workspaceId {WorkspaceId} returned",
                    correlationId, workspaceId);

                return tableLibraryVersion;
            }
            catch (ApiException apiEx)
            {
                // 403 and 409 are converted here without being logged. Only other API errors are
                // logged and then rethrown unchanged.
                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException("You are not authorized to update table library in this database", apiEx);
                }

                if (apiEx.StatusCode == HttpStatusCode.Conflict)
                {
                    // The VersionConflictException carries no inner exception, so the server
                    // response is not attached to it.
                    throw new VersionConflictException();
                }

                Logger.Error(apiEx, "[CorrelationId = {CorrelationId}] WebApiClient.PostWorkspaceUdoDefinitions with  workspaceId {WorkspaceId} had this error", correlationId, workspaceId);
                throw;
            }
            catch (Exception ex)
            {
                // Non-API failures, including a failed key lookup, are logged and end in a null
                // return rather than an exception.
                Logger.Error(ex, "[CorrelationId = {CorrelationId}] WebApiClient.PostWorkspaceUdoDefinitions with  workspaceId {WorkspaceId} had this error", correlationId, workspaceId);
            }

            return null;
        }

        /// <summary>
        /// Every failure is logged and rethrown, so this method never returns null on error. Only a
        /// 403 changes the exception type.
        /// </summary>
        public async Task<ProjectDto> GetProject(Guid correlationId, int workspaceId, int projectId, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.GetProject with  workspaceId {WorkspaceId}, projectId {ProjectId}}",
                correlationId, workspaceId, projectId);

            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                string userKey = await UserKey;

                var project = await webApi.GetProject(userKey, workspaceId, projectId, 1, cancellationToken);

                Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.GetProject with workspaceId {WorkspaceId}, projectId {ProjectId} returned",
                    correlationId, workspaceId, projectId);

                return project;
            }
            catch (ApiException apiEx)
            {
                Logger.Error(apiEx, "[CorrelationId = {CorrelationId}] WebApiClient.GetProject with  workspaceId {WorkspaceId}, projectId {ProjectId} had this error", correlationId, workspaceId,
                    projectId);

                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }

                throw;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {CorrelationId}] WebApiClient.GetProject with  workspaceId {WorkspaceId}, projectId {ProjectId} had this error", correlationId, workspaceId,
                    projectId);
                throw;
            }
        }

        /// <summary>
        /// project must be non-null, because the first log line reads project.WorkspaceId before
        /// the try. The body is built by PrepareProject as a stream rather than by Refit's
        /// serializer. The int the server returns is logged as a taskId and passed back to the
        /// caller.
        /// </summary>
        public async Task<int> CreateProject(Guid correlationId, [Body] ProjectDto project, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Interpolation bakes the values into the message text. Unlike the template calls
            // elsewhere, they are not captured as separate log properties.
            Logger.Information($"[CorrelationId = {correlationId}] WebApiClient.CreateProject with workspaceId {project.WorkspaceId}");
            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                string userKey = await UserKey;

                // PrepareProject uses a default JsonSerializer, so the camel-case contract
                // resolver configured in GetZentaBexWebApi does not apply to this body.
                int result = await webApi.PostProject(userKey, PrepareProject(project), cancellationToken);

                Logger.Information($"[CorrelationId = {correlationId}] WebApiClient.CreateProject with workspaceId {project.WorkspaceId} started project creation. taskId: {result}");

                return result;
            }
            catch (ApiException apiEx)
            {
                Logger.Error(apiEx, $"[CorrelationId = {correlationId}] WebApiClient.CreateProject with workspaceId {project.WorkspaceId} had this error");

                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }

                throw;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"[CorrelationId = {correlationId}] WebApiClient.CreateProject with workspaceId {project.WorkspaceId} had this error");
                throw;
            }
        }

        /// <summary>
        /// Sends the project through PUT using the same stream body as CreateProject. project must
        /// be non-null, since it is logged before the try. The server's int result is returned
        /// unchanged.
        /// </summary>
        public async Task<int> UpdateProject(Guid correlationId, ProjectDto project, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information($"[CorrelationId = {correlationId}] WebApiClient.UpdateProject with projectId {project.ProjectId}");
            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                string userKey = await UserKey;

                var result = await webApi.PutProject(userKey, PrepareProject(project), cancellationToken);

                Logger.Information($"[CorrelationId = {correlationId}] WebApiClient.UpdateProject with projectId {project.ProjectId} returned");

                return result;
            }
            catch (ApiException apiEx)
            {
                // 403 and 409 are converted without logging. Every other failure is logged and
                // rethrown.
                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException("You are not authorized to modify projects in this database", apiEx);
                }

                if (apiEx.StatusCode == HttpStatusCode.Conflict)
                {
                    // The conflict body is read as a loose dictionary so that GetConflictedEntity
                    // can tell which entity caused the 409.
                    var content = apiEx.GetContentAs<Dictionary<string, object>>();
                    string entity = GetConflictedEntity(content);

                    // A body of {"entityType": "project"} yields "project", which matches here
                    // case-insensitively and raises the checked-out message. A null dictionary, or
                    // one without entityType, yields an empty string, which leads to
                    // VersionConflictException.
                    if (String.Equals(entity, "Project", StringComparison.OrdinalIgnoreCase))
                    {
                        throw new UnauthorizedAccessException("This project is no longer checked out to you.");
                    }
                    throw new VersionConflictException();
                }

                Logger.Error(apiEx, $"[CorrelationId = {correlationId}] WebApiClient.UpdateProject with projectId {project.ProjectId} had this error");
                throw;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"[CorrelationId = {correlationId}] WebApiClient.UpdateProject with projectId {project.ProjectId} had this error");
                throw;
            }
        }

        /// <summary>
        /// Turns a 409 body into an entity name for the conflict checks in UpdateProject and
        /// CheckOutProject, returning an empty string rather than null. A null dictionary, a
        /// missing "entityType" key and a null value all yield an empty string. Any other value is
        /// converted with ToString. The key match is exact, so "EntityType" would not be found.
        /// </summary>
        string GetConflictedEntity(Dictionary<string, object> data, CancellationToken cancellationToken = default)
        {
            if (data == null) return String.Empty;

            if (!data.TryGetValue("entityType", out var result)) return String.Empty;

            return result?.ToString() ?? String.Empty;
        }

        /// <summary>
        /// Follows the log-and-return-null pattern. A 403 throws, while any other API or non-API
        /// failure is logged and yields null.
        /// </summary>
        public async Task<SettingsDto> GetSettings(Guid correlationId, int workspaceId, int databaseId, int projectId, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information($"[CorrelationId = {correlationId}] WebApiClient.GetSettings. workspaceId: {workspaceId}, databaseId: {databaseId}, projectId: {projectId}");

            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                string userKey = await UserKey;

                var settings = await webApi.GetSettings(userKey, workspaceId, databaseId, projectId, cancellationToken);

                Logger.Information(
                    "[CorrelationId = {CorrelationId}] WebApiClient.GetSettings with workspaceId: {WorkspaceId}, databaseId: {databaseId}, projectId: {ProjectId}",
                    correlationId,
                    workspaceId,
                    databaseId,
                    projectId);

                return settings;
            }
            catch (ApiException apiEx)
            {
                Logger.Error(apiEx,
                    "[CorrelationId = {CorrelationId}] WebApiClient.GetSettings with workspaceId {WorkspaceId} , databaseId: {databaseId}, projectId: {ProjectId} had this error",
                    correlationId,
                    workspaceId,
                    databaseId,
                    projectId);

                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex,
                    "[CorrelationId = {CorrelationId}] WebApiClient.GetSettings with workspaceId: {WorkspaceId}, , databaseId: {databaseId}, projectId: {ProjectId}",
                    correlationId,
                    workspaceId,
                    databaseId,
                    projectId);
            }

            return null;
        }
        /// <summary>
        /// Same pattern as GetSettings, keyed by databaseId rather than workspaceId. A 403 throws;
        /// every other failure is logged and yields null.
        /// </summary>
        public async Task<ProjectInfoDto> GetProjectInfo(Guid correlationId, int databaseId, int projectId, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information($"[CorrelationId = {correlationId}] WebApiClient.GetProjectInfo. databaseId: {databaseId}, projectId: {projectId}");

            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                string userKey = await UserKey;

                var projectInfo = await webApi.GetProjectInfo(userKey, databaseId, projectId, cancellationToken);

                Logger.Information(
                    $"[CorrelationId = {correlationId}] WebApiClient.GetProjectInfo with databaseId: {databaseId}, projectId: {projectId}");

                return projectInfo;
            }
            catch (ApiException apiEx)
            {
                Logger.Error(apiEx, $"[CorrelationId = {correlationId}] WebApiClient.GetProjectInfo with databaseId: {databaseId}, projectId: {projectId} had this error");

                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"[CorrelationId = {correlationId}] WebApiClient.GetProjectInfo with databaseId: {databaseId}, projectId: {projectId}");
            }

            return null;
        }

        /// <summary>
        /// Returns true once the check-in call completes. A 403 throws. Every other failure is
        /// logged and yields false.
        /// </summary>
        public async Task<bool> CheckInProject(Guid correlationId, int workspaceId, int projectId, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.CheckInProject with workspaceId {workspaceId}, projectId {ProjectId}",
                correlationId, workspaceId, projectId);
            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                string userKey = await UserKey;

                await webApi.CheckInProject(userKey, workspaceId, projectId, cancellationToken);

                Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.CheckInProject with workspaceId {WorkspaceId}, projectId {ProjectId} returned",
                    correlationId, workspaceId, projectId);

                return true;
            }
            catch (ApiException apiEx)
            {
                Logger.Error(apiEx, "[CorrelationId = {CorrelationId}] WebApiClient.CheckInProject with workspaceId {WorkspaceId}, projectId {ProjectId} had this error",
                    correlationId, workspaceId, projectId);

                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {CorrelationId}] WebApiClient.CheckInProject with workspaceId {WorkspaceId}, projectId {ProjectId} had this error",
                    correlationId, workspaceId, projectId);
            }

            return false;
        }

        /// <summary>
        /// Signals failure only by throwing, since the method returns no result. Inside the
        /// ApiException branch, the error is logged once before one of several exceptions is
        /// raised; those exceptions bypass the general catch. Only non-API failures, such as a
        /// failed proxy build or key lookup, reach the general catch, where they are logged again
        /// under the outer message and wrapped as "Unexpected error".
        /// </summary>
        public async Task CheckOutProject(Guid correlationId, int workspaceId, int projectId, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.CheckOutProject with workspaceId {workspaceId}, projectId {ProjectId}",
                correlationId, workspaceId, projectId);
            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                string userKey = await UserKey;

                await webApi.CheckOutProject(userKey, workspaceId, projectId, cancellationToken);

                Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.CheckOutProject with workspaceId {WorkspaceId}, projectId {ProjectId} returned",
                    correlationId, workspaceId, projectId);
            }
            catch (ApiException apiEx)
            {
                Logger.Error(apiEx, "[CorrelationId = {CorrelationId}] WebApiClient.CheckOutProject with workspaceId {WorkspaceId}, projectId {ProjectId} had this error",
                    correlationId, workspaceId, projectId);

                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException("You are not authorized to modify projects in this database", apiEx);
                }

                if (apiEx.StatusCode == HttpStatusCode.Conflict)
                {
                    var content = apiEx.GetContentAs<Dictionary<string, object>>();
                    string entity = GetConflictedEntity(content);
                    // content must be non-null at this point. GetConflictedEntity returns an empty
                    // string for a null dictionary, and an empty string never equals "Project".
                    if (String.Equals(entity, "Project", StringComparison.OrdinalIgnoreCase))
                    {
                        const string messageKey = "message";
                        if (content.ContainsKey(messageKey))
                            throw new Exception(content[messageKey].ToString());

                        throw new UnauthorizedAccessException("The project is already checked out.");
                    }

                    // A 409 about any entity other than the project is reported as a version
                    // conflict.
                    throw new VersionConflictException();
                }
                // Any other status, for example 500, becomes a plain Exception carrying only the
                // ApiException message. The original exception is not attached as an inner
                // exception.
                throw new Exception("Server error:" + apiEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {CorrelationId}] WebApiClient.CheckOutProject with workspaceId {WorkspaceId}, projectId {ProjectId} had this error",
                    correlationId, workspaceId, projectId);

                throw new Exception("Unexpected error", ex);
            }
        }

        /// <summary>
        /// A 409 naming the project as the conflicting entity counts as success and returns true.
        /// Any other 409, other non-403 statuses and non-API failures are logged and return false.
        /// </summary>
        public async Task<bool> UndoCheckOutProject(Guid correlationId, int workspaceId, int projectId, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.UndoCheckOutProject with workspaceId {workspaceId}, projectId {ProjectId}",
                correlationId, workspaceId, projectId);

            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                string userKey = await UserKey;

                await webApi.UndoCheckOutProject(userKey, workspaceId, projectId, cancellationToken);

                Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.UndoCheckOutProject with workspaceId {workspaceId}, projectId {ProjectId} returned",
                    correlationId, workspaceId, projectId);

                return true;
            }
            catch (ApiException apiEx)
            {
                Logger.Error(apiEx, "[CorrelationId = {CorrelationId}] WebApiClient.UndoCheckOutProject with workspaceId {workspaceId}, projectId {ProjectId} had this error",
                    correlationId, workspaceId, projectId);

                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }

                if (apiEx.StatusCode == HttpStatusCode.Conflict)
                {
                    var content = apiEx.GetContentAs<Dictionary<string, object>>();
                    string entity = GetConflictedEntity(content);
                    if (String.Equals(entity, "Project", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {CorrelationId}] WebApiClient.UndoCheckOutProject with workspaceId {workspaceId}, projectId {ProjectId} had this error",
                    correlationId, workspaceId, projectId);
            }

            return false;
        }

        /// <summary>
        /// Unlike most calls, this one sends no user key and logs no outcome. A 404 becomes
        /// NotSupportedException, so callers can tell a server without this endpoint apart from
        /// other errors. Every other failure, API or not, propagates unchanged.
        /// </summary>
        public async Task<IEnumerable<object>> GetCheckoutStatus(Guid correlationId, int workspaceId, int[] projects, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.GetCheckoutStatus with workspaceId {WorkspaceId}",
                correlationId, workspaceId);

            try
            {
                var webApi = await ZentaBexWebApi;
                return await webApi.GetCheckoutStatus(workspaceId, projects, cancellationToken);
            }
            catch (ApiException apiEx)
            {
                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }

                if (apiEx.StatusCode == HttpStatusCode.NotFound)
                {
                    throw new NotSupportedException("Not supported", apiEx);
                }

                throw;
            }
        }

        /// <summary>
        /// Returns the server's verdict, or false on any failure other than 403. A false result can
        /// therefore also mean the check could not be carried out.
        /// </summary>
        public async Task<bool> CheckProjectUniqueness(Guid correlationId, int workspaceId, ProjectUniquenessDto projectUniqueness, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.CheckProjectUniqueness with workspaceId {WorkspaceId}",
                correlationId, workspaceId);
            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                string userKey = await UserKey;

                var result = await webApi.CheckProjectUniqueness(userKey, workspaceId, projectUniqueness, cancellationToken);

                Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.CheckProjectUniqueness with workspaceId {WorkspaceId} returned",
                    correlationId, workspaceId);

                return result;
            }
            catch (ApiException apiEx)
            {
                Logger.Error(apiEx, "[CorrelationId = {CorrelationId}] WebApiClient.CheckProjectUniqueness with workspaceId {WorkspaceId} had this error",
                    correlationId, workspaceId);

                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {CorrelationId}] WebApiClient.CheckProjectUniqueness with workspaceId {WorkspaceId} had this error",
                    correlationId, workspaceId);
            }

            return false;
        }

        /// <summary>
        /// status is forwarded as given. Returns true once the call completes and false for
        /// non-403, non-409 API errors and for non-API failures.
        /// </summary>
        public async Task<bool> UpdateProjectStatus(Guid correlationId, int databaseId, int projectId, string status, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information(
                "[CorrelationId = {CorrelationId}] WebApiClient.UpdateProjectStatus with workspaceId {databaseId}, projectId {projectId}",
                correlationId, databaseId, projectId);
            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                var userKey = await UserKey;

                await webApi.UpdateProjectStatus(userKey, databaseId, projectId, status, cancellationToken);

                Logger.Information(
                    "[CorrelationId = {CorrelationId}] WebApiClient.UpdateProjectStatus with workspaceId {databaseId}, projectId {projectId} returned",
                    correlationId, databaseId);

                return true;
            }
            catch (ApiException apiEx)
            {
                Logger.Error(apiEx,
                    "[CorrelationId = {CorrelationId}] WebApiClient.UpdateProjectStatus with workspaceId {databaseId}, projectId {projectId} had this error",
                    correlationId, databaseId);

                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }

                if (apiEx.StatusCode == HttpStatusCode.Conflict)
                {
                    // The conflict body is read as a loose dictionary so that the server's own
                    // "message" text can be passed on.
                    var content = apiEx.GetContentAs<Dictionary<string, object>>();
                    const string messageKey = "message";

                    // content is null-checked here because no entity test runs first, unlike in
                    // CheckOutProject.
                    if (content != null && content.ContainsKey(messageKey))
                        throw new Exception(content[messageKey].ToString());

                    // With no message in the body, the ApiException text is used, and the original
                    // exception is not attached.
                    throw new Exception(apiEx.Message);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex,
                    "[CorrelationId = {CorrelationId}] WebApiClient.UpdateProjectStatus with workspaceId {databaseId}, projectId {projectId} had this error",
                    correlationId, databaseId);
            }

            return false;
        }

        /// <summary>
        /// A 403 yields an empty list instead of an exception, so a caller without rights simply
        /// sees no workspaces. Every other failure is logged and rethrown.
        /// </summary>
        public async Task<List<WorkspaceDto>> GetWorkspaces(Guid correlationId, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.GetWorkspaces", correlationId);

            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                string userKey = await UserKey;
                List<WorkspaceDto> workspaces = await webApi.GetWorkspaces(userKey, cancellationToken);

                Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.GetWorkspaces returned", correlationId);
                return workspaces;
            }
            catch (ApiException apiEx)
            {
                Logger.Error(apiEx, "[CorrelationId = {CorrelationId}] WebApiClient.GetWorkspace had this error", correlationId);
                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    return new List<WorkspaceDto>();
                }

                throw;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {CorrelationId}] WebApiClient.GetWorkspace had this error", correlationId);
                throw;
            }
        }

        /// <summary>
        /// Follows the log-and-return-null pattern. A 403 throws, while any other failure is logged
        /// and yields null.
        /// </summary>
        public async Task<WorkspaceDto> GetWorkspace(Guid correlationId, int workspaceId, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.GetWorkspace with  workspaceId {WorkspaceId}", correlationId, workspaceId);
            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                string userKey = await UserKey;

                var workspace = await webApi.GetWorkspace(userKey, workspaceId, cancellationToken);
                Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.GetWorkspace with workspaceId {WorkspaceId} returned", correlationId, workspaceId);
                return workspace;
            }
            catch (ApiException apiEx)
            {
                Logger.Error(apiEx, "[CorrelationId = {CorrelationId}] WebApiClient.GetWorkspace with workspaceId {WorkspaceId} had this error", correlationId, workspaceId);

                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {CorrelationId}] WebApiClient.GetWorkspace with workspaceId {WorkspaceId} had this error", correlationId, workspaceId);
            }

            return null;
        }

        #region Table Library
        /// <summary>
        /// For an ApiException other than 403, the method returns false, so false can also come
        /// from a server error. Non-API failures are logged and rethrown.
        /// </summary>
        public async Task<bool> GetWorkspaceUdoLibraryLockStatus(Guid correlationId, int workspaceId, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.GetWorkspaceUdoLibraryLockStatus with  workspaceId {WorkspaceId}", correlationId, workspaceId);
            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                string userKey = await UserKey;

                bool result = await webApi.GetWorkspaceUdoLibraryLockStatus(userKey, workspaceId, cancellationToken);
                Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.GetWorkspaceUdoLibraryLockStatus with workspaceId {WorkspaceId} returned", correlationId, workspaceId);
                return result;
            }
            catch (ApiException apiEx)
            {
                Logger.Error(apiEx, "[CorrelationId = {CorrelationId}] WebApiClient.GetWorkspaceUdoLibraryLockStatus with workspaceId {WorkspaceId} had this error", correlationId, workspaceId);

                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {CorrelationId}] WebApiClient.GetWorkspaceUdoLibraryLockStatus with workspaceId {WorkspaceId} had this error", correlationId, workspaceId);
                throw;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Shorthand that takes the no-key branch of the overload below.
        /// </summary>
        public Task<CurrentUserDto> GetCurrentUser(Guid correlationId, CancellationToken cancellationToken = default(CancellationToken)) => GetCurrentUser(correlationId, null, cancellationToken);

        /// <summary>
        /// Reaches the proxy directly and never awaits UserKey. This is what lets the UserKey lazy
        /// call this method without waiting on itself.
        /// </summary>
        public async Task<CurrentUserDto> GetCurrentUser(Guid correlationId, string userKey, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.GetCurrentUser started", correlationId);

            try
            {
                CurrentUserDto user;
                // With a null or empty key, the server is asked who the caller is; otherwise, the
                // user is looked up by the given key.
                if (string.IsNullOrEmpty(userKey))
                {
                    user = await (await ZentaBexWebApi).GetCurrentUser(cancellationToken);
                }
                else
                {
                    user = await (await ZentaBexWebApi).GetCurrentUserWithKey(userKey, cancellationToken);
                }

                // If the proxy call yields null, reading user.UserId throws here, and that error
                // is logged and rethrown like any other failure.
                Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.GetCurrentUser returned userId {UserId}",
                    correlationId,
                    user.UserId);
                return user;
            }
            catch (Exception ex)
            {
                // No status code is converted here, so an ApiException, including a 403, reaches
                // the caller unchanged.
                Logger.Error(ex, "[CorrelationId = {CorrelationId}] WebApiClient.GetCurrentUser", correlationId);
                throw;
            }
        }

        /// <summary>
        /// The mapper methods log nothing. They only turn 403 into UnauthorizedAccessException and
        /// let every other failure propagate, including a key lookup failure wrapped in
        /// AggregateException.
        /// </summary>
        public async Task<int> CreateNewMeasureMapper(Guid correlationId, int databaseId, MeasureMapperDTO dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var webApi = await ZentaBexWebApi;
                // The proxy is awaited before the key, so a failed proxy build is reported before
                // any key lookup starts.
                return await webApi.PostMapper(await UserKey, databaseId, dto, cancellationToken);
            }
            catch (ApiException apiEx)
            {
                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }

                throw;
            }
        }

        public async Task<IEnumerable<MeasureMapperDTO>> GetMeasureMappers(Guid correlationId, int databaseId, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var webApi = await ZentaBexWebApi;
                // Returns the proxy's list as is, with no empty-list substitution on failure.
                return await webApi.GetMappers(await UserKey, databaseId, cancellationToken);
            }
            catch (ApiException apiEx)
            {
                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }

                throw;
            }
        }

        /// <summary>
        /// Returns true once the PUT completes. Every failure throws, so this method never returns
        /// false.
        /// </summary>
        public async Task<bool> UpdateMeasureMapper(Guid correlationId, int databaseId, int mapperId, MeasureMapperDTO dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var webApi = await ZentaBexWebApi;
                await webApi.PutMapper(await UserKey, databaseId, mapperId, dto, cancellationToken);
                return true;
            }
            catch (ApiException apiEx)
            {
                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }

                throw;
            }
        }

        /// <summary>
        /// Returns the proxy's result directly; a 403 throws and every other failure propagates
        /// unchanged.
        /// </summary>
        public async Task<MeasureMapperDTO> GetMeasureMapper(Guid correlationId, int databaseId, int mapperId, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var webApi = await ZentaBexWebApi;
                return await webApi.GetMapper(await UserKey, databaseId, mapperId, cancellationToken);
            }
            catch (ApiException apiEx)
            {
                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }

                throw;
            }
        }

        /// <summary>
        /// Follows the log-and-return-null pattern. Any failure other than 403 is logged and yields
        /// null.
        /// </summary>
        public async Task<BatchScriptDto> GetBatchScript(Guid correlationId, int databaseId, int scriptId, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.GetBatchScript with workspaceId {WorkspaceId} and scriptId {scriptId}", correlationId, databaseId, scriptId);
            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                string userKey = await UserKey;
                BatchScriptDto batchScript = await webApi.GetBatchScript(userKey, databaseId, scriptId, cancellationToken);
                Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.GetBatchScript with workspaceId {WorkspaceId} and scriptId {scriptId} returned", correlationId, databaseId, scriptId);
                return batchScript;
            }
            catch (ApiException apiEx)
            {
                Logger.Error(apiEx, "[CorrelationId = {CorrelationId}] WebApiClient.GetBatchScript with workspaceId {WorkspaceId} and scriptId {scriptId} had this error", correlationId, databaseId);

                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {CorrelationId}] WebApiClient.GetBatchScript with workspaceId {WorkspaceId} and scriptId {scriptId} had this error", correlationId, databaseId);
            }

            return null;
        }

        /// <summary>
        /// Any failure other than 403 is logged and yields false, so a check that could not be
        /// performed reads the same as "not cancelled".
        /// </summary>
        public async Task<bool> IsBatchJobCancelled(Guid correlationId, int databaseId, Guid batchJobId, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.IsBatchJobCancelled with workspaceId {WorkspaceId} and batchJobId {BatchJobId}", correlationId, databaseId, batchJobId);
            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                string userKey = await UserKey;
                bool isCancelled = await webApi.IsBatchJobCancelled(userKey, databaseId, batchJobId, cancellationToken);
                Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.IsBatchJobCancelled with workspaceId {WorkspaceId} and batchJobId {BatchJobId} returned",
                    correlationId, databaseId, batchJobId);
                return isCancelled;
            }
            catch (ApiException apiEx)
            {
                Logger.Error(apiEx, "[CorrelationId = {CorrelationId}] WebApiClient.IsBatchJobCancelled with workspaceId {WorkspaceId} and batchJobId {BatchJobId} had this error",
                    correlationId, databaseId, batchJobId);

                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {CorrelationId}] WebApiClient.IsBatchJobCancelled with workspaceId {WorkspaceId} and batchJobId {BatchJobId} had this error",
                    correlationId, databaseId, batchJobId);
            }

            return false;
        }

        /// <summary>
        /// exportListType is forwarded unchanged. There is no logging, a 403 is converted, and
        /// every other failure propagates.
        /// </summary>
        public async Task<IEnumerable<ExportListDTO>> GetExportedLists(Guid correlationId, int databaseId, string exportListType, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var webApi = await ZentaBexWebApi;
                return await webApi.GetExportedLists(await UserKey, databaseId, exportListType, cancellationToken);
            }
            catch (ApiException apiEx)
            {
                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }

                throw;
            }
        }

        /// <summary>
        /// Returns the int the server sends back for the new list. The error handling matches
        /// GetExportedLists.
        /// </summary>
        public async Task<int> PostExportedLists(Guid correlationId, int databaseId, NewExportListDTO exportedList, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var webApi = await ZentaBexWebApi;
                return await webApi.PostExportedLists(await UserKey, databaseId, exportedList, cancellationToken);
            }
            catch (ApiException apiEx)
            {
                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }

                throw;
            }
        }

        /// <summary>
        /// exportedList must be non-null, since its ListType and ListName are logged before the
        /// try. Success is not logged. Failures other than 403 are logged and yield false.
        /// </summary>
        public async Task<bool> UpdateExportedListData(Guid correlationId, int databaseId, UpdateExportListDataDTO exportedList, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.UpdateExportedListData with workspaceId {WorkspaceId}, export {ExportListType} list {ExportListName}",
                correlationId, databaseId, exportedList.ListType, exportedList.ListName);

            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                string userKey = await UserKey;
                await webApi.UpdateExportedListData(userKey, databaseId, exportedList, cancellationToken);

                return true;
            }
            catch (ApiException apiEx)
            {
                Logger.Error(apiEx, "[CorrelationId = {CorrelationId}] WebApiClient.UpdateExportedListData with workspaceId {workspaceId}, export {ExportListType} list {ExportListName} had this error",
                    correlationId, databaseId, exportedList.ListType, exportedList.ListName);

                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {CorrelationId}] WebApiClient.UpdateExportedListData with workspaceId {workspaceId}, export {ExportListType} list {ExportListName} had this error",
                    correlationId, databaseId, exportedList.ListType, exportedList.ListName);
            }

            return false;
        }

        /// <summary>
        /// Returns the server's verdict, or false on any failure other than 403, which mirrors
        /// CheckProjectUniqueness.
        /// </summary>
        public async Task<bool> CheckExportListUniqueness(Guid correlationId, int databaseId, ExportListUniquenessDto exportListUniqueness, CancellationToken cancellationToken = default(CancellationToken))
        {
            Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.CheckExportListUniqueness with workspaceId {WorkspaceId}",
                correlationId, databaseId);
            try
            {
                IZentaBexWebApi webApi = await ZentaBexWebApi;
                string userKey = await UserKey;

                var result = await webApi.CheckExportListUniqueness(userKey, databaseId, exportListUniqueness, cancellationToken);

                Logger.Information("[CorrelationId = {CorrelationId}] WebApiClient.CheckExportListUniqueness with workspaceId {WorkspaceId} returned",
                    correlationId, databaseId);

                return result;
            }
            catch (ApiException apiEx)
            {
                Logger.Error(apiEx, "[CorrelationId = {CorrelationId}] WebApiClient.CheckExportListUniqueness with workspaceId {WorkspaceId} had this error",
                    correlationId, databaseId);

                if (apiEx.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new UnauthorizedAccessException(unauthorizedMessage, apiEx);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {CorrelationId}] WebApiClient.CheckExportListUniqueness with workspaceId {WorkspaceId} had this error",
                    correlationId, databaseId);
            }
            return false;
        }
        #endregion

        #region WebApi Client
        /// <summary>
        /// The connection manager receives the external token and the key given to the constructor.
        /// A key still to be read from GET /currentuser is not awaited here: that read needs this
        /// proxy, so the key goes on each request instead.
        /// </summary>
        protected async Task<Tuple<IZentaBexWebApi, IAuthenticatedConnection>> GetZentaBexWebApi(string serverUri)
        {
            // The connection manager is read here for the first and only time per instance,
            // because this method runs inside the Lazy.
            IAuthenticatedConnection conn = ConnectionManager.GetConnection(serverUri, _externalToken, _givenUserKey);

            // The proxy is built over the connection's HttpClient, so whatever the connection
            // configured on that client applies to every request. Request and response bodies use
            // Newtonsoft.Json with camel-case property names.
            var api = RestService.For<IZentaBexWebApi>(conn.Client, new RefitSettings(new NewtonsoftJsonContentSerializer(
                new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                })));
            // The connection is kept as Item2 so that IsConnected can query it later.
            return Tuple.Create(api, conn);
        }
        #endregion WebApi Client

        /// <summary>
        /// Creates a scratch file in the temp folder that is removed automatically once its stream
        /// is disposed.
        /// </summary>
        FileStream CreateTempStream()
        {
            // Makes six attempts in all (retries 5 down to 0), each with a fresh random file name.
            // Errors from earlier attempts are swallowed, and the error from the last attempt is
            // rethrown.
            for (int retries = 5; retries >= 0; --retries)
            {
                var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                try
                {
                    // DeleteOnClose removes the file when the stream is disposed, and
                    // FileShare.None blocks other handles while it is open. The 64 KB buffer
                    // equals the 65536-character StreamWriter buffer used in PrepareProject.
                    return new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 64 * 1024, FileOptions.DeleteOnClose);
                }
                catch (Exception)
                {
                    if (retries <= 0) throw;
                }
            }
            throw new Exception("Cannot create temporary file");
        }

        /// <summary>
        /// Serializes the project to a temporary file rather than to memory and returns it as JSON
        /// stream content for PostProject and PutProject.
        /// </summary>
        HttpContent PrepareProject(ProjectDto project)
        {
            var ms = CreateTempStream();

            // leaveOpen is true, so closing the writers flushes the JSON into ms without closing
            // the stream, which must remain readable for the request.
            using (var sw = new StreamWriter(ms, Encoding.UTF8, 65536, true))
            using (var writer = new JsonTextWriter(sw))
            {
                var serializer = new JsonSerializer();
                serializer.Serialize(writer, project);
            }
            // Rewinds the stream so that StreamContent sends the body from its first byte; without
            // this, an empty body would be sent.
            ms.Seek(0, SeekOrigin.Begin);

            // StreamContent takes over the stream. Disposing the content disposes the stream,
            // which deletes the temporary file.
            var streamContent = new StreamContent(ms);
            // The header is "application/json" with the UTF-8 charset, matching the encoding the
            // StreamWriter used.
            streamContent.Headers.ContentType = new MediaTypeHeaderValue("application/json")
            {
                CharSet = Encoding.UTF8.WebName
            };

            return streamContent;
        }

        /// <summary>
        /// Created in the constructor and evaluated on first use by ZentaBexWebApi or IsConnected.
        /// It holds the proxy together with its connection.
        /// </summary>
        private Lazy<Task<Tuple<IZentaBexWebApi, IAuthenticatedConnection>>> _apiClient;
        /// <summary>
        /// When non-null, replaces the lazily built proxy and makes IsConnected return true without
        /// building the connection.
        /// </summary>
        private Task<IZentaBexWebApi> _apiClientOverride;
        /// <summary>
        /// Resolved once per instance, either from the constructor argument or from the
        /// current-user endpoint.
        /// </summary>
        private Lazy<Task<string>> _userKey;
        /// <summary>
        /// Stays null until ConnectionManager is first read or assigned.
        /// </summary>
        private IServerConnectionManager _connectionManager;
        private AuthenticationContext _authContext;
    }
}
