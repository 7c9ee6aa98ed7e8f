/*
 * Wraps calls to a remote web API behind one MEF-exported, shared SDK object that desktop code
 * uses for workspaces, projects, settings, batch scripts, measure mappers and exported lists. Most
 * public methods follow the same path: they make a new correlation id, log the call, build a
 * command-args object, ask the command factory for a command bound to the lazily built web API
 * client, run it under the connection policy, then log and return the result. The client is built
 * from SiteUrl on its first use, and building it also creates the Refit proxy in _apiClient. The
 * create and update project methods poll that proxy every five seconds for the outcome of a
 * server-side task. SiteUrl must therefore be set, and ConnectionManager imported, before the
 * first remote call; the constructors also handle the license certificate and choose between a
 * silent logger and a rolling file logger.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using ZentaBex.DesktopIntegration.WebApi.Sdk.Commands;
using ZentaBex.DesktopIntegration.WebApi.Sdk.ConnectionPolicies;
using Solrotec.Data.Net;
using Newtonsoft.Json.Serialization;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Polly;
using Refit;
using Serilog;
using Serilog.Events;
using Serilog.Sinks.RollingFile.Extension;
using LicenseManager;
using Newtonsoft.Json.Linq;
using ILogger = Serilog.ILogger;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk
{
    /// <summary>
    /// MEF exports a single shared instance per container under IZentaBexSdk. It builds that
    /// instance through the constructor marked ImportingConstructor and fills the imported
    /// ConnectionManager property after construction.
    /// </summary>
    [Export(typeof(IZentaBexSdk))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ZentaBexSdk : IZentaBexSdk
    {
        #region Private constant

        private const string DataServer = "DataServer";
        private const string Enterprise = "Enterprise";

        #endregion

        #region Private fields

        /// <summary>
        /// Chosen by GetLogger or supplied by the caller. Every method writes its correlation-id
        /// messages here, and the same logger is handed to each command and to the web API client.
        /// </summary>
        private ILogger _logger;
        /// <summary>
        /// Lazy, so the client is built on the first Value read rather than at construction.
        /// SiteUrl replaces the whole Lazy when the URL changes, so the next read builds a client
        /// for the new URL.
        /// </summary>
        private Lazy<IZentaBexWebApiClient> _zentaBexWebApiClient;
        private IZentaBexWebApiCommandFactory _zentaBexWebApiCommandFactory;
        private string _siteUrl;
        private string _token;
        private string _userKey;
        /// <summary>
        /// Built once per instance by BuildConnectionPolicy. Every command execution and every
        /// status poll in the methods below shares this one policy object.
        /// </summary>
        private readonly IConnectionPolicy _connectionPolicy;
        /// <summary>
        /// Static, so each new instance overwrites the one value shared by all instances of the
        /// class.
        /// </summary>
        private static LicenseManagerImpl _licenseManager;
        private IAriusCertificate _certificate = null;

        #endregion


        #region SDK client
        /// <summary>
        /// Refit proxy that the polling loops in CreateProject, UpdateProject and
        /// UpdateAndCheckInProject call directly. GetZentaBexWebApiClient assigns it as a side
        /// effect; the public ApiClient setter is the only other place in this class that gives it
        /// a value.
        /// </summary>
        private IZentaBexWebApi _apiClient;

        public IZentaBexWebApi ApiClient
        {
            get { return _apiClient; }
            set { _apiClient = value; }
        }
        #endregion



        #region Public properties

        /// <summary>
        /// Delegates with an empty token and user key. Those empty values are what
        /// GetZentaBexWebApi and the web API client later pass on when they open connections.
        /// </summary>
        [ImportingConstructor]
        public ZentaBexSdk(ILicenseService licenseService)
            : this(string.Empty, string.Empty, licenseService)
        {

        }

        /// <summary>
        /// MEF sets this after construction, so it is null inside the constructors. It is first
        /// read when the lazy client factory runs, both through GetZentaBexWebApi and as the
        /// ConnectionManager handed to the new client.
        /// </summary>
        [Import]
        public IServerConnectionManager ConnectionManager { get; set; }

        public ZentaBexSdk(string token, string userKey, ILicenseService licenseService)
        {
            // Each instance builds a new license manager. It uses a certificate store under the
            // configuration directory and the ARIUS_LICENSE_SERVER environment variable, which
            // GetEnvironmentVariable returns as null when the variable is not set.
            _licenseManager = new LicenseManagerImpl(new AppDataCertificateStore(Utilities.ConfigurationDir),
                Environment.GetEnvironmentVariable("ARIUS_LICENSE_SERVER"))
            {
                AriusVersion = Belnevan.Client.Common.Version.GetAriusBusinessVersion()
            };

            // The callback given here returns null on every call. The certificate obtained is kept
            // in _certificate and handed to the license service just below.
            _certificate = _licenseManager.GetCertificate((lm, oldCert) => null, false);

            // A null license service skips the certificate update, and in GetLogger it also
            // selects the logger with no sinks.
            if (licenseService != null)
                licenseService.UpdateCertificate(_certificate);

            _token = token;
            _userKey = userKey;
            _logger = GetLogger(licenseService);

            // The lambda reads _siteUrl when Value is first read, not now. With this constructor
            // _siteUrl is still null, so a call made before SiteUrl is set makes
            // GetZentaBexWebApiClient throw ArgumentException. Lazy<T> in its default mode caches
            // that exception, so later calls rethrow it until SiteUrl is set to a different value
            // and the Lazy is replaced.
            _zentaBexWebApiClient = new Lazy<IZentaBexWebApiClient>(() => GetZentaBexWebApiClient(_siteUrl, _logger));
            // The only place in the shown code where the command factory gets a default value. The
            // logger-and-client constructor leaves it for the caller to assign.
            _zentaBexWebApiCommandFactory = new ZentaBexWebApiCommandFactory();
            _connectionPolicy = BuildConnectionPolicy();
        }

        /// <summary>
        /// Builds the Refit proxy over the HttpClient of the connection that ConnectionManager
        /// returns for this URI, token and user key. JSON bodies use camel-case property names, so
        /// a DTO property ProjectId is written and read as projectId.
        /// </summary>
        private IZentaBexWebApi GetZentaBexWebApi(string serverUri)
        {
            var refitSettings = new RefitSettings(new NewtonsoftJsonContentSerializer(
                new Newtonsoft.Json.JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                }));

            // ConnectionManager must already have been imported when this runs. The connection is
            // requested each time this method runs, which happens once per Lazy that reaches its
            // factory.
            return RestService.For<IZentaBexWebApi>(ConnectionManager.GetConnection(serverUri, _token, _userKey).Client, refitSettings);
        }


        /// <summary>
        /// Constructor that takes a ready-made client and logger. It creates no command factory,
        /// reads no license, and leaves _apiClient unset because the supplied client bypasses
        /// GetZentaBexWebApiClient. ZentaBexWebApiCommandFactory must be assigned
        /// before any command-based method is called.
        /// </summary>
        public ZentaBexSdk(ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            // Keeps the caller's logger as it is; GetLogger and its license checks are not run on
            // this path.
            _logger = logger;
            // Wraps the supplied instance so that every method reaches it through the same Value
            // path. Setting a different SiteUrl later replaces it with a client built by
            // GetZentaBexWebApiClient.
            _zentaBexWebApiClient = new Lazy<IZentaBexWebApiClient>(() => zentaBexWebApiClient);
            _connectionPolicy = BuildConnectionPolicy();
        }

        /// <summary>
        /// Called from both constructors, and its result is stored in the readonly
        /// _connectionPolicy. Every call returns a new RetryConnectionPolicy built with a null
        /// argument.
        /// </summary>
        protected IConnectionPolicy BuildConnectionPolicy()
        {
            return new RetryConnectionPolicy(null);
        }

        /// <summary>
        /// Chooses the sink by license. With no license service, or with one that holds neither the
        /// analysis service license nor the Tod license, the logger has no sinks and every event is
        /// dropped. For example, a service that holds only the Tod license makes the second clause
        /// false, so the file logger is chosen.
        /// </summary>
        protected ILogger GetLogger(ILicenseService licenseService)
        {
            ILogger logger = null;
            if (licenseService == null || !licenseService.HasAnalysisServiceLicense() && !licenseService.HasTodLicense())
            {
                logger = new LoggerConfiguration().CreateLogger();
            }
            else
            {
                // The file name and output template come from app settings, and the file lives
                // under Utilities.ConfigurationDir. If the LoggingFileName key is missing,
                // Path.Combine receives null and throws ArgumentNullException out of the
                // constructor.
                var loggingFileName = ConfigurationManager.AppSettings["LoggingFileName"];
                var loggingFullPath = Path.Combine(Utilities.ConfigurationDir, loggingFileName);
                var outputTemplate = ConfigurationManager.AppSettings["LoggingOutputTemplate"];
                // Writes to a size-based rolling file, passing Debug as the event level and the
                // configured output template.
                logger = new LoggerConfiguration()
                         .WriteTo.SizeRollingFile(loggingFullPath, null, LogEventLevel.Debug, outputTemplate)
                         .CreateLogger();
            }
            return logger;
        }

        /// <summary>
        /// Value factory behind the Lazy. It throws ArgumentException for a null, empty or
        /// whitespace URL, before any connection is requested.
        /// </summary>
        protected IZentaBexWebApiClient GetZentaBexWebApiClient(string siteUrl, ILogger logger)
        {
            if (string.IsNullOrWhiteSpace(siteUrl))
            {
                throw new ArgumentException("Enterprise url is not set up");
            }

            // Sets _apiClient as a side effect. The polling loops in UpdateProject and
            // UpdateAndCheckInProject call _apiClient directly. They rely on
            // _zentaBexWebApiClient.Value having been read just before, when the update
            // command was built.
            _apiClient = GetZentaBexWebApi(_siteUrl);

            // The client is built from the same token and user key as the proxy above and shares
            // this instance's ConnectionManager. Commands and polling therefore reach the server
            // through the same connection source.
            return new ZentaBexWebApiClient(siteUrl, logger, _token, _userKey)
            {
                ConnectionManager = ConnectionManager
            };
        }

        /// <summary>
        /// Source of the command for most public methods. Replacing it changes which commands are
        /// built on the next call; calls already running keep the command they were given.
        /// </summary>
        public IZentaBexWebApiCommandFactory ZentaBexWebApiCommandFactory
        {
            get { return _zentaBexWebApiCommandFactory; }
            set { _zentaBexWebApiCommandFactory = value; }
        }

        /// <summary>
        /// Setting an equal value keeps the current Lazy and any client it has already built. A
        /// different value, null included, drops that client, and the next Value read builds a new
        /// one; a null or blank URL makes that read throw.
        /// </summary>
        public string SiteUrl
        {
            get { return _siteUrl; }
            set
            {
                if(_siteUrl != value)
                {
                    _siteUrl = value;
                    // This new factory also reads _siteUrl when it runs, so it uses whatever URL
                    // is current at the first Value read, not necessarily the value assigned here.
                    _zentaBexWebApiClient = new Lazy<IZentaBexWebApiClient>(() => GetZentaBexWebApiClient(_siteUrl, _logger));
                }
            }
        }

        public IConnectionPolicy ConnectionPolicy { set; get; }

        #endregion

        #region Public methods

        /// <summary>
        /// Each call gets its own correlation id. The id appears in every log line of the call and
        /// travels in the command args, so the command's own logging can be matched to these lines.
        /// </summary>
        public async Task<TodFactDatabaseDto> GetTodFactDatabase(int todFactDatabaseId, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] GetTodFactDatabase with TodFactDatabaseId {TodFactDatabaseId}", correlationId, todFactDatabaseId);

            var getCommandArgs = new GetTodFactDatabaseCommandArgs
            {
                CorrelationId = correlationId,
                TodFactDatabaseId = todFactDatabaseId
            };

            // Reading _zentaBexWebApiClient.Value here builds the client and _apiClient on first
            // use, and it throws if SiteUrl was never set. ExecuteWithPolicy runs the command
            // under _connectionPolicy with the caller's cancellation token.
            var result = await ZentaBexWebApiCommandFactory
                .GetTodFactDatabaseCommand(getCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            // A null result is only logged; it is returned to the caller unchanged, with no
            // exception and no retry here.
            if (result == null)
            {
                _logger.Information("[CorrelationId = {CorrelationId}] GetTodFactDatabase returned NULL", correlationId);
            }
            else
            {
                _logger.Information("[CorrelationId = {CorrelationId}] GetTodFactDatabase returned the todFactDatabaseDto", correlationId);
            }

            return result;
        }

        /// <summary>
        /// All three ids and the dimensions go into the command args. The boolean the command
        /// returns is logged and passed back as it is.
        /// </summary>
        public async Task<bool> CreateSegmentDimensions(int workspaceId, int projectId, int segmentId, DimensionValuesDto dimensions, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] CreateSegmentDimensions with WorkspaceId {WorkspaceId}, ProjectId {ProjectId}, SegmentId {SegmentId}",
                correlationId, workspaceId, projectId, segmentId);

            var createSegmentDimensionsCommandArgs = new CreateSegmentDimensionsCommandArgs
            {
                CorrelationId = correlationId,
                WorkspaceId = workspaceId,
                ProjectId = projectId,
                SegmentId = segmentId,
                Data = dimensions
            };

            var result = await ZentaBexWebApiCommandFactory
                .GetCreateSegmentDimensionsCommand(createSegmentDimensionsCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            _logger.Information("[CorrelationId = {CorrelationId}] CreateSegmentDimensions returned {Ret}", correlationId, result);

            return result;
        }

        /// <summary>
        /// The nullable version is passed on unchanged; this method does not replace a null with
        /// any default.
        /// </summary>
        public async Task<WorkspaceUdoDefinitionsDto> GetWorkspaceUdoDefinitions(int workspaceId, int? version, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] GetWorkspaceUdoDefinitions with WorkspaceId {WorkspaceId}", correlationId, workspaceId);

            var getCommandArgs = new GetWorkspaceUdoDefinitionsCommandArgs
            {
                CorrelationId = correlationId,
                WorkspaceId = workspaceId,
                Version = version
            };

            var result = await ZentaBexWebApiCommandFactory
                .GetGetWorkspaceUdoDefinitionsCommand(getCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            if (result == null)
            {
                _logger.Information("[CorrelationId = {CorrelationId}] GetGetWorkspaceUdoDefinitionsCommand returned NULL", correlationId);
            }
            else
            {
                _logger.Information("[CorrelationId = {CorrelationId}] GetGetWorkspaceUdoDefinitionsCommand returned", correlationId);
            }

            return result;
        }

        /// <summary>
        /// The udo definitions object is passed into the command args as it is, and the returned
        /// table library version is what the caller receives.
        /// </summary>
        public async Task<TableLibraryVersionDto> SetWorkspaceUdoDefinitions(int workspaceId, WorkspaceUdoDefinitionsDto udoDefinitions, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] SetWorkspaceUdoDefinitions with WorkspaceId {WorkspaceId}", correlationId, workspaceId);

            var setSetWorkspaceUdoDefinitionsCommandArgs = new SetWorkspaceUdoDefinitionsCommandArgs
            {
                CorrelationId = correlationId,
                WorkspaceId = workspaceId,
                UdoDefinitions = udoDefinitions
            };

            var result = await ZentaBexWebApiCommandFactory
                .GetSetWorkspaceUdoDefinitionsCommand(setSetWorkspaceUdoDefinitionsCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            if (result == null)
            {
                _logger.Information("[CorrelationId = {CorrelationId}] SetWorkspaceUdoDefinitions returned NULL", correlationId);
            }
            else
            {
                // Version is read only on the non-null branch, so a null result never reaches this
                // property access.
                _logger.Information("[CorrelationId = {CorrelationId}] SetWorkspaceUdoDefinitions returned TableLibraryVersion {TableLibraryVersion}",
                    correlationId, result.Version);
            }

            return result;
        }

        /// <summary>
        /// Creation is asynchronous on the server, like an update: the command returns a task id,
        /// and the "create" task's outcome carries the new project id and segment ids. Any failure
        /// is logged and gives null.
        /// </summary>
        public async Task<CreatedProjectDto> CreateProject(ProjectDto project, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            // project must not be null. WorkspaceId is read here, outside the try, so a null
            // project throws NullReferenceException to the caller instead of producing null.
            _logger.Information("[CorrelationId = {CorrelationId}] CreateProject with WorkspaceId {WorkspaceId}", correlationId, project.WorkspaceId);

            var createCommandArgs = new CreateProjectCommandArgs
            {
                CorrelationId = correlationId,
                ProjectDto = project
            };

            // Reading Value here also sets _apiClient on first use, before the polling loop below
            // calls it.
            var createCommand = ZentaBexWebApiCommandFactory
                .GetCreateProjectCommand(createCommandArgs, _logger, _zentaBexWebApiClient.Value);

            try
            {
                // The command answers with the server task id that each status request below asks
                // about.
                var taskId = await createCommand.ExecuteWithPolicy(_connectionPolicy, cts);
                object result;
                // Polls until the server answers with something non-null. Each pass first waits 5
                // seconds, then asks for the "create" task under the same connection policy. An
                // answer on the third pass, for example, means at least 15 seconds of waiting plus
                // request time.
                do
                {
                    await Task.Delay(5000); // as in UpdateProject

                    result = await _connectionPolicy.Policy.ExecuteAsync(async () =>
                    {
                        return await _apiClient.GetAsyncProject(_userKey, project.WorkspaceId, "create", taskId, cts);
                    });
                }
                while (result == null);

                // A failed task answers false, which gives null.
                var ret = (result as JObject)?.ToObject<CreatedProjectDto>();
                _logger.Information("[CorrelationId = {CorrelationId}] CreateProject returned ProjectId {ProjectId}", correlationId, ret?.ProjectId);

                return ret;
            }
            catch (Exception ex)
            {
                // Every exception from the command, the polling or the conversion ends here, an
                // OperationCanceledException included. It is logged under the correlation id and
                // gives null.
                _logger.Error(ex, $"[CorrelationId = {correlationId}] CreateProject failed.");
                return null;
            }
        }

        /// <summary>
        /// Passes workspace and project ids into the command args, and logs the ProjectId of a
        /// non-null result.
        /// </summary>
        public async Task<ProjectDto> GetProject(int workspaceId, int projectId, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] GetProject with WorkspaceId {WorkspaceId}, ProjectId {ProjectId}", correlationId, workspaceId, projectId);

            var getCommandArgs = new GetProjectCommandArgs
            {
                CorrelationId = correlationId,
                WorkspaceId = workspaceId,
                ProjectId = projectId
            };

            var result = await ZentaBexWebApiCommandFactory
                .GetGetProjectCommand(getCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            if (result == null)
            {
                _logger.Information("[CorrelationId = {CorrelationId}] GetProject returned NULL", correlationId);
            }
            else
            {
                _logger.Information("[CorrelationId = {CorrelationId}] GetProject returned ProjectId {ProjectId}", correlationId, result.ProjectId);
            }

            return result;
        }

        /// <summary>
        /// Reports the server's verdict on the "update" task. Any exception from the command, the
        /// polling or the cast is logged and gives false, so a false result can mean either a
        /// failed update or an error.
        /// </summary>
        public async Task<bool> UpdateProject(ProjectDto project, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] UpdateProject with WorkspaceId {WorkspaceId}, ProjectId {ProjectId}", correlationId, project.WorkspaceId, project.ProjectId);

            var updateCommandArgs = new UpdateProjectCommandArgs
            {
                CorrelationId = correlationId,
                ProjectDto = project
            };

            // Reading Value here sets _apiClient on first use, which the loop below needs.
            var updateCommand = ZentaBexWebApiCommandFactory
                .GetUpdateProjectCommand(updateCommandArgs, _logger, _zentaBexWebApiClient.Value);

            try
            {
                var taskId = await updateCommand.ExecuteWithPolicy(_connectionPolicy, cts);
                object result;
                // Polls the "update" task every 5 seconds until the answer is non-null. A null
                // answer simply means another pass.
                do
                {
                    await Task.Delay(5000); //delay for 5 seconds to give it some time on identifying the queued task in case it's new

                    result = await _connectionPolicy.Policy.ExecuteAsync(async () =>
                    {
                        return await _apiClient.GetAsyncProject(_userKey, project.WorkspaceId, "update", taskId, cts);
                    });
                }
                while (result == null);

                // Unboxing throws InvalidCastException for any answer that is not a boxed bool,
                // such as a JObject. The catch below turns that into false.
                var ret = (bool)result;
                _logger.Information("[CorrelationId = {CorrelationId}] UpdateProject returned {Ret}", correlationId, ret);

                return ret;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"[CorrelationId = {correlationId}] UpdateProject failed.");
                return false;
            }
        }

        /// <summary>
        /// databaseId goes into the command args but not into the opening log message. The result
        /// is logged through the Ret property.
        /// </summary>
        public async Task<SettingsDto> GetSettings(int workspaceId, int databaseId, int projectId, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] GetSettings with WorkspaceId {WorkspaceId}, ProjectId {ProjectId}", correlationId, workspaceId, projectId);

            var getSettingsCommandArgs = new GetSettingsCommandArgs
            {
                CorrelationId = correlationId,
                WorkspaceId = workspaceId,
                DatabaseId = databaseId,
                ProjectId = projectId
            };

            var result = await ZentaBexWebApiCommandFactory
                .GetGetSettingsCommand(getSettingsCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            _logger.Information("[CorrelationId = {CorrelationId}] GetSettings returned {Ret}", correlationId, result);

            return result;
        }

        public async Task<ProjectInfoDto> GetProjectInfo(int databaseId, int projectId, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            // The message is built by string interpolation, so the values become part of the text
            // rather than separate structured Serilog properties. The result is rendered with
            // ToString.
            _logger.Information($"[CorrelationId = {correlationId}] GetProjectInfo with dabaseId {databaseId}, projectId: {projectId}");

            var getProjectInfoCommandArgs = new GetProjectInfoCommandArgs
            {
                CorrelationId = correlationId,
                DatabaseId = databaseId,
                ProjectId = projectId
            };

            var result = await ZentaBexWebApiCommandFactory
                .GetGetProjectInfoCommand(getProjectInfoCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            _logger.Information($"[CorrelationId = {correlationId}] GetProjectInfo returned {result}");
            return result;
        }

        /// <summary>
        /// Makes a new correlation id and hands everything to the overload below.
        /// </summary>
        public async Task<bool> CheckInProject(int workspaceId, int projectId, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            return await CheckInProject(correlationId, workspaceId, projectId, cts);
        }

        /// <summary>
        /// Takes the correlation id from the caller. A check-in done inside UpdateAndCheckInProject
        /// is therefore logged under the same id as its update.
        /// </summary>
        public async Task<bool> CheckInProject(Guid correlationId, int workspaceId, int projectId, CancellationToken cts = new CancellationToken())
        {
            _logger.Information("[CorrelationId = {CorrelationId}] CheckInProject with WorkspaceId {WorkspaceId}, ProjectId {ProjectId}", correlationId, workspaceId, projectId);

            var checkInCommandArgs = new CheckInProjectCommandArgs
            {
                CorrelationId = correlationId,
                WorkspaceId = workspaceId,
                ProjectId = projectId
            };

            var result = await ZentaBexWebApiCommandFactory
                .GetCheckInProjectCommand(checkInCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            _logger.Information("[CorrelationId = {CorrelationId}] CheckInProject returned {Ret}", correlationId, result);

            return result;
        }

        /// <summary>
        /// Returns the command's boolean as it is after logging it. Nothing is retried here beyond
        /// what the connection policy does.
        /// </summary>
        public async Task<bool> CheckOutProject(int workspaceId, int projectId, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] CheckOutProject with WorkspaceId {WorkspaceId}, ProjectId {ProjectId}", correlationId, workspaceId, projectId);

            var checkOutCommandArgs = new CheckOutProjectCommandArgs
            {
                CorrelationId = correlationId,
                WorkspaceId = workspaceId,
                ProjectId = projectId
            };

            var result = await ZentaBexWebApiCommandFactory
                .GetCheckOutProjectCommand(checkOutCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            _logger.Information("[CorrelationId = {CorrelationId}] CheckOutProject returned {Ret}", correlationId, result);

            return result;
        }

        /// <summary>
        /// Runs the update first and checks the project in only when the update task reports true.
        /// Unlike UpdateProject there is no try/catch, so exceptions from the command, the polling
        /// or the check-in reach the caller.
        /// </summary>
        public async Task<bool> UpdateAndCheckInProject(ProjectDto project, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] UpdateAndCheckInProject with WorkspaceId {WorkspaceId}, ProjectId {ProjectId}",
                correlationId, project.WorkspaceId, project.ProjectId);

            // Update the project first
            _logger.Information("[CorrelationId = {CorrelationId}] UpdateAndCheckInProject calling updateProjectCommand", correlationId);

            var updateCommandArgs = new UpdateProjectCommandArgs
            {
                CorrelationId = correlationId,
                ProjectDto = project
            };

            // Reading Value here builds _apiClient on first use, and the polling loop depends on
            // it.
            var apiTask = ZentaBexWebApiCommandFactory
                .GetUpdateProjectCommand(updateCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            var taskId = await apiTask;

            // loop until the save is successful
            object result;
            // Same polling as in UpdateProject: wait 5 seconds, ask for the "update" task, and
            // repeat while the answer is null.
            do
            {
                await Task.Delay(5000); //delay for 5 seconds to give it some time on identifying the queued task in case it's new

                result = await _connectionPolicy.Policy.ExecuteAsync(async () =>
                {
                    return await _apiClient.GetAsyncProject(_userKey, project.WorkspaceId, "update", taskId, cts);
                });
            }
            while (result == null);

            // The as-cast turns any non-bool answer into false instead of throwing. A JObject
            // answer, for example, gives false and the method returns before any check-in.
            var ret = (result as bool?) ?? false;

            _logger.Information($"[CorrelationId = {correlationId}] UpdateProject returned {ret}");

            if (!ret)
                return false;

            // Then check it in
            _logger.Information("[CorrelationId = {CorrelationId}] UpdateAndCheckInProject calling CheckInProject", correlationId);
            // Passes the same correlation id and no token, so the check-in runs with the default
            // CancellationToken rather than cts.
            var checkedIn = await this.CheckInProject(correlationId, project.WorkspaceId, project.ProjectId);
            _logger.Information("[CorrelationId = {CorrelationId}] CheckInProject returned {Ret}", correlationId, checkedIn);
            return checkedIn;
        }

        /// <summary>
        /// Returns the command's boolean after logging it under the Ret property.
        /// </summary>
        public async Task<bool> UndoCheckOutProject(int workspaceId, int projectId, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] UndoCheckOutProject with WorkspaceId {WorkspaceId}, ProjectId {ProjectId}",
                correlationId, workspaceId, projectId);

            var undoCheckOutCommandArgs = new UndoCheckOutProjectCommandArgs
            {
                CorrelationId = correlationId,
                WorkspaceId = workspaceId,
                ProjectId = projectId
            };

            var ret = await ZentaBexWebApiCommandFactory
                .GetUndoCheckOutProjectCommand(undoCheckOutCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            _logger.Information("[CorrelationId = {CorrelationId}] UndoCheckOutProject returned {Ret}", correlationId, ret);

            return ret;
        }

        /// <summary>
        /// The uniqueness data goes into the command args unchanged, and the server's boolean
        /// answer is returned as it is.
        /// </summary>
        public async Task<bool> CheckProjectUniqueness(int workspaceId, ProjectUniquenessDto projectUniqueness, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] CheckProjectUniqueness with WorkspaceId {WorkspaceId}", correlationId, workspaceId);

            var checkProjectUniquenessCommandArgs = new CheckProjectUniquenessCommandArgs
            {
                CorrelationId = correlationId,
                WorkspaceId = workspaceId,
                ProjectUniqueness = projectUniqueness
            };

            var result = await ZentaBexWebApiCommandFactory
                .GetCheckProjectUniquenessCommand(checkProjectUniquenessCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            _logger.Information("[CorrelationId = {CorrelationId}] CheckProjectUniqueness returned {Ret}", correlationId, result);

            return result;
        }

        /// <summary>
        /// Not async: it calls the client directly and returns the client's task, with no command,
        /// no connection policy and no log lines. The correlation id reaches only the client call.
        /// </summary>
        public Task<IEnumerable<object>> GetCheckoutStatus(int workspaceId, int[] projects, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();

            return _zentaBexWebApiClient.Value.GetCheckoutStatus(correlationId, workspaceId, projects, cts);
        }

        /// <summary>
        /// The status string is passed into the command args unchanged; this method applies no
        /// checks to it.
        /// </summary>
        public async Task<bool> UpdateProjectStatus(int workspaceId, int projectId, string status, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] UpdateProjectStatus with WorkspaceId {WorkspaceId}, projectId {projectId}", correlationId, workspaceId, projectId);

            var updateProjectStatusCommandArgs = new UpdateProjectStatusCommandArgs
            {
                CorrelationId = correlationId,
                WorkspaceId = workspaceId,
                ProjectId = projectId,
                Status = status
            };

            var result = await ZentaBexWebApiCommandFactory
                .GetUpdateProjectStatusCommand(updateProjectStatusCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            _logger.Information("[CorrelationId = {CorrelationId}] UpdateProjectStatus returned {Ret}", correlationId, result);

            return result;
        }

        /// <summary>
        /// Only null versus non-null is logged; the number of workspaces is not counted.
        /// </summary>
        public async Task<IEnumerable<WorkspaceDto>> GetWorkspaces(CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] GetWorkspaces", correlationId);

            var getCommandArgs = new GetWorkspacesCommandArgs
            {
                CorrelationId = correlationId
            };

            var result = await ZentaBexWebApiCommandFactory
                .GetWorkspacesCommand(getCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            if (result == null)
            {
                _logger.Information("[CorrelationId = {CorrelationId}] GetWorkspaces returned NULL", correlationId);
            }
            else
            {
                _logger.Information("[CorrelationId = {CorrelationId}] GetWorkspaces returned a list of workspaces", correlationId);
            }

            return result;
        }

        /// <summary>
        /// A null result is logged and returned without an exception.
        /// </summary>
        public async Task<WorkspaceDto> GetWorkspace(int workspaceId, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] GetWorkspace with WorkspaceId {WorkspaceId}", correlationId, workspaceId);

            var getCommandArgs = new GetWorkspaceCommandArgs
            {
                CorrelationId = correlationId,
                WorkspaceId = workspaceId
            };

            var result = await ZentaBexWebApiCommandFactory
                .GetWorkspaceCommand(getCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            if (result == null)
            {
                _logger.Information("[CorrelationId = {CorrelationId}] GetWorkspace returned NULL", correlationId);
            }
            else
            {
                _logger.Information("[CorrelationId = {CorrelationId}] GetWorkspace returned the workspaceDto", correlationId);
            }

            return result;
        }

        /// <summary>
        /// Returns the lock status boolean from the command after logging it.
        /// </summary>
        public async Task<bool> GetWorkspaceUdoLibraryLockStatus(int workspaceId, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] GetWorkspaceUdoLibraryLockStatus with WorkspaceId {WorkspaceId}", correlationId, workspaceId);

            var getCommandArgs = new GetWorkspaceUdoLibraryLockStatusCommandArgs
            {
                CorrelationId = correlationId,
                WorkspaceId = workspaceId
            };

            var result = await ZentaBexWebApiCommandFactory
                .GetWorkspaceUdoLibraryLockStatusCommand(getCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            _logger.Information("[CorrelationId = {CorrelationId}] GetWorkspaceUdoLibraryLockStatus returned {Ret}", correlationId, result);
            return result;
        }

        /// <summary>
        /// The UserId of a non-null result is logged; a null result is returned as it is.
        /// </summary>
        public async Task<CurrentUserDto> GetCurrentUser(CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] GetCurrentUser", correlationId);

            var getCommandArgs = new GetCurrentUserCommandArgs
            {
                CorrelationId = correlationId
            };

            var result = await ZentaBexWebApiCommandFactory
                .GetCurrentUserCommand(getCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            if (result == null)
            {
                _logger.Information("[CorrelationId = {CorrelationId}] GetCurrentUser returned NULL", correlationId);
            }
            else
            {
                _logger.Information("[CorrelationId = {CorrelationId}] GetCurrentUser returned the current user {UserId}",
                    correlationId, result.UserId);
            }

            return result;
        }

        /// <summary>
        /// This method and the three measure-mapper methods after it call the client directly. They
        /// use neither the command factory nor the connection policy.
        /// </summary>
        public async Task<int> CreateNewMeasureMapper(int databaseId, MeasureMapperDTO dto, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] CreateNewMeasureMapper with DatabaseId {databaseId}", correlationId, databaseId);
            var mapperId = await _zentaBexWebApiClient.Value.CreateNewMeasureMapper(correlationId, databaseId, dto, cts);
            _logger.Information("[CorrelationId = {CorrelationId}] CreateNewMeasureMapper returned MapperId {mapperId}", correlationId, mapperId);
            return mapperId;
        }

        public async Task<IEnumerable<MeasureMapperDTO>> GetMeasureMappers(int databaseId, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] GetMeasureMappers with DatabaseId {databaseId}", correlationId, databaseId);
            var mapperList = await _zentaBexWebApiClient.Value.GetMeasureMappers(correlationId, databaseId, cts);
            if (mapperList == null)
            {
                _logger.Information("[CorrelationId = {CorrelationId}] GetMeasureMappers returned NULL", correlationId);
            }
            else
            {
                // Count() walks the sequence once just to put its size in the log line.
                var itemCount = mapperList.Count();
                _logger.Information("[CorrelationId = {CorrelationId}] GetMeasureMappers returned {itemCount} mappers", correlationId, itemCount);
            }

            return mapperList;
        }

        /// <summary>
        /// Only the start of the call is logged; success shows up only as the returned task
        /// completing without an exception.
        /// </summary>
        public async Task UpdateMeasureMapper(int databaseId, int mapperId, MeasureMapperDTO dto, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] UpdateMeasureMapper with DatabaseId {databaseId} and MapperId {mapperId}", correlationId, databaseId, mapperId);
            await _zentaBexWebApiClient.Value.UpdateMeasureMapper(correlationId, databaseId, mapperId, dto, cts);
        }

        /// <summary>
        /// Returns the client's result directly, with no logging of what came back.
        /// </summary>
        public async Task<MeasureMapperDTO> GetMeasureMapper(int databaseId, int mapperId, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] GetMeasureMapper with DatabaseId {databaseId} and MapperId {mapperId}", correlationId, databaseId, mapperId);
            return await _zentaBexWebApiClient.Value.GetMeasureMapper(correlationId, databaseId, mapperId, cts);
        }

        /// <summary>
        /// batchScriptId goes into the command args as ScriptId, and a non-null result's
        /// BatchScriptId is logged.
        /// </summary>
        public async Task<BatchScriptDto> GetBatchScript(int workspaceId, int batchScriptId, CancellationToken cts = default(CancellationToken))
        {
            var correlationId = Guid.NewGuid();
            _logger.Information(
                "[CorrelationId = {CorrelationId}] GetBatchScript with WorkspaceId {WorkspaceId}, ProjectId {ScriptId}",
                correlationId, workspaceId, batchScriptId);

            var getCommandArgs = new GetBatchScriptCommandArgs
            {
                CorrelationId = correlationId,
                WorkspaceId = workspaceId,
                ScriptId = batchScriptId
            };

            var result = await ZentaBexWebApiCommandFactory
                .GetGetBatchScriptCommand(getCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            if (result == null)
            {
                _logger.Information(
                    "[CorrelationId = {CorrelationId}] GetBatchScript returned NULL", correlationId);
            }
            else
            {
                _logger.Information(
                    "[CorrelationId = {CorrelationId}] GetBatchScript returned BatchScriptId {BatchScriptId}",
                    correlationId, result.BatchScriptId);
            }

            return result;
        }

        /// <summary>
        /// Logs only the start of the call; the command's boolean is returned without a closing log
        /// line.
        /// </summary>
        public async Task<bool> IsBatchJobCancelled(int databaseId, Guid batchJobId, CancellationToken cts = default(CancellationToken))
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] IsBatchJobCancelled with BatchJobId {BatchJobId}",
                correlationId, batchJobId);
            var getCommandArgs = new IsBatchJobCancelledCommandArgs()
            {
                CorrelationId = correlationId,
                DatabaseId = databaseId,
                BatchJobId = batchJobId
            };

            return await ZentaBexWebApiCommandFactory
                .GetIsBatchJobCancelledCommand(getCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);
        }

        /// <summary>
        /// exportListType is passed as ListType unchanged and does not appear in the opening log
        /// line.
        /// </summary>
        public async Task<IEnumerable<ExportListDTO>> GetExportedLists(int databaseId, string exportListType, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] GetExportedLists", correlationId);

            var getCommandArgs = new GetExportedListsCommandArgs
            {
                CorrelationId = correlationId,
                DatabaseId = databaseId,
                ListType = exportListType
            };

            var result = await ZentaBexWebApiCommandFactory
                .GetGetExportedListsCommand(getCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            if (result == null)
            {
                _logger.Information("[CorrelationId = {CorrelationId}] GetExportedLists returned NULL", correlationId);
            }
            else
            {
                _logger.Information("[CorrelationId = {CorrelationId}] GetExportedLists returned a list of exported lists", correlationId);
            }

            return result;
        }

        /// <summary>
        /// Returns the integer the command yields, after logging it under the Ret property.
        /// </summary>
        public async Task<int> CreateExportedList(int databaseId, NewExportListDTO newExportedList, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] CreateExportedList with DatabaseId {DatabaseId}", correlationId, databaseId);

            var commandArgs = new CreateExportedListCommandArgs
            {
                CorrelationId = correlationId,
                DatabaseId = databaseId,
                NewExportListDto = newExportedList
            };

            var result = await ZentaBexWebApiCommandFactory
                .GetCreateExportedListCommand(commandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            _logger.Information("[CorrelationId = {CorrelationId}] CreateExportedList returned {Ret}", correlationId, result);

            return result;
        }

        /// <summary>
        /// The update data is passed through unchanged, and the command's boolean is logged and
        /// returned.
        /// </summary>
        public async Task<bool> UpdateExportedListData(int databaseId, UpdateExportListDataDTO exportedList, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] UpdateExportedListData with DatabaseId {DatabaseId}", correlationId, databaseId);

            var commandArgs = new UpdateExportedListDataCommandArgs
            {
                CorrelationId = correlationId,
                DatabaseId = databaseId,
                UpdateExportListDataDTO = exportedList
            };

            var result = await ZentaBexWebApiCommandFactory
                .GetUpdateExportedListDataCommand(commandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            _logger.Information("[CorrelationId = {CorrelationId}] UpdateExportedListData returned {Ret}", correlationId, result);

            return result;
        }

        /// <summary>
        /// Returns the server's uniqueness answer unchanged after logging it under the Ret
        /// property.
        /// </summary>
        public async Task<bool> CheckExportListUniqueness(int workspaceId, ExportListUniquenessDto exportListUniqueness, CancellationToken cts = new CancellationToken())
        {
            var correlationId = Guid.NewGuid();
            _logger.Information("[CorrelationId = {CorrelationId}] CheckExportListUniqueness with WorkspaceId {WorkspaceId}", correlationId, workspaceId);

            var checkExportListUniquenessCommandArgs = new CheckExportListUniquenessCommandArgs
            {
                CorrelationId = correlationId,
                WorkspaceId = workspaceId,
                ExportListUniqueness = exportListUniqueness
            };

            var result = await ZentaBexWebApiCommandFactory
                .GetCheckExportListUniquenessCommand(checkExportListUniquenessCommandArgs, _logger, _zentaBexWebApiClient.Value)
                .ExecuteWithPolicy(_connectionPolicy, cts);

            _logger.Information("[CorrelationId = {CorrelationId}] CheckExportListUniqueness returned {Ret}", correlationId, result);

            return result;
        }

        #endregion


    }
}
