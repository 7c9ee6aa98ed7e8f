// Stand-in for Prism 6's Prism.Interactivity.InteractionRequest.InteractionRequestedEventArgs
// (Prism is not served): the request's context and the callback the view calls when it is done.
using System;

namespace Prism.Interactivity.InteractionRequest
{
    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(INotification context, Action callback)
        {
            Context = context;
            Callback = callback;
        }

        public INotification Context { get; private set; }

        public Action Callback { get; private set; }
    }
}
