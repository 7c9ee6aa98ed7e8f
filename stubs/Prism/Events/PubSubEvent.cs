// Stand-in for Prism 6's Prism.Events.PubSubEvent<TPayload> (Prism is not served): an event that
// calls every subscribed handler with the published payload.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<Action<TPayload>> _subscribers = new List<Action<TPayload>>();

        public void Subscribe(Action<TPayload> action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            lock (_subscribers)
                _subscribers.Add(action);
        }

        public void Publish(TPayload payload)
        {
            // Handlers run on the publishing thread, in the order they subscribed; a handler that
            // subscribes during a publish is called from the next publish on.
            Action<TPayload>[] subscribers;
            lock (_subscribers)
                subscribers = _subscribers.ToArray();
            foreach (var subscriber in subscribers)
                subscriber(payload);
        }
    }
}
