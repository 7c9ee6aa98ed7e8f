// Stand-in for Prism 6's Prism.Interactivity.InteractionRequest.Confirmation (Prism is not served).
namespace Prism.Interactivity.InteractionRequest
{
    public class Confirmation : Notification, IConfirmation
    {
        public bool Confirmed { get; set; }
    }
}
