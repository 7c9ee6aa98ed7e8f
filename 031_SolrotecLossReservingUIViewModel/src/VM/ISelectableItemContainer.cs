using System.Threading.Tasks;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// Implemented by an object providing a single selection from a list
    /// </summary>
    public interface ISelectableItemContainer
    {
        /// <summary>
        /// True if action attached to selection is to launch a dialog
        /// </summary>
        bool IsLazy { get; }

        /// <summary>
        /// Ask for the current selection
        /// </summary>
        /// <returns>The selected item, or null if nothing is selected</returns>
        object GetSelectedItem();

        /// <summary>
        /// When the container is lazy (IsLazy=true), this requests an action based on the current
        /// selection--such as launch a dialog. If not lazy or no item is selected, this returns immediately.
        /// </summary>
        /// <returns>Awaitable task object to allow dialog to complete.</returns>
        Task DoLazyAction();
    }
}
