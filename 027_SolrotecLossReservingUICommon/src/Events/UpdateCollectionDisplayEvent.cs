/*
 * Prism pub-sub event with an untyped object payload that subscribers cast themselves.
 */
namespace Solrotec.LossReserving.UI.Common.Events
{
    using global::Prism.Events;

    public class UpdateCollectionDisplayEvent : PubSubEvent<object>
    {
    }
}
