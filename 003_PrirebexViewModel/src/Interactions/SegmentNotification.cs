/*
 * Carries a segment through a Prism notification request, with a settable Handled flag; the
 * segment is fixed at construction and exposed read-only.
 */
using Prirebex.Model.Interface;
using Prism.Interactivity.InteractionRequest;

namespace Prirebex.ViewModel.Interactions
{
    /// <summary>
    /// Model for interaction referring to a segment.
    /// </summary>
    public class SegmentNotification : Notification
    {
        private readonly ISegmentModel _segment;

        public SegmentNotification(ISegmentModel segment)
        {
            _segment = segment;
        }

        public ISegmentModel Segment => _segment;
        public bool Handled { get; set; }
    }
}
