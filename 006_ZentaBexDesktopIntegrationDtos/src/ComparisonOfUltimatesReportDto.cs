/*
 * Carries a comparison-of-ultimates report: display toggles, the methods included and those
 * available, numeric arrays for the averages and the manual override, marked green-box cells,
 * notes on override cells and an optional floor. The report nests three small record types, and
 * only the green-box type needs its position at construction.
 */
namespace ZentaBex.DesktopIntegration.Dtos
{
    public class ComparisonOfUltimatesReportDto
    {
        public bool ShowSelected { get; set; }
        public bool ShowAverage { get; set; }
        public bool ShowWeights { get; set; }
        public bool ShowWeightedAverage { get; set; }

        public SelectedMethodForComparisonOfUltimatesReportDto[] IncludedUltimates { get; set; }
        public AvailableMethodForComparisonOfUltimatesReportDto[] AvailableUltimates { get; set; }

        public double[] StraightAverage { get; set; }
        public double[] WeightedAverage { get; set; }
        public double[] ManualOverride { get; set; }

        public GreenBoxForComparisonOfUltimatesReportDto[] GreenBoxes { get; set; }

        public CellNoteDto[] ManualOverrideCellNotes { get; set; }
        public int Floor { get; set; }
        public bool UseFloor { get; set; }

        /// <summary>
        /// UseFloor starts true, so a new report has it switched on unless a caller clears it,
        /// while Floor itself starts at 0.
        /// </summary>
        public ComparisonOfUltimatesReportDto()
        {
            UseFloor = true;
        }
    }

    public class SelectedMethodForComparisonOfUltimatesReportDto
    {
        public int Rpid { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string ObjectType { get; set; }
        /// <summary>
        /// WeightsData exists only on included methods; the available-method type below has the
        /// same identity fields without weights.
        /// </summary>
        public double[] WeightsData { get; set; }
    }

    public class AvailableMethodForComparisonOfUltimatesReportDto
    {
        public int Rpid { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string ObjectType { get; set; }
    }

    public class GreenBoxForComparisonOfUltimatesReportDto
    {
        /// <summary>
        /// There is no parameterless constructor, so each green box is always created with both its
        /// row and column index.
        /// </summary>
        public GreenBoxForComparisonOfUltimatesReportDto(int rowIndex, int columnIndex)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public int RowIndex { get; set; }
        public int ColumnIndex { get; set; }
    }
}
