/*
 * Carries a named export list with its data and type as strings, and enumerates the kinds of
 * export list, each tagged with a short code.
 */
using System.ComponentModel;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class UpdateExportListDataDTO
    {
        public string ListName { get; set; }
        public string ListData { get; set; }
        public string ListType { get; set; }
    }

    public enum ExportListType
    {
        /// <summary>
        /// Description holds each member's short code, which can be read through
        /// DescriptionAttribute.
        /// </summary>
        [Description("xls")]
        ExportToExcel,
        [Description("pdf")]
        PrintToPdf,
        [Description("lib")]
        CollectionLibrary,
        [Description("opt")]
        ExhibitOptions,
        [Description("stp")]
        DataDefaults,
        [Description("ops")]
        ExhibitDefaults
    }
}
