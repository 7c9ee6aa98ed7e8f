// Stand-in for Prism 6's Prism.Interactivity.InteractionRequest.INotification (Prism is not
// served): what an interaction request hands to the view that shows it.
namespace Prism.Interactivity.InteractionRequest
{
    public interface INotification
    {
        string Title { get; set; }

        object Content { get; set; }
    }
}
