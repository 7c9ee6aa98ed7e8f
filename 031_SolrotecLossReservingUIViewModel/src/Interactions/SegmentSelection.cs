/*
 * Prism confirmation payload that carries the root segment view model for a segment choice.
 */
using Solrotec.LossReserving.UI.ViewModel.VM;
using Prism.Interactivity.InteractionRequest;

namespace Solrotec.LossReserving.UI.ViewModel.Interactions
{
    public class SegmentSelection : Confirmation
    {
        public SegmentRefViewModel RootSegment { get; set; }
    }
}
