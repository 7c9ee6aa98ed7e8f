/*
 * Reuses WorkspaceDto unchanged under its own type name, adding no members.
 */
namespace ZentaBex.DesktopIntegration.Dtos
{
    public class TodFactDatabaseDto : WorkspaceDto
    {
    }
}
