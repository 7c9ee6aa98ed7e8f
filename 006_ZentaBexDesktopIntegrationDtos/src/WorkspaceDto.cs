/*
 * Describes a workspace: its id, name, description, dimensions, database name and an array of
 * permission strings.
 */
namespace ZentaBex.DesktopIntegration.Dtos
{
    public class WorkspaceDto
    {
        public int WorkspaceId { get; set; }
        public string WorkspaceName { get; set; }
        public string WorkspaceDescription { get; set; }
        public string WorkspaceDimensions { get; set; }
        public string DbName { get; set; }
        public string[] Permissions { get; set; }
    }
}
