namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Creates floating windows.
    /// </summary>
    public interface IFloatingWindowFactory
    {
        /// <summary>
        /// Creates a floating window containing the provided content.
        /// </summary>
        /// <param name="content">Floating window content.</param>
        /// <returns>New instance of <see cref="IFloatingWindow"/>.</returns>
        IFloatingWindow Create(object content);
    }
}
