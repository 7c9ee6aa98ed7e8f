/*
 * Carries one table's numeric data as jagged arrays, both plain and incremental, with type codes,
 * optional report and exhibit details, cell notes and a footnote.
 */
using Newtonsoft.Json.Linq;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class DataDto
    {
        public double[][] Data { get; set; }
        public double[][] Incremental { get; set; }
        public int IsCalculated { get; set; }
        public int DataType { get; set; }
        public int DataSubType { get; set; }
        public ComparisonOfUltimatesReportDto ComparisonOfUltimatesReport { get; set; }
        public ExhibitDto Exhibit { get; set; }
        public CellNoteDto[] CellNotes { get; set; }
        public string Footnote { get; set; }
        /// <summary>
        /// ExtendedData is a raw JSON token, so its shape is not fixed here.
        /// </summary>
        public JToken ExtendedData { get; set; }

    }
}
