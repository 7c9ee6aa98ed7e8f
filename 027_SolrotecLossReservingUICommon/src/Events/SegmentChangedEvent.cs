namespace Solrotec.LossReserving.UI.Common.Events
{
    using Prism.Events;

    /// <summary>
    /// Prism event with an untyped payload announcing a segment change.
    /// </summary>
    public class SegmentChangedEvent : PubSubEvent<object>
    {
    }
}
