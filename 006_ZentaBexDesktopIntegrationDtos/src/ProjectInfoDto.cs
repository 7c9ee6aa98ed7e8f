/*
 * Identifies a project in a workspace, with a checkout flag and nullable level and lock values.
 */
namespace ZentaBex.DesktopIntegration.Dtos
{
    public class ProjectInfoDto
    {
        public int WorkspaceId { get; set; }
        public int ProjectId { get; set; }
        public bool CheckoutFlag { get; set; }
        public int? Level { get; set; }
        public bool? Locked { get; set; }
    }
}
