/*
 * Holds a workspace's user-defined object definition text, a comment and an optional version.
 */
namespace ZentaBex.DesktopIntegration.Dtos
{
    public class WorkspaceUdoDefinitionsDto
    {
        public int WorkspaceId { get; set; }
        public string UdoDefinition { get; set; }
        public string Comment { get; set; }
        public int? Version { get; set; }
    }
}
