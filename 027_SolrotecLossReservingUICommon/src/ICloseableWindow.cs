namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Implemented by content that must release resources when its window closes.
    /// </summary>
    public interface ICloseableWindow
    {
        /// <summary>
        ///  Called when a window requests to close.
        /// </summary>
        void CleanUp();

        /// <summary>
        /// When set to true, indicates a replace operation is in progress.
        /// </summary>
        bool Replace { get; set; }
    }
}
