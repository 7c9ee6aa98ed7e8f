// Stand-in for Prism 6's Prism.Events.IEventAggregator (Prism is not served): hands out one
// instance of each event type, so publishers and subscribers meet.
namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}
