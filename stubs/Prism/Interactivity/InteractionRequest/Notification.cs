// Stand-in for Prism 6's Prism.Interactivity.InteractionRequest.Notification (Prism is not served).
namespace Prism.Interactivity.InteractionRequest
{
    public class Notification : INotification
    {
        public string Title { get; set; }

        public object Content { get; set; }
    }
}
