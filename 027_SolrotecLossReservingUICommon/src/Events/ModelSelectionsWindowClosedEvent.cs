namespace Solrotec.LossReserving.UI.Common.Events
{
    using Prism.Events;
    using Solrotec.LossReserving.UI.Common.Syncfusion.Navigation;
    using Solrotec.LossReserving.UI.Common;

    /// <summary>
    /// Payload is the node whose model selections window was closed.
    /// </summary>
    public class ModelSelectionsWindowClosedEvent : PubSubEvent<Node>
    {
    }

}
