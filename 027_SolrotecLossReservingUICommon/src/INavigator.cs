
namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Defines a generic interface for controlling the UI.
    /// </summary>
    public interface INavigator
    {
        /// <summary>
        /// Scrolls the data grid to a certain grid cell and node.
        /// </summary>
        /// <param name="node">Reference to the new current row.</param>
        void NavigateTo(Node node);
    }
}
