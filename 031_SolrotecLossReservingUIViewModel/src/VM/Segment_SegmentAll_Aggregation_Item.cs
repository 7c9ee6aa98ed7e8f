/*
 * Pairs a string tuple with a Segment_All_Aggregation_Enum value and has no behaviour of its own.
 */
using System;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class Segment_SegmentAll_Aggregation_Item
    {
        public Tuple<string, string> Tuple { get; set; }
        public Segment_All_Aggregation_Enum Segment_All_Aggregation { get; set; }
    }
}
