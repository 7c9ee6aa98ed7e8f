namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Indicates that the object has local changes that can be saved and reset to "clean" save.
    /// </summary>
    public interface IDirtyObject
    {
        /// <summary>
        /// Removes local changes
        /// </summary>
        void Clean();
    }
}
