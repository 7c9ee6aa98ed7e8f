// Stand-in for Prism 6's Prism.Interactivity.InteractionRequest.InteractionRequestTrigger (Prism
// is not served): an event trigger on the Raised event of the interaction request it is bound to
// (SourceObject), so a view's actions answer the view model's requests.
using System.Windows.Interactivity;

namespace Prism.Interactivity.InteractionRequest
{
    public class InteractionRequestTrigger : EventTrigger
    {
        public InteractionRequestTrigger() : base("Raised")
        {
        }
    }
}
