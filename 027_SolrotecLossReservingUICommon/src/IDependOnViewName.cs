namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Indicates that the <see cref="ISupportTitle.Title"/> property depends on the view that this segment is bound to,
    /// instead of depending just on another property.
    /// </summary>
    public interface IDependOnViewName
    {
        /// <summary>
        /// Receives both the object name and the view name, since the title is built from the two
        /// together.
        /// </summary>
        void SetName(string name, string viewName);
    }
}
