/*
 * Exposes a column graph's axis label and titles; UpdateTitle is a settable callback that the
 * owner can assign.
 */
using System;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    public interface IColumnGraph
    {
        String XAxisLabel { get; }

        Action UpdateTitle { get; set; }
        String GraphTitle { get; }
        String CompositeTitle { get; }
        String ObjectType { get; }
        String SegmentName { get; }
    }
}
