using Prism.Events;

namespace Solrotec.LossReserving.UI.Common.Events
{
    /// <summary>
    /// Notifies the application that the underlying project/vintage has changed.
    /// </summary>
    public class ReserveProDataChangedEvent : PubSubEvent<object>
    {
    }

    /// <summary>
    /// Notifies the application that a save operation will be required.
    /// </summary>
    public class PrepareForProjectChangeEvent : PubSubEvent<object>
    {
    }

    /// <summary>
    /// Raised when OpenModelSelections button is pressed
    /// </summary>
    public class OpenModelSelectionsEvent : PubSubEvent<Node>
    {
    }

}
