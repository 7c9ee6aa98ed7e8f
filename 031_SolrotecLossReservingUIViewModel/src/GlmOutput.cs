/*
 * Extends PaidUltimate for GLM output, passing true to its base and attaching a GlmUnpaidGraph for
 * the segment.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
    public class GlmOutput : PaidUltimate
    {
        public GlmOutput(Segment segment) 
            : base(segment, true)
        {
            this.UnpaidGraph = new GlmUnpaidGraph(segment);
        }

        public IUnpaidGraphDataSet UnpaidGraph { get; private set; }
    }
}
