/*
 * Maps a measure name to a table id, with a flag for treating missing data as zero.
 */
namespace ZentaBex.DesktopIntegration.Dtos
{
    public class MeasureMapEntry
    {
        public string MeasureName { get; set; }
        public int TableId { get; set; }
        public bool TreatMissingDataAsZero { get; set; }
    }
}
