/*
 * Builds and caches the list of interim projects saved on disk for the current site, and reads and
 * writes single project files and the site's workspace list as JSON. Saved projects come from two
 * folder layouts: files under EnterpriseCache\<site> and workspace subfolders under
 * InterimProjects, which are scanned in parallel and merged so the newer layout wins on duplicate
 * keys. Each file is parsed only partly: a streaming reader picks out a few named properties into
 * an ExpandoObject, then a nested JSON string of settings is read the same way to build a
 * ProjectShape. The merged list is held with the site name it was built for and rebuilt after
 * every save or delete.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Dynamic;
using ZentaBex.DesktopIntegration.Dtos;
using ZentaBex.DesktopIntegration.WebApi.Sdk;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models;
using System.Threading.Tasks;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Newtonsoft.Json;
using Belnevan.Client.Common;
using static Belnevan.Client.Common.Utilities;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration
{
    /// <summary>
    /// Files that cannot be parsed are logged and left out of the list rather than stopping the
    /// load.
    /// </summary>
    internal class EnterpriseProjectCache : IEnterpriseProjectCache
    {
        private IZentaBexSdk _zentaBexSdk;
        /// <summary>
        /// Pairs the site name the list was built for with the descriptors, so a change of site URL
        /// forces a reload.
        /// </summary>
        private Tuple<string, InterimProjectFileDescriptor[]> _loaded;
        private readonly string InterimProjectsFolder = @"\InterimProjects";
        /// <summary>
        /// Splits legacy file names of the form days__workspace__rest.
        /// </summary>
        private readonly string[] Separator = {"__"};
        private readonly char[] Dot = ".".ToCharArray();
        private readonly string[] EmptyList = new string[] {};
        private readonly InterimProjectFileDescriptor[] EmptyDescriptorList = new InterimProjectFileDescriptor[] {};
        /// <summary>
        /// Guards only the reads and writes of the cached pair, not the load itself.
        /// </summary>
        private object _loadedLocker = new object();

        public EnterpriseProjectCache(IZentaBexSdk zentaBexSdk)
        {
            _zentaBexSdk = zentaBexSdk;

            _loaded = null;
        }

        /// <summary>
        /// Returns the cached list when it was built for the current site; otherwise loads outside
        /// the lock, so two concurrent callers may both load, and the last one to finish sets the
        /// cache.
        /// </summary>
        public async Task<InterimProjectFileDescriptor[]> GetAllSavedInterimProjects()
        {
            var name = GetSiteName();
            lock (_loadedLocker) {
                if (_loaded != null && _loaded.Item1 == name) {
                    return _loaded.Item2;
                }
            }
            var loadTask = await LoadSavedInterimProjects(name);
            lock (_loadedLocker) {
                _loaded = loadTask;
            }

            return _loaded.Item2;
        }

        /// <summary>
        /// Runs both scans at once, then keeps every new-format descriptor and adds a legacy one
        /// only when its "WorkspaceId.ProjectId" key is not taken; for example, a new entry keyed
        /// "3.7" hides a legacy entry with the same two ids. Null entries from failed parses are
        /// dropped.
        /// </summary>
        private async Task<Tuple<string, InterimProjectFileDescriptor[]>> LoadSavedInterimProjects(string siteName)
        {
            var legacyFilter = new HashSet<string>();
            var rc = new List<InterimProjectFileDescriptor>();
            var interimProjectTasks = new[]
            {
                Task.Run(() =>
                    GetProjects(siteName)
                ),
                Task.Run(() =>
                    GetLegacyProjects()
                )
            };

            var loadAll = await Task.WhenAll(interimProjectTasks);
            foreach (var descriptor in loadAll[0].Where(a => a != null))
            {
                rc.Add(descriptor);
                legacyFilter.Add($"{descriptor.WorkspaceId}.{descriptor.ProjectId}");
            }
            rc.AddRange(loadAll[1].Where(d => d != null && !legacyFilter.Contains($"{d.WorkspaceId}.{d.ProjectId}")));

            return Tuple.Create(siteName, rc.ToArray());
        }

        /// <summary>
        /// Parses every file in the site folder on its own task. If listing the folder throws an
        /// IOException, the error is logged and, since no task was queued yet, the result is empty.
        /// </summary>
        private async Task<InterimProjectFileDescriptor[]> GetProjects(string siteName)
        {
            var baseFolder = GetBaseFolder(siteName);
            if (!Directory.Exists(baseFolder))
                return EmptyDescriptorList;


            var descriptors = new List<Task<InterimProjectFileDescriptor>>();
            try
            {
                foreach (var fileName in Directory.GetFiles(baseFolder))
                {
                    descriptors.Add(Task.Run(() => CreateDescriptor(fileName)));
                }
            }
            catch (IOException ex)
            {
                ErrorHandler.Log("Error loading interimp projects", ex);
            }

            return await Task.WhenAll(descriptors);
        }

        /// <summary>
        /// Walks ConfigurationDir\InterimProjects, treating each subfolder name as a workspace name
        /// and parsing each file in it on its own task.
        /// </summary>
        private async Task<InterimProjectFileDescriptor[]> GetLegacyProjects()
        {
            var descriptors = new List<Task<InterimProjectFileDescriptor>>();
            var folderName = ConfigurationDir + InterimProjectsFolder;
            if (!Directory.Exists(folderName))
                return EmptyDescriptorList;

            var workspaces = Directory.GetDirectories(folderName);
            if (workspaces.Length == 0)
                return EmptyDescriptorList;

            foreach (var ws in workspaces)
            {
                string workspaceName = new DirectoryInfo(ws).Name;
                var projects = GetSavedInterimProjects(workspaceName);
                if (projects.Length != 0)
                {
                    foreach (var project in projects)
                    {
                        descriptors.Add(Task.Run(() => CreateDescriptorLegacy(project, workspaceName)));
                    }
                }
            }
            return await Task.WhenAll(descriptors);
        }

        /// <summary>
        /// The file name may start with an integer before the first "__", as in
        /// "7__&lt;guid&gt;__x": 7 becomes days and the rest is split again, so the text before the
        /// next "__" must be a Guid. If no leading integer exists, the first part must be the Guid.
        /// </summary>
        private InterimProjectFileDescriptor CreateDescriptorLegacy(string fullName, string workspaceName)
        {
            try
            {
                var fileName = Path.GetFileName(fullName);
                int? days = null;
                var split = fileName.Split(Separator, 2, StringSplitOptions.None);
                if (int.TryParse(split[0], out var x))
                {
                    days = x;
                    // A leading integer with no further "__" leaves split one element long, so
                    // this throws and the file is logged and skipped.
                    split = split[1].Split(Separator, 2, StringSplitOptions.None);
                }

                // A non-Guid first part throws here and ends in the catch below.
                var workspaceId = Guid.Parse(split[0]);

                // ProjectSettings is read as a JSON string that holds its own object, parsed in a
                // second pass below.
                dynamic data = SelectiveFileLoad(fullName, "WorkspaceId", "ProjectId", "ProjectName", "ProjectSettings");
                dynamic ps = SelectiveStringLoad(data.ProjectSettings,
                    "NumberOfExposurePeriods",
                    "NumberOfDevelopmentPeriods",
                    "LengthOfExposurePeriods",
                    "LengthOfDevelopmentPeriods",
                    "YearOfFirstExposurePeriod",
                    "EndingMonthOfFirstExposurePeriod",
                    "FirstDevelopmentAgeInMonths",
                    "LengthOfLastCalendarPeriodInMonths",
                    "ExposurePeriodType",
                    "FirstExposurePeriodIncludesAllPrior",
                    "ValuationDate");
                // A ProjectId that converts to int replaces the days value taken from the file
                // name; a missing or non-integer ProjectId keeps the name's value.
                try
                {
                    var i = (int) data.ProjectId;
                    days = i;
                }
                catch
                {
                    // ignore
                }

                var shape = LoadShape(ps);
                // Here the Guid from the file name is passed where CreateDescriptor passes the Id
                // from the settings, and the workspace folder name is attached.
                var descriptor = new InterimProjectFileDescriptor(fullName, data.ProjectName, workspaceId, data.WorkspaceId, days, shape)
                {
                    WorkspaceName = workspaceName
                };
                return descriptor;
            }
            catch (Exception ex)
            {
                ErrorHandler.Log($"Cannot parse cached project {fullName}", ex);
                return null;
            }
        }

        /// <summary>
        /// Reads files written by SaveInterimProject, named
        /// "&lt;WorkspaceId&gt;.&lt;ProjectId&gt;.json". If the load returns null, or a field is
        /// missing, member access on the dynamic value throws and the catch logs it and returns
        /// null.
        /// </summary>
        private InterimProjectFileDescriptor CreateDescriptor(string fullName)
        {
            try
            {
                // Splits the extension-less name at the first dot only; both parts must parse as
                // integers, for example "12.345" gives days 345, or the file is skipped.
                var split = Path.GetFileNameWithoutExtension(fullName).Split(Dot, 2);
                int.Parse(split[0]);
                int days = int.Parse(split[1]);
                dynamic data =
                    SelectiveFileLoad(fullName, "WorkspaceId", "ProjectId", "ProjectName", "ProjectSettings");
                dynamic ps = SelectiveStringLoad(data.ProjectSettings,
                    "Id",
                    "NumberOfExposurePeriods",
                    "NumberOfDevelopmentPeriods",
                    "LengthOfExposurePeriods",
                    "LengthOfDevelopmentPeriods",
                    "YearOfFirstExposurePeriod",
                    "EndingMonthOfFirstExposurePeriod",
                    "FirstDevelopmentAgeInMonths",
                    "LengthOfLastCalendarPeriodInMonths",
                    "ExposurePeriodType",
                    "FirstExposurePeriodIncludesAllPrior",
                    "ValuationDate");


                var shape = LoadShape(ps);
                // The settings must carry an Id in Guid form, which becomes the descriptor's
                // identifier.
                var id = Guid.Parse(ps.Id);
                var descriptor = new InterimProjectFileDescriptor(fullName, data.ProjectName, id, data.WorkspaceId, days,
                    shape);
                descriptor.WorkspaceName = string.Empty;
                return descriptor;
            }
            catch (Exception ex)
            {
                ErrorHandler.Log($"Cannot parse cached project {fullName}", ex);
                return null;
            }
        }
        
        /// <summary>
        /// Returns an empty sequence when neither file exists or the JSON cannot be read; a file
        /// holding just null yields null.
        /// </summary>
        public IEnumerable<WorkspaceDto> LoadWorkspaces()
        {
            try
            {
                var list = new List<WorkspaceDto>();
                // The cache file name is the full site folder name plus ".ws.json".
                // For example "srv.example.com" becomes "srv.example.com.ws.json", while "host_8080"
                // becomes "host_8080.ws.json". A list saved under the older name, which dropped the
                // last dotted segment ("srv.example.ws.json"), is read until it is saved again.
                var fileName = GetWorkspacesCacheName();
                if (!File.Exists(fileName))
                    fileName = Path.ChangeExtension(GetBaseFolder(), ".ws.json");
                var json = File.ReadAllText(fileName);
                list = JsonConvert.DeserializeObject<List<WorkspaceDto>>(json);
                return list;
            }
            catch(Exception)
            {
                return Enumerable.Empty<WorkspaceDto>();
            }
        }

        /// <summary>
        /// The list is written beside the site folder inside EnterpriseCache, so creating the site
        /// folder also creates its parent; FileMode.Create overwrites any earlier list.
        /// </summary>
        public void SaveWorkspaces(IEnumerable<WorkspaceDto> workspaces)
        {
            var baseFolder = GetBaseFolder();
            Directory.CreateDirectory(baseFolder);
            using (var sw = new StreamWriter(new FileStream(GetWorkspacesCacheName(), FileMode.Create,
                FileAccess.Write, FileShare.None)))
            {
                JsonSerializer.Create(new JsonSerializerSettings
                    {
                        DefaultValueHandling = DefaultValueHandling.Include,
                        Formatting = Formatting.None
                    })
                    .Serialize(sw, workspaces);
            }
        }

        /// <summary>
        /// Each field must be present in the settings object; a missing one, or a null input,
        /// throws when read, and the callers turn that into a skipped file.
        /// </summary>
        private ProjectShape LoadShape(dynamic data)
        {
            var shape = new ProjectShape();
            // The int casts also accept Float values, which ReadValue returns as doubles.
            shape.NumberOfExposurePeriods = (int)data.NumberOfExposurePeriods;
            shape.NumberOfDevelopmentPeriods = (int)data.NumberOfDevelopmentPeriods;
            shape.ExposurePeriodLength = (int) data.LengthOfExposurePeriods;
            shape.DevelopmentPeriodLength = (int) data.LengthOfDevelopmentPeriods;
            shape.FirstExposurePeriodYear = (int) data.YearOfFirstExposurePeriod;
            shape.EndingMonthOfFirstExposurePeriod = (int) data.EndingMonthOfFirstExposurePeriod;
            shape.FirstDevelopmentPeriod = (int) data.FirstDevelopmentAgeInMonths;
            shape.LengthOfLastCalendarPeriod = (int) data.LengthOfLastCalendarPeriodInMonths;
            shape.ExposureType = (string) data.ExposurePeriodType;
            shape.HasAllPriorRow = (bool) data.FirstExposurePeriodIncludesAllPrior;
            // Works because JsonTextReader by default reports ISO date strings as Date tokens
            // holding a DateTime.
            shape.ValuationDate = (DateTime) data.ValuationDate;
            return shape;
        }

        /// <summary>
        /// Any failure, including a missing file, invalid JSON or a duplicate wanted property,
        /// gives null instead of an exception.
        /// </summary>
        private dynamic SelectiveFileLoad(string fileName, params string[] fields)
        {
            try
            {
                using (var sr = new StreamReader(fileName))
                using (var jr = new JsonTextReader(sr))
                {
                    return SelectiveLoad(jr, new HashSet<string>(fields));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private dynamic SelectiveStringLoad(string json, params string[] fields)
        {
            try
            {
                using (var sr = new StringReader(json))
                using (var jr = new JsonTextReader(sr))
                {
                    return SelectiveLoad(jr, new HashSet<string>(fields));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads only the top-level properties of one object, storing the wanted ones as scalars
        /// and skipping the rest. It stops as soon as every wanted name has a value, so the rest of
        /// the file is not read; names that never appear are simply absent from the result.
        /// </summary>
        private dynamic SelectiveLoad(JsonReader jr, HashSet<string> wanted)
        {
            var result = new ExpandoObject();
            IDictionary<string, dynamic> dict = result;
            // The result is not checked: if the root is not an object, the next token is not a
            // property name and ReadPropertyName throws.
            ReadStartObject(jr);
            string name;
            while ((name = ReadPropertyName(jr)) != null)
            {
                if (wanted.Contains(name))
                {
                    // Dictionary Add throws if the same wanted property appears twice, before the
                    // early return can be reached.
                    dict.Add(name, ReadValue(jr));
                    if (dict.Count == wanted.Count)
                    {
                        return result;
                    }
                }
                else
                {
                    SkipValue(jr);
                }
            }

            return result;
        }

        /// <summary>
        /// A scalar is consumed by the single Read; for an object or array, Skip moves the reader
        /// to the matching end token so the next Read yields the following property name.
        /// </summary>
        private void SkipValue(JsonReader jr)
        {
            if (jr.Read())
            {
                switch (jr.TokenType)
                {
                    case JsonToken.StartObject:
                    case JsonToken.StartArray:
                        jr.Skip();
                        return;

                    case JsonToken.StartConstructor:
                        throw new InvalidOperationException();

                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Accepts only scalar values; null, objects, arrays and other tokens fall through to the
        /// exception, so a wanted property must hold a number, string, boolean or date.
        /// </summary>
        private dynamic ReadValue(JsonReader jr)
        {
            if (jr.Read())
            {
                switch (jr.TokenType)
                {
                    case JsonToken.None:
                    case JsonToken.StartObject:
                    case JsonToken.StartArray:
                    case JsonToken.StartConstructor:
                    case JsonToken.PropertyName:
                    case JsonToken.Comment:
                    case JsonToken.Raw:
                        break;
                    case JsonToken.Integer:
                        // Integers are reported as long and narrowed to int, so a value beyond int
                        // range does not keep its value.
                        return (int) (long) jr.Value;
                    case JsonToken.Float:
                    case JsonToken.String:
                    case JsonToken.Boolean:
                    case JsonToken.Date:
                        return jr.Value;

                    case JsonToken.Undefined:
                    case JsonToken.Null:
                    case JsonToken.EndObject:
                    case JsonToken.EndArray:
                    case JsonToken.EndConstructor:
                    case JsonToken.Bytes:
                        break;
                }
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Returns null at the end of the object or input, which ends the loop in SelectiveLoad.
        /// </summary>
        private string ReadPropertyName(JsonReader jr)
        {
            if (!jr.Read())
                return null;
            // ReSharper disable once ConvertIfStatementToReturnStatement
            if (jr.TokenType == JsonToken.PropertyName)
                return jr.Value.ToString();
            if (jr.TokenType == JsonToken.EndObject)
                return null;
            throw new InvalidOperationException();
        }

        private bool ReadStartObject(JsonReader jr)
        {
            return jr.Read() && jr.TokenType == JsonToken.StartObject;
        }

        protected string GetWorkspaceFolder(string workspaceName)
        {
            return ConfigurationDir + InterimProjectsFolder + "\\" + workspaceName;
        }

        /// <summary>
        /// Reads the whole file into a ProjectDto, unlike the partial parsing used for the list.
        /// </summary>
        public ProjectDto LoadInterimProject(InterimProjectFileDescriptor projectDescriptor)
        {
            return JsonConvert.DeserializeObject<ProjectDto>(File.ReadAllText(projectDescriptor.FileName));
        }

        public async Task<bool> DeleteInterimProject(InterimProjectFileDescriptor projectDescriptor)
        {
            if (projectDescriptor == null)
                return false;

            // If the folder is already gone there is nothing to delete, and success is reported
            // without a reload.
            if (!Directory.Exists(Path.GetDirectoryName(projectDescriptor.FileName)))
            {
                return true;
            }

            File.Delete(projectDescriptor.FileName);
            // Passing null lets the scans resolve the current site themselves, but the cached pair
            // then carries null as its site name, so the next GetAllSavedInterimProjects call
            // finds no match and loads again.
            _loaded = await LoadSavedInterimProjects(null);

            return true;
        }

        public async Task<InterimProjectFileDescriptor> SaveInterimProject(ProjectDto projectDto)
        {
            // Writes to EnterpriseCache\<site>\<WorkspaceId>.<ProjectId>.json, replacing any file
            // with the same ids.
            var fileName = MakeFileName(projectDto);
            using (var sw = new StreamWriter(new FileStream(fileName, FileMode.Create, FileAccess.Write,
                FileShare.None)))
            {
                JsonSerializer.Create(new JsonSerializerSettings
                    {
                        DefaultValueHandling = DefaultValueHandling.Include,
                        Formatting = Formatting.None
                    })
                    .Serialize(sw, projectDto);
            }

            _loaded = await LoadSavedInterimProjects(null);
            // The returned descriptor is parsed from the file just written and is null if that
            // file cannot be parsed back.
            return CreateDescriptor(fileName);
        }

        private string GetBaseFolder(string siteName = null)
        {
            // Without a site name, the folder is named for the current site URL.
            return Path.Combine(Path.Combine(ConfigurationDir, "EnterpriseCache"), siteName ?? GetSiteName());
        }

        private string GetWorkspacesCacheName(string siteName = null)
        {
            return GetBaseFolder(siteName) + ".ws.json";
        }

        private string MakeFileName(ProjectDto projectDto)
        {
            var baseFolder = GetBaseFolder();
            Directory.CreateDirectory(baseFolder);
            return Path.Combine(baseFolder, $"{projectDto.WorkspaceId}.{projectDto.ProjectId}.json");
        }

        private string GetSiteName()
        {
            try
            {
                // Authority keeps the port, which is joined with an underscore so it is usable in
                // a path, for example "host:8080" becomes "host_8080"; a null or malformed URL
                // falls back to "Default".
                return new Uri(_zentaBexSdk.SiteUrl).Authority.Replace(':', '_');
            }
            catch
            {
                return "Default";
            }
        }

        /// <summary>
        /// Returns the full paths of the files in a legacy workspace folder, or the shared empty
        /// array when the folder is missing or empty.
        /// </summary>
        private string[] GetSavedInterimProjects(string workspaceName)
        {
            string folderName = GetWorkspaceFolder(workspaceName);
            if (!Directory.Exists(folderName))
                return EmptyList;

            var projects = Directory.GetFiles(folderName);
            if (projects.GetLength(0) == 0)
                return EmptyList;

            return projects;
        }
    }
}
