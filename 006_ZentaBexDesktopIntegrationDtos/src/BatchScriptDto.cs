/*
 * Describes a named batch script in a workspace, with its ordered command list, an active flag and
 * who created and last updated it and when.
 */
using System;
using System.Collections.Generic;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class BatchScriptDto
    {
        public BatchScriptDto()
        {
            Commands = new List<BatchScriptCommandDto>();
        }

        public int WorkspaceId { get; set; }
        public int BatchScriptId { get; set; }
        public string ScriptName { get; set; }
        public string ScriptDescription { get; set; }
        /// <summary>
        /// Commands has no setter, so callers fill the list made by the constructor instead of
        /// replacing it, and it is never null on a new instance.
        /// </summary>
        public List<BatchScriptCommandDto> Commands { get; }
        public string CreateBy { get; set; }
        public DateTime CreateDate { get; set; }
        public bool IsActive { get; set; }
        public string UpdateBy { get; set; }
        public DateTime UpdateDate { get; set; }
    }
}
