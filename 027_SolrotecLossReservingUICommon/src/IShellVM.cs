namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Represents a view model for the main window.
    /// </summary>
    public interface IShellVM
    {
        /// <summary>
        /// Gets or sets a value indicating whether the preview pane on the main window is collapsed.
        /// </summary>
        bool IsPreviewPaneCollapsed { get; set; }
    }
}
