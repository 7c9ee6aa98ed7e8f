/*
 * Prism pub-sub event with an untyped object payload that subscribers cast themselves.
 */
using Prism.Events;

namespace Solrotec.LossReserving.UI.Common.Events
{
    public class UpdateTableHeaderEvent : PubSubEvent<object>
    {
    }
}
