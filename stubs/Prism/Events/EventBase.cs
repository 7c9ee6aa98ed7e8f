// Stand-in for Prism 6's Prism.Events.EventBase (Prism is not served): the base of every event
// that an IEventAggregator hands out.
namespace Prism.Events
{
    public abstract class EventBase
    {
    }
}
