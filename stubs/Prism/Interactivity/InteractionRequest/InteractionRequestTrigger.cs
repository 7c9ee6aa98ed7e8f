// Stand-in for Prism 6's Prism.Interactivity.InteractionRequest.InteractionRequestTrigger (Prism
// is not served): an event trigger on the Raised event of the interaction request bound to its
// SourceObject; its actions get the InteractionRequestedEventArgs.
using System.Windows.Interactivity;

namespace Prism.Interactivity.InteractionRequest
{
    public class InteractionRequestTrigger : EventTrigger
    {
        protected override string GetEventName()
        {
            return "Raised";
        }
    }
}
