/*
 * Marks a span of columns, from StartingColumn to EndingColumn, in one row of a block, with the
 * smoothing type to use there.
 */
namespace ZentaBex.DesktopIntegration.Dtos
{
    public class ExhibitSmoothingRangeDto
    {
        public string SmoothingType { get; set; }

        public string BlockType { get; set; }

        public int Row { get; set; }

        public int StartingColumn { get; set; }

        public int EndingColumn { get; set; }
    }
}
