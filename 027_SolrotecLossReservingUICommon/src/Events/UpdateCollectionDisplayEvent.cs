namespace Solrotec.LossReserving.UI.Common.Events
{
    using Prirebex.Model.Scenarios;
    using Prism.Events;

    /// <summary>
    /// Published with an untyped payload; subscribers must cast it themselves.
    /// </summary>
    public class UpdateCollectionDisplayEvent : PubSubEvent<object>
    {
    }
}
