/*
 * Carries one boolean setting, LockDataFromDTO, false by default.
 */
namespace ZentaBex.DesktopIntegration.Dtos
{
    public class SettingsDto
    {
        public bool LockDataFromDTO { get; set; }
    }
}
