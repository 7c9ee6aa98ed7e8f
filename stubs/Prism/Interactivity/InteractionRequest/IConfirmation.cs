// Stand-in for Prism 6's Prism.Interactivity.InteractionRequest.IConfirmation (Prism is not
// served): a notification the user answers yes or no.
namespace Prism.Interactivity.InteractionRequest
{
    public interface IConfirmation : INotification
    {
        bool Confirmed { get; set; }
    }
}
