namespace Solrotec.LossReserving.UI.Common.Events
{
    using global::Prism.Events;

    /// <summary>
    /// Update is the default used by the single-argument CollectionUpdateInfo constructor.
    /// </summary>
    public enum TypeOfChange
    {
        Update,
        Delete,
        // 032's collection preview reloads on a requested update (the editor's Update) and
        // clears on a completed one.
        UpdateCompleted,
        UpdateRequested = Update,
    }

    public class CollectionUpdatedEvent : PubSubEvent<CollectionUpdateInfo>
    {
    }

    public struct CollectionUpdateInfo
    {
        /// <summary>
        /// Chaining to this() zero-initialises the struct so the auto-properties can be assigned.
        /// </summary>
        public CollectionUpdateInfo(int compositeID, TypeOfChange typeOfChange) : this()
        {
            TypeOfChange = typeOfChange;
            this.CompositeID = compositeID;
        }

        public CollectionUpdateInfo(int compositeID) : this(compositeID, TypeOfChange.Update)
        {
        }

        public TypeOfChange TypeOfChange { get; private set; }
        public int CompositeID { get; private set; }
    }
}
