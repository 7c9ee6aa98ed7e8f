/*
 * Scope choice: a single segment, all segments, or an aggregation.
 */
namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public enum Segment_All_Aggregation_Enum
    {
        Segment = 0,
        AllSegment = 1,
        Aggregation = 2
    }
}
