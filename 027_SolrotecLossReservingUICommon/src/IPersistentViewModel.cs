namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Describes a view model that supports hiding and showing the window without disposing state.
    /// </summary>
    public interface IPersistentViewModel
    {
        /// <summary>
        /// Gets or sets a value indicating whether this view model is visible.
        /// </summary>
        bool IsVisible { get; set; }
    }
}
