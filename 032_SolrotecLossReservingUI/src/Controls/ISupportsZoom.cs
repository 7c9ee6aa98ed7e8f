namespace Solrotec.LossReserving.UI.Controls
{
    /// <summary>
    /// Marks window content that can be zoomed: the window shows its zoom panel for it.
    /// </summary>
    public interface ISupportsZoom
    {
    }
}
