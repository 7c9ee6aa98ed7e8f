namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Marks window content that can be zoomed: the window shows its zoom panel for it.
    /// </summary>
    public interface ISupportsZoom
    {
    }
}
