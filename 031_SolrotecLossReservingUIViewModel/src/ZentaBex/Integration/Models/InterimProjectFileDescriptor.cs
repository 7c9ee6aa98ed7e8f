/*
 * Describes a locally held interim project file, built from a project shape plus identifiers.
 */
using System;
using System.IO;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class InterimProjectFileDescriptor
    {
        /// <summary>
        /// shape is dereferenced at once, so it must not be null; WorkspaceName is not set here and
        /// stays null until assigned.
        /// </summary>
        public InterimProjectFileDescriptor(string fileName, string projectName, Guid projectGuid, int workspaceId, int? projectId,
            Model.ProjectShape shape)
        {
            FileName = fileName;
            ProjectName = projectName;
            ProjectGuid = projectGuid;
            ProjectId = projectId;
            ValuationDate = shape.ValuationDate;
            WorkspaceId = workspaceId;
            // abbrev: false asks the shape for its unabbreviated text.
            DataStructure = shape.AsString(abbrev: false);
            ExposureType = shape.ExposureType;
            // null means the checkout state is still unknown; only code in this assembly can set
            // it.
            CheckedOut = null;
        }

        public int WorkspaceId { get; }

        public string WorkspaceName { get; set; }

        public string ProjectName { get; }

        public int? ProjectId { get; }

        public Guid ProjectGuid { get; }

        public DateTime ValuationDate { get; }

        public string FileName { get; }

        public string DataStructure { get; }

        public string ExposureType { get; }

        /// <summary>
        /// Read from the file system on each access, so it follows later writes instead of being
        /// cached.
        /// </summary>
        public DateTime LocalTimestamp => File.GetLastWriteTime(FileName);

        public bool? CheckedOut { get; internal set; }
    }
}
