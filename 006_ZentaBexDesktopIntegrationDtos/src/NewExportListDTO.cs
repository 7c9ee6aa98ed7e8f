/*
 * Carries an export list's name, data and type, with no id field.
 */
namespace ZentaBex.DesktopIntegration.Dtos
{
    public class NewExportListDTO
    {
        public string ListName { get; set; }
        public string ListData { get; set; }
        public string ListType { get; set; }
    }
}
