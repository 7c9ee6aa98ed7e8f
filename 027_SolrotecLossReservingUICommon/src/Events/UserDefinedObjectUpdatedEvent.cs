/*
 * Prism pub-sub event whose payload is a UserDefinedObjectUpdatedEventArgs instance.
 */
using Prism.Events;

namespace Solrotec.LossReserving.UI.Common.Events
{
    public class UserDefinedObjectUpdatedEvent : PubSubEvent<UserDefinedObjectUpdatedEventArgs>
    {
    }
}
