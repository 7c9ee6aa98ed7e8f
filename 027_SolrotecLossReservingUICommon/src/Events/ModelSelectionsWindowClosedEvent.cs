/*
 * Prism pub-sub event that carries a Node as its payload.
 */
namespace Solrotec.LossReserving.UI.Common.Events
{
    using global::Prism.Events;
    using Solrotec.LossReserving.UI.Common;

    public class ModelSelectionsWindowClosedEvent : PubSubEvent<Node>
    {
    }

}
