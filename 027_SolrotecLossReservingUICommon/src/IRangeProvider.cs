using System.Windows;

namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Provides a way to monitor and change a grid range that a property is related to.
    /// </summary>
    public interface IRangeProvider
    {
        /// <summary>
        /// Returns the grid range tied to the property reached by this path.
        /// </summary>
        Range GetRange(PropertyPath path);
        object GetItem(int index);
    }
}
