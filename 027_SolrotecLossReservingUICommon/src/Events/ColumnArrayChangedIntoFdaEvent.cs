/*
 * Prism pub-sub event whose payload carries only an integer Id.
 */
namespace Solrotec.LossReserving.UI.Common.Events
{
    using global::Prism.Events;

    public class ColumnArrayChangedIntoFdaEventArgs
    {
        public int Id { get; set; }
    }
    public class ColumnArrayChangedIntoFdaEvent : PubSubEvent<ColumnArrayChangedIntoFdaEventArgs>
    {
    }
}
