/*
 * Identifies a segment by UID and gives its name and description.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class SegmentInfo
    {
        public string UID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
