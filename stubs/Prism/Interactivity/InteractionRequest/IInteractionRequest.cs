// Stand-in for Prism 6's Prism.Interactivity.InteractionRequest.IInteractionRequest (Prism is not
// served): the event a view subscribes to in order to show a request.
using System;

namespace Prism.Interactivity.InteractionRequest
{
    public interface IInteractionRequest
    {
        event EventHandler<InteractionRequestedEventArgs> Raised;
    }
}
