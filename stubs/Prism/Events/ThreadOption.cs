// Stand-in for Prism 6's Prism.Events.ThreadOption (Prism is not served): the thread a
// subscriber of a PubSubEvent is called on.
namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }
}
