// Stand-in for the ZentaBex ("Enterprise") web API: the server's state, held in memory. The seed
// file gives what the API itself cannot create (users and their tokens, keys and workspaces,
// workspaces, fact databases, settings, batch scripts and batch jobs) and some projects; the
// rest starts empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using ZentaBex.DesktopIntegration.Dtos;

namespace ZentaBexServer
{
    public class User
    {
        public string UserId { get; set; }
        public string Token { get; set; }
        public string UserKey { get; set; }
        /// <summary>Workspace (or database) id → the permissions the user holds there.</summary>
        public Dictionary<int, string[]> Permissions { get; set; } = new Dictionary<int, string[]>();
    }

    public class BatchJob
    {
        public Guid BatchJobId { get; set; }
        public int DatabaseId { get; set; }
        public bool Cancelled { get; set; }
    }

    public class ProjectRecord
    {
        public ProjectDto Project { get; set; }
        public string CheckedOutBy { get; set; }
        public DateTime? CheckedOutAt { get; set; }
        public string Status { get; set; }
        /// <summary>The project as it was at check-out, put back by an undo.</summary>
        public string Snapshot { get; set; }
        public Dictionary<int, DimensionValuesDto> Dimensions { get; } = new Dictionary<int, DimensionValuesDto>();
    }

    /// <summary>A queued project create or update; its outcome is null until it has run.</summary>
    public class ProjectTask
    {
        public int TaskId { get; set; }
        public string Command { get; set; }
        public int WorkspaceId { get; set; }
        public string UserId { get; set; }
        public ProjectDto Project { get; set; }
        public DateTime DueAt { get; set; }
        public bool Done { get; set; }
        public object Result { get; set; }
    }

    public class Store
    {
        // Seeded.
        public int TaskSeconds { get; set; }
        public bool LockDataFromDTO { get; set; }
        public List<User> Users { get; set; } = new List<User>();
        public List<WorkspaceDto> Workspaces { get; set; } = new List<WorkspaceDto>();
        public List<TodFactDatabaseDto> FactDatabases { get; set; } = new List<TodFactDatabaseDto>();
        public Dictionary<int, SettingsDto> Settings { get; set; } = new Dictionary<int, SettingsDto>();
        public List<BatchScriptDto> BatchScripts { get; set; } = new List<BatchScriptDto>();
        public List<BatchJob> BatchJobs { get; set; } = new List<BatchJob>();

        // Made through the API.
        [JsonIgnore] public Dictionary<int, ProjectRecord> Projects { get; } = new Dictionary<int, ProjectRecord>();
        [JsonIgnore] public Dictionary<int, ProjectTask> Tasks { get; } = new Dictionary<int, ProjectTask>();
        /// <summary>Workspace id → its table-library versions; version n is at index n - 1.</summary>
        [JsonIgnore] public Dictionary<int, List<WorkspaceUdoDefinitionsDto>> TableLibraries { get; } = new Dictionary<int, List<WorkspaceUdoDefinitionsDto>>();
        [JsonIgnore] public Dictionary<int, MeasureMapperDTO> Mappers { get; } = new Dictionary<int, MeasureMapperDTO>();
        [JsonIgnore] public Dictionary<int, int> MapperDatabase { get; } = new Dictionary<int, int>();
        [JsonIgnore] public Dictionary<int, List<ExportListDTO>> ExportLists { get; } = new Dictionary<int, List<ExportListDTO>>();

        private int _lastId;

        public int NextId() => ++_lastId;

        /// <summary>Seeded projects, none checked out.</summary>
        [JsonProperty("projects")]
        public List<ProjectDto> SeedProjects { get; set; } = new List<ProjectDto>();

        public static Store Load(string seedPath)
        {
            var store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(seedPath));
            foreach (var project in store.SeedProjects)
            {
                store.Projects[project.ProjectId] = new ProjectRecord { Project = project };
                store._lastId = Math.Max(store._lastId, project.Segments.Select(s => s.SegmentId).DefaultIfEmpty().Max());
                store._lastId = Math.Max(store._lastId, project.ProjectId);
            }
            return store;
        }
    }
}
