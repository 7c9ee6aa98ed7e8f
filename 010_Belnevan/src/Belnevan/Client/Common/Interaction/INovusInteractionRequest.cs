/*
 * Exposes the Raised event that interaction requests fire with their context.
 */
using System;

namespace Belnevan.Client.Common.Interaction
{
    public interface INovusInteractionRequest
    {
        event EventHandler<NovusInteractionRequestedEventArgs> Raised;
    }
}
