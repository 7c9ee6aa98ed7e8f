// Stand-in for Prism 6's PubSubEvent<TPayload>.Subscribe(Action<TPayload>, ThreadOption) and
// Subscribe(action, ThreadOption, keepSubscriberReferenceAlive, filter) (Prism is not served): the
// handler is called on the thread the option names, for the payloads the filter accepts; every
// subscriber is held strongly.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    public static class PubSubEventThreadOptionExtensions
    {
        public static void Subscribe<TPayload>(this PubSubEvent<TPayload> pubSubEvent, Action<TPayload> action, ThreadOption threadOption,
            bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            pubSubEvent.Subscribe(payload =>
            {
                if (filter == null || filter(payload))
                    action(payload);
            }, threadOption);
        }

        public static void Subscribe<TPayload>(this PubSubEvent<TPayload> pubSubEvent, Action<TPayload> action, ThreadOption threadOption)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            switch (threadOption)
            {
                case ThreadOption.UIThread:
                    // The UI thread is the one that subscribes (Prism takes the aggregator's); its
                    // context gets the call posted. Without a context the publisher's thread runs it.
                    var context = SynchronizationContext.Current;
                    pubSubEvent.Subscribe(payload =>
                    {
                        if (context == null)
                            action(payload);
                        else
                            context.Post(_ => action(payload), null);
                    });
                    break;
                case ThreadOption.BackgroundThread:
                    pubSubEvent.Subscribe(payload => Task.Run(() => action(payload)));
                    break;
                default:
                    pubSubEvent.Subscribe(action);
                    break;
            }
        }
    }
}
