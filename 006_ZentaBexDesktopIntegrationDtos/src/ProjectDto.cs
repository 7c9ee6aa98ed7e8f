/*
 * Defines the project records: a project with its segments, settings text and table library, the
 * segment and table records beneath it, the ids returned for a created project, and a
 * table-library version. Segment tables and the table library travel as raw JSON, project and
 * segment settings as plain strings, and audit dates on projects and segments are strings rather
 * than DateTime.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ZentaBex.DesktopIntegration.Dtos
{
    /// <summary>
    /// Binds a table's id and name to its DataDto contents.
    /// </summary>
    public class TableDataDto
    {
        public int TableId { get; set; }
        public string TableName { get; set; }
        public DataDto TableData { get; set; }
    }

    public class SegmentDto
    {
        public int SegmentId { get; set; }
        public string SegmentName { get; set; }
        public string SegmentDescription { get; set; }
        public string SegmentSettings { get; set; }
        /// <summary>
        /// Tables is an untyped JSON token, so a segment's tables are not checked against any shape
        /// here.
        /// </summary>
        public JToken Tables { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedBy { get; set; }
        public string UpdatedDate { get; set; }
        public string CheckedOutUser { get; set; }
        public string CheckedOutTimestamp { get; set; }
    }

    /// <summary>
    /// Neither dictionary is created by default, so both are null until assigned.
    /// </summary>
    public class CalculatedSegmentConfigurationDto
    {
        /// <summary>
        /// A dictionary keyed by segmentId with a value of the new name of the segment
        /// </summary>
        public Dictionary<Guid, string> Segments { get; set; }

        /// <summary>
        /// A dictionary mapping a migration table id to its segment id
        /// </summary>
        public Dictionary<int, Guid> Tables { get; set; }
    }

    public class ProjectDto
    {
        /// <summary>
        /// Segments starts as an empty list and Comments as an empty string; every other reference
        /// property starts null.
        /// </summary>
        public ProjectDto()
        {
            Segments = new List<SegmentDto>();
            Comments = string.Empty;
        }

        public int WorkspaceId { get; set; }
        public int ProjectId { get; set; }
        public string ProjectName { get; set; }
        public string ProjectDescription { get; set; }
        public string Author { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// ProjectUniqueness is a separate object and is not filled from this project's other
        /// fields here.
        /// </summary>
        public ProjectUniquenessDto ProjectUniqueness { get; set; }
        public string ProjectSettings { get; set; }
        public string CheckedOutUser { get; set; }
        public string CheckedOutTimestamp { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedBy { get; set; }
        public string UpdatedDate { get; set; }
        /// <summary>
        /// Typed as IEnumerable, so callers can enumerate segments but get no Add through this
        /// property, even though the default instance is a List.
        /// </summary>
        public IEnumerable<SegmentDto> Segments { get; set; }
        /// <summary>
        /// Nullable, so a project can carry no table-library version at all; TableLibraryChanged
        /// and TableLibrary are set independently of it.
        /// </summary>
        public int? TableLibraryVersion { get; set; }
        public bool TableLibraryChanged { get; set; }
        public JObject TableLibrary { get; set; }
        public int ProjectVersion { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// Level and Locked are nullable, so an absent value stays null instead of becoming 0 or
        /// false.
        /// </summary>
        public int? Level { get; set; }
        public bool? Locked { get; set; }
        public int ProjectFormatVersion { get; set; }
        public int SourceProjectId { get; set; }
    }

    /// <summary>
    /// Returns the id of a created project and its segments; Segments starts empty rather than
    /// null.
    /// </summary>
    public class CreatedProjectDto
    {
        public CreatedProjectDto()
        {
            Segments = new List<CreatedSegmentDto>();
        }

        public int ProjectId { get; set; }
        public List<CreatedSegmentDto> Segments { get; set; }
    }

    public class CreatedSegmentDto
    {
        public int SegmentId { get; set; }
        public string SegmentName { get; set; }
    }

    /// <summary>
    /// Wraps a single table-library version number.
    /// </summary>
    public class TableLibraryVersionDto
    {
        public int Version { get; set; }
    }
}
