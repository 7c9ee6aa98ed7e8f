// Stand-in for Prism 6's Prism.Interactivity.InteractionRequest.InteractionRequest<T> (Prism is
// not served): Raise hands the context to the views subscribed to Raised, on the caller's thread;
// the callback runs when a view calls the args' Callback (a view shows the dialog and calls it
// when the dialog closes).
using System;

namespace Prism.Interactivity.InteractionRequest
{
    public class InteractionRequest<T> : IInteractionRequest where T : INotification
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public void Raise(T context)
        {
            Raise(context, c => { });
        }

        public void Raise(T context, Action<T> callback)
        {
            Raised?.Invoke(this, new InteractionRequestedEventArgs(context, () => callback?.Invoke(context)));
        }
    }
}
