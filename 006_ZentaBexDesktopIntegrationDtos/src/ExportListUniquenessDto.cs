/*
 * Names an export list by name and type, with an id that can be null.
 */
namespace ZentaBex.DesktopIntegration.Dtos
{
    public class ExportListUniquenessDto
    {
        public int? ExportListId { get; set; }

        public string ListName { get; set; }
        public string ListType { get; set; }
    }
}
