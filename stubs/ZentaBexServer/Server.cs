// Stand-in for the ZentaBex ("Enterprise") web API: the HTTP side. Serves, under /api (or the
// root), the routes of 007's IZentaBexWebApi.CurrentRoutes.cs that 008's jobs use. Every call needs
// "Authorization: Bearer <token>" of a seeded user (401 otherwise); an X-AE-USERKEY header, when
// not empty, must be that user's key (403 otherwise). Workspace and database ids are one id space;
// a user reaches only the workspaces the seed gives them (403 otherwise). Unknown items answer 404,
// check-out conflicts 409 {"entityType":"Project","message":…}, stale table-library versions
// 409 {"entityType":"TableLibrary",…}. Project creates and updates are queued tasks that run
// TaskSeconds after they were queued; until then their poll answers null.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using ZentaBex.DesktopIntegration.Dtos;

namespace ZentaBexServer
{
    /// <summary>
    /// Answers JSON over HttpListener on the loopback address: a background thread accepts each
    /// request and hands it to the thread pool. There, the path, with an optional leading "api"
    /// dropped, is matched against the templates registered in AddRoutes. The bearer token is
    /// resolved to a user only after a route matches, so an unknown path gives 404 even without a
    /// token. The handler then runs under one lock over the in-memory Store. Handlers throw
    /// HttpError to pick the status and JSON error body, and returning NoContent gives 204. Queued
    /// project tasks are not run by a timer: each is applied at the start of the first request that
    /// arrives after its due time.
    /// </summary>
    public class Server : IDisposable
    {
        private static readonly JsonSerializerSettings Camel = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
        private static readonly object NoContent = new object();
        // Export-list types, each kept under its name: the program sends the member names of 031's
        // ExportListType (006's members plus ExtractTable); 006's [Description] short codes are
        // taken as the same types.
        private static readonly Dictionary<string, string> ExportListTypes = typeof(ExportListType).GetFields(BindingFlags.Public | BindingFlags.Static)
            .SelectMany(f => new[] { f.Name, f.GetCustomAttribute<DescriptionAttribute>().Description }.Select(key => Tuple.Create(key, f.Name)))
            .Concat(new[] { Tuple.Create("ExtractTable", "ExtractTable") })
            .ToDictionary(t => t.Item1, t => t.Item2, StringComparer.OrdinalIgnoreCase);

        private readonly Store _store;
        private readonly object _sync = new object();
        private readonly List<Tuple<string, string[], Func<Call, object>>> _routes = new List<Tuple<string, string[], Func<Call, object>>>();
        private HttpListener _listener;

        public Server(Store store)
        {
            _store = store;
            AddRoutes();
        }

        public string BaseUrl { get; private set; }

        public void Start(int port)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            BaseUrl = $"http://127.0.0.1:{port}/api";
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose() => _listener?.Close();

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; } // closed
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private class Call
        {
            public HttpListenerRequest Request;
            public Dictionary<string, string> Args;
            public string Body;
            public User User;

            public int Int(string name) => int.TryParse(Args[name], out var value) ? value : throw new HttpError(400, "Not a number: " + Args[name]);

            public T Read<T>() where T : class => JsonConvert.DeserializeObject<T>(Body) ?? throw new HttpError(400, "A body is required.");
        }

        private class HttpError : Exception
        {
            public HttpError(int status, string message, string entityType = null) : base(message)
            {
                Status = status;
                EntityType = entityType;
            }

            public int Status { get; }
            public string EntityType { get; }
        }

        private void Serve(HttpListenerContext context)
        {
            var status = 200;
            string json = null;
            var request = context.Request;
            try
            {
                var rawUrl = request.RawUrl;
                var query = rawUrl.IndexOf('?');
                var segments = (query < 0 ? rawUrl : rawUrl.Substring(0, query))
                    .Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToList();
                if (segments.Count > 0 && segments[0] == "api")
                    segments.RemoveAt(0);

                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();

                lock (_sync)
                {
                    RunDueTasks();
                    var result = Dispatch(new Call { Request = request, Body = body }, segments);
                    if (result == NoContent)
                        status = 204;
                    else
                        json = JsonConvert.SerializeObject(result, Camel);
                }
            }
            catch (HttpError error)
            {
                status = error.Status;
                json = JsonConvert.SerializeObject(new { entityType = error.EntityType, message = error.Message });
                if (status == 401)
                    context.Response.AddHeader("WWW-Authenticate", "Bearer");
            }
            catch (JsonException error)
            {
                status = 400;
                json = JsonConvert.SerializeObject(new { message = error.Message });
            }
            catch (Exception error)
            {
                Console.Error.WriteLine(error);
                status = 500;
                json = JsonConvert.SerializeObject(new { message = error.Message });
            }

            try
            {
                context.Response.StatusCode = status;
                if (json != null)
                {
                    var bytes = Encoding.UTF8.GetBytes(json);
                    context.Response.ContentType = "application/json; charset=utf-8";
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                context.Response.Close();
            }
            catch (Exception)
            {
                // the client has gone
            }
        }

        private object Dispatch(Call call, List<string> segments)
        {
            foreach (var route in _routes)
            {
                if (route.Item1 != call.Request.HttpMethod || route.Item2.Length != segments.Count)
                    continue;

                var args = new Dictionary<string, string>();
                var i = 0;
                for (; i < segments.Count; i++)
                {
                    var part = route.Item2[i];
                    if (part.StartsWith("{"))
                        args[part.Trim('{', '}')] = segments[i];
                    else if (!string.Equals(part, segments[i], StringComparison.OrdinalIgnoreCase))
                        break;
                }
                if (i < segments.Count)
                    continue;

                call.Args = args;
                call.User = Authenticate(call.Request);
                return route.Item3(call);
            }

            throw new HttpError(404, "No such route.");
        }

        private User Authenticate(HttpListenerRequest request)
        {
            const string bearer = "Bearer ";
            var authorization = request.Headers["Authorization"];
            var token = authorization != null && authorization.StartsWith(bearer, StringComparison.OrdinalIgnoreCase)
                ? authorization.Substring(bearer.Length).Trim()
                : null;
            var user = _store.Users.FirstOrDefault(u => token != null && u.Token == token)
                       ?? throw new HttpError(401, "A valid bearer token is required.");

            var userKey = request.Headers["X-AE-USERKEY"];
            if (!string.IsNullOrEmpty(userKey) && userKey != user.UserKey)
                throw new HttpError(403, "The user key does not belong to the signed-in user.");

            return user;
        }

        private void Map(string method, string template, Func<Call, object> handler) =>
            _routes.Add(Tuple.Create(method, template.Split('/'), handler));

        private void AddRoutes()
        {
            Map("GET", "currentuser", c => new CurrentUserDto
            {
                UserId = c.User.UserId,
                UserKey = c.User.UserKey,
                WorkspaceIds = c.User.Permissions.Keys.OrderBy(id => id).ToList()
            });

            Map("GET", "workspaces", c => _store.Workspaces.Where(w => c.User.Permissions.ContainsKey(w.WorkspaceId))
                .Select(w => WithPermissions(w, c.User)).ToList());
            Map("GET", "workspaces/{w}", c => WithPermissions(Workspace(c, c.Int("w")), c.User));
            Map("GET", "factdatabases/{id}", c =>
            {
                var id = c.Int("id");
                var database = _store.FactDatabases.FirstOrDefault(f => f.WorkspaceId == id) ?? throw new HttpError(404, "No such fact database.");
                CheckAccess(c, id);
                return WithPermissions(database, c.User);
            });
            Map("GET", "integration/settings/{w}/{d}/{p}", c =>
            {
                var w = c.Int("w");
                if (w == 0)
                    return new SettingsDto { LockDataFromDTO = _store.LockDataFromDTO };
                if (c.Int("p") != 0)
                    Project(c, w, c.Int("p"));
                else
                    Workspace(c, w);
                return _store.Settings.TryGetValue(w, out var settings) ? settings : new SettingsDto { LockDataFromDTO = _store.LockDataFromDTO };
            });

            // Projects.
            Map("GET", "integration/projects/{w}/{p}", c => View(Project(c, c.Int("w"), c.Int("p"))));
            Map("POST", "integration/projects", c =>
            {
                var project = c.Read<ProjectDto>();
                Workspace(c, project.WorkspaceId);
                CheckTableLibraryVersion(project);
                return Queue("create", c, project);
            });
            Map("PUT", "integration/projects", c =>
            {
                var project = c.Read<ProjectDto>();
                var record = Project(c, project.WorkspaceId, project.ProjectId);
                if (record.CheckedOutBy != c.User.UserId)
                    throw new HttpError(409, "This project is not checked out to you.", "Project");
                CheckTableLibraryVersion(project);
                return Queue("update", c, project);
            });
            Map("GET", "integration/projects/async/{db}/{command}/{task}", c =>
            {
                var db = c.Int("db");
                Workspace(c, db);
                if (!_store.Tasks.TryGetValue(c.Int("task"), out var task) || task.WorkspaceId != db
                    || !string.Equals(task.Command, c.Args["command"], StringComparison.OrdinalIgnoreCase))
                    throw new HttpError(404, "No such task.");
                if (task.UserId != c.User.UserId)
                    throw new HttpError(403, "The task belongs to another user.");
                return task.Done ? task.Result : null;
            });
            Map("GET", "integration/projects/{d}/{p}/info", c =>
            {
                var record = Project(c, c.Int("d"), c.Int("p"));
                return new ProjectInfoDto
                {
                    WorkspaceId = record.Project.WorkspaceId,
                    ProjectId = record.Project.ProjectId,
                    CheckoutFlag = record.CheckedOutBy != null,
                    Level = record.Project.Level,
                    Locked = record.Project.Locked
                };
            });
            Map("POST", "integration/projects/{db}/{p}/status/{status}", c =>
            {
                var record = Project(c, c.Int("db"), c.Int("p"));
                if (record.CheckedOutBy != null && record.CheckedOutBy != c.User.UserId)
                    throw new HttpError(409, $"The project is checked out by {record.CheckedOutBy}.", "Project");
                record.Status = c.Args["status"];
                return NoContent;
            });
            Map("POST", "integration/dimensions/{w}/{p}/{s}", c =>
            {
                var record = Project(c, c.Int("w"), c.Int("p"));
                var segmentId = c.Int("s");
                if (record.Project.Segments.All(s => s.SegmentId != segmentId))
                    throw new HttpError(404, "No such segment.");
                record.Dimensions[segmentId] = c.Read<DimensionValuesDto>();
                return NoContent;
            });
            Map("POST", "workspaces/{w}/projects/check-uniqueness", c =>
            {
                var w = c.Int("w");
                Workspace(c, w);
                var wanted = c.Read<ProjectUniquenessDto>();
                return !_store.Projects.Values.Select(r => r.Project).Any(p => p.WorkspaceId == w
                    && p.ProjectId != (wanted.ProjectId ?? 0)
                    && string.Equals(p.ProjectName, wanted.ProjectName, StringComparison.OrdinalIgnoreCase)
                    && (p.ProjectUniqueness == null || p.ProjectUniqueness.DataStructure == wanted.DataStructure));
            });

            // Check-out: a checked-out project belongs to one user until checked in or undone; undo
            // puts back the project as it was at check-out.
            Map("PUT", "workspaces/{w}/projects/{p}/checkout", c =>
            {
                var record = Project(c, c.Int("w"), c.Int("p"));
                if (record.CheckedOutBy != null)
                    throw new HttpError(409, record.CheckedOutBy == c.User.UserId
                        ? "The project is already checked out to you."
                        : $"The project is checked out by {record.CheckedOutBy}.", "Project");
                record.CheckedOutBy = c.User.UserId;
                record.CheckedOutAt = DateTime.UtcNow;
                record.Snapshot = JsonConvert.SerializeObject(record.Project);
                return NoContent;
            });
            Map("PUT", "workspaces/{w}/projects/{p}/checkin", c =>
            {
                var record = OwnedProject(c);
                record.CheckedOutBy = null;
                record.CheckedOutAt = null;
                return NoContent;
            });
            Map("PUT", "workspaces/{w}/projects/{p}/checkout/undo", c =>
            {
                var record = OwnedProject(c);
                if (record.Snapshot != null)
                    record.Project = JsonConvert.DeserializeObject<ProjectDto>(record.Snapshot);
                record.CheckedOutBy = null;
                record.CheckedOutAt = null;
                return NoContent;
            });
            Map("GET", "workspaces/{w}/checkoutstatus", c =>
            {
                var w = c.Int("w");
                Workspace(c, w);
                var wanted = (c.Request.QueryString["projectId"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(id => int.TryParse(id, out var value) ? value : throw new HttpError(400, "Not a number: " + id)).ToList();
                if (wanted.Count == 0)
                    wanted = _store.Projects.Values.Where(r => r.Project.WorkspaceId == w).Select(r => r.Project.ProjectId).ToList();
                return wanted.Select(id =>
                {
                    var record = _store.Projects.TryGetValue(id, out var r) && r.Project.WorkspaceId == w ? r : null;
                    var state = record == null ? "NotFound"
                        : record.CheckedOutBy == null ? "Available"
                        : record.CheckedOutBy == c.User.UserId ? "Owned" : "CheckedOut";
                    return new { projectId = id, status = state, checkedOutUser = record?.CheckedOutBy };
                }).ToList();
            });

            // Table library.
            Map("GET", "integration/udodefinition/{w}", c =>
            {
                var versions = TableLibrary(Workspace(c, c.Int("w")).WorkspaceId);
                var wanted = c.Request.QueryString["version"];
                var version = wanted == null ? versions.Count : int.TryParse(wanted, out var v) ? v : throw new HttpError(400, "Not a number: " + wanted);
                if (version < 1 || version > versions.Count)
                    throw new HttpError(404, "No such table-library version.");
                return versions[version - 1];
            });
            Map("POST", "integration/udodefinition/{w}", c =>
            {
                var w = Workspace(c, c.Int("w")).WorkspaceId;
                var definitions = c.Read<WorkspaceUdoDefinitionsDto>();
                var versions = TableLibrary(w);
                if ((definitions.Version ?? 0) != versions.Count)
                    throw new HttpError(409, $"The table library is at version {versions.Count}.", "TableLibrary");
                return AddTableLibraryVersion(w, definitions.UdoDefinition, definitions.Comment);
            });
            Map("GET", "workspaces/{w}/udolibrary/lockstatus", c =>
            {
                var w = Workspace(c, c.Int("w")).WorkspaceId;
                return _store.Tasks.Values.Any(t => !t.Done && t.WorkspaceId == w && t.Project.TableLibraryChanged);
            });

            // Measure mappers.
            Map("POST", "workspaces/{db}/measures", c =>
            {
                var db = Workspace(c, c.Int("db")).WorkspaceId;
                var mapper = Stamp(c.Read<MeasureMapperDTO>(), _store.NextId(), c.User);
                _store.Mappers[mapper.MapperId.Value] = mapper;
                _store.MapperDatabase[mapper.MapperId.Value] = db;
                return mapper.MapperId.Value;
            });
            Map("GET", "workspaces/{db}/measures", c =>
            {
                var db = Workspace(c, c.Int("db")).WorkspaceId;
                return _store.Mappers.Values.Where(m => _store.MapperDatabase[m.MapperId.Value] == db).ToList();
            });
            Map("PUT", "workspaces/{db}/measures/{id}", c =>
            {
                var id = Mapper(c).MapperId.Value;
                _store.Mappers[id] = Stamp(c.Read<MeasureMapperDTO>(), id, c.User);
                return NoContent;
            });
            Map("GET", "workspaces/{db}/measures/{id}", c => Mapper(c));

            // Batch scripts and jobs.
            Map("GET", "aebatchscripts/{db}/scripts/{id}", c =>
            {
                var db = Workspace(c, c.Int("db")).WorkspaceId;
                var id = c.Int("id");
                return _store.BatchScripts.FirstOrDefault(s => s.WorkspaceId == db && s.BatchScriptId == id) ?? throw new HttpError(404, "No such batch script.");
            });
            Map("GET", "aebatchscripts/{db}/batchjobs/{job}", c =>
            {
                var db = Workspace(c, c.Int("db")).WorkspaceId;
                var id = Guid.TryParse(c.Args["job"], out var guid) ? guid : throw new HttpError(400, "Not a batch job id.");
                var job = _store.BatchJobs.FirstOrDefault(j => j.DatabaseId == db && j.BatchJobId == id) ?? throw new HttpError(404, "No such batch job.");
                return job.Cancelled;
            });

            // Export lists: one name per list type in a database.
            Map("GET", "aeexportedlists/{db}/{type}", c =>
                ExportLists(c).Where(l => l.ListType == ExportListTypeName(c.Args["type"])).ToList());
            Map("POST", "aeexportedlists/{db}", c =>
            {
                var lists = ExportLists(c);
                var list = c.Read<NewExportListDTO>();
                if (!ExportListTypes.TryGetValue(list.ListType ?? "", out var type))
                    throw new HttpError(400, "Unknown list type: " + list.ListType);
                list.ListType = type;
                if (FindExportList(lists, list.ListType, list.ListName) != null)
                    throw new HttpError(409, "An export list of this type and name exists.", "ExportList");
                var id = _store.NextId();
                lists.Add(new ExportListDTO
                {
                    ExportListId = id,
                    ListType = list.ListType,
                    ListName = list.ListName,
                    ListData = list.ListData,
                    LastModifiedBy = c.User.UserId,
                    LastModifiedDate = DateTime.UtcNow
                });
                return id;
            });
            Map("PUT", "aeexportedlists/{db}/list-data", c =>
            {
                var update = c.Read<UpdateExportListDataDTO>();
                var list = FindExportList(ExportLists(c), update.ListType, update.ListName) ?? throw new HttpError(404, "No such export list.");
                list.ListData = update.ListData;
                list.LastModifiedBy = c.User.UserId;
                list.LastModifiedDate = DateTime.UtcNow;
                return true;
            });
            Map("POST", "aeexportedlists/{db}/check-uniqueness", c =>
            {
                var lists = ExportLists(c);
                var wanted = c.Read<ExportListUniquenessDto>();
                var found = FindExportList(lists, wanted.ListType, wanted.ListName);
                return found == null || found.ExportListId == wanted.ExportListId;
            });
        }

        private WorkspaceDto Workspace(Call c, int id)
        {
            var workspace = _store.Workspaces.FirstOrDefault(w => w.WorkspaceId == id) ?? throw new HttpError(404, "No such workspace.");
            CheckAccess(c, id);
            return workspace;
        }

        private static void CheckAccess(Call c, int id)
        {
            if (!c.User.Permissions.ContainsKey(id))
                throw new HttpError(403, "You have no access to this workspace.");
        }

        private static T WithPermissions<T>(T workspace, User user) where T : WorkspaceDto, new() => new T
        {
            WorkspaceId = workspace.WorkspaceId,
            WorkspaceName = workspace.WorkspaceName,
            WorkspaceDescription = workspace.WorkspaceDescription,
            WorkspaceDimensions = workspace.WorkspaceDimensions,
            DbName = workspace.DbName,
            Permissions = user.Permissions[workspace.WorkspaceId]
        };

        private ProjectRecord Project(Call c, int workspaceId, int projectId)
        {
            Workspace(c, workspaceId);
            return _store.Projects.TryGetValue(projectId, out var record) && record.Project.WorkspaceId == workspaceId
                ? record
                : throw new HttpError(404, "No such project.");
        }

        private ProjectRecord OwnedProject(Call c)
        {
            var record = Project(c, c.Int("w"), c.Int("p"));
            if (record.CheckedOutBy != c.User.UserId)
                throw new HttpError(409, "The project is not checked out to you.", "Project");
            return record;
        }

        private static ProjectDto View(ProjectRecord record)
        {
            record.Project.CheckedOutUser = record.CheckedOutBy;
            record.Project.CheckedOutTimestamp = record.CheckedOutAt?.ToString("o");
            return record.Project;
        }

        private int Queue(string command, Call c, ProjectDto project)
        {
            var task = new ProjectTask
            {
                TaskId = _store.NextId(),
                Command = command,
                WorkspaceId = project.WorkspaceId,
                UserId = c.User.UserId,
                Project = project,
                DueAt = DateTime.UtcNow.AddSeconds(_store.TaskSeconds)
            };
            _store.Tasks[task.TaskId] = task;
            return task.TaskId;
        }

        private void RunDueTasks()
        {
            foreach (var task in _store.Tasks.Values.Where(t => !t.Done && t.DueAt <= DateTime.UtcNow).OrderBy(t => t.TaskId).ToList())
            {
                task.Done = true;
                var project = task.Project;
                var now = DateTime.UtcNow.ToString("o");
                if (task.Command == "create")
                {
                    // The creator keeps the new project checked out, so that its next save is an
                    // update.
                    project.ProjectId = _store.NextId();
                    project.CreatedBy = task.UserId;
                    project.CreatedDate = now;
                    project.ProjectVersion = 1;
                    _store.Projects[project.ProjectId] = new ProjectRecord { Project = project, CheckedOutBy = task.UserId, CheckedOutAt = DateTime.UtcNow };
                }
                else
                {
                    if (!_store.Projects.TryGetValue(project.ProjectId, out var record) || record.CheckedOutBy != task.UserId)
                    {
                        task.Result = false;
                        continue;
                    }
                    project.CreatedBy = record.Project.CreatedBy;
                    project.CreatedDate = record.Project.CreatedDate;
                    project.UpdatedBy = task.UserId;
                    project.UpdatedDate = now;
                    project.ProjectVersion = record.Project.ProjectVersion + 1;
                    record.Project = project;
                }

                foreach (var segment in project.Segments.Where(s => s.SegmentId == 0))
                    segment.SegmentId = _store.NextId();
                if (project.TableLibraryChanged && project.TableLibrary != null)
                {
                    project.TableLibraryVersion = AddTableLibraryVersion(project.WorkspaceId, project.TableLibrary.ToString(Formatting.None), project.Comments);
                    project.TableLibraryChanged = false;
                }

                task.Result = task.Command == "create"
                    ? JObject.FromObject(new CreatedProjectDto
                    {
                        ProjectId = project.ProjectId,
                        Segments = project.Segments.Select(s => new CreatedSegmentDto { SegmentId = s.SegmentId, SegmentName = s.SegmentName }).ToList()
                    }, JsonSerializer.Create(Camel))
                    : (object)true;
            }
        }

        private List<WorkspaceUdoDefinitionsDto> TableLibrary(int workspaceId)
        {
            if (!_store.TableLibraries.TryGetValue(workspaceId, out var versions))
                _store.TableLibraries[workspaceId] = versions = new List<WorkspaceUdoDefinitionsDto>();
            return versions;
        }

        private void CheckTableLibraryVersion(ProjectDto project)
        {
            var current = TableLibrary(project.WorkspaceId).Count;
            if (project.TableLibraryChanged && (project.TableLibraryVersion ?? 0) != current)
                throw new HttpError(409, $"The table library is at version {current}.", "TableLibrary");
        }

        private int AddTableLibraryVersion(int workspaceId, string definition, string comment)
        {
            var versions = TableLibrary(workspaceId);
            versions.Add(new WorkspaceUdoDefinitionsDto { WorkspaceId = workspaceId, UdoDefinition = definition, Comment = comment, Version = versions.Count + 1 });
            return versions.Count;
        }

        private static MeasureMapperDTO Stamp(MeasureMapperDTO mapper, int id, User user)
        {
            mapper.MapperId = id;
            mapper.LastModifyBy = user.UserId;
            mapper.LastModifyDate = DateTime.UtcNow;
            return mapper;
        }

        private MeasureMapperDTO Mapper(Call c)
        {
            var db = Workspace(c, c.Int("db")).WorkspaceId;
            var id = c.Int("id");
            return _store.Mappers.TryGetValue(id, out var mapper) && _store.MapperDatabase[id] == db ? mapper : throw new HttpError(404, "No such measure mapper.");
        }

        private List<ExportListDTO> ExportLists(Call c)
        {
            var db = Workspace(c, c.Int("db")).WorkspaceId;
            if (!_store.ExportLists.TryGetValue(db, out var lists))
                _store.ExportLists[db] = lists = new List<ExportListDTO>();
            return lists;
        }

        private static string ExportListTypeName(string type) => type != null && ExportListTypes.TryGetValue(type, out var name) ? name : type;

        private static ExportListDTO FindExportList(IEnumerable<ExportListDTO> lists, string type, string name) =>
            lists.FirstOrDefault(l => l.ListType == ExportListTypeName(type)
                                      && string.Equals(l.ListName, name, StringComparison.OrdinalIgnoreCase));
    }
}
