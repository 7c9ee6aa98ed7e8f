namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Describes an object that is owned by and object, but does not have a back reference.
    /// </summary>
    public interface IOwnedObject
    {
        /// <summary>
        /// Object owner.
        /// </summary>
        object Owner { get; }
    }
}
