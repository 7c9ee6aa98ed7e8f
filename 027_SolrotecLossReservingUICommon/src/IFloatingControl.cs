namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Describes a control that can be displayed on a floating window.
    /// </summary>
    public interface IFloatingControl
    {
        /// <summary>
        /// Gets or sets the window title.
        /// </summary>
        object Title { get; set; }
    }
}
