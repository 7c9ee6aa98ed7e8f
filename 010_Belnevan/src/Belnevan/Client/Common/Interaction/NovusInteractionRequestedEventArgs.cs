/*
 * Event arguments wrapping the context object passed to Raised, fixed at construction.
 */
using System;

namespace Belnevan.Client.Common.Interaction
{
    public class NovusInteractionRequestedEventArgs : EventArgs
    {
        public NovusInteractionRequestedEventArgs(object context)
        {
            this.Context = context;
        }

        public object Context { get; private set; }
    }
}
