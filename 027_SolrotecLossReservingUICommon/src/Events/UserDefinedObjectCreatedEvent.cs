/*
 * Prism pub-sub event whose payload is a UserDefinedObjectCreatedEventArgs instance.
 */
using Prism.Events;

namespace Solrotec.LossReserving.UI.Common.Events
{
    public class UserDefinedObjectCreatedEvent : PubSubEvent<UserDefinedObjectCreatedEventArgs>
    {
    }
}
