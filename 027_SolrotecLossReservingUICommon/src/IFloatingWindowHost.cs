using System;

namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Provides a place to host a floating window collection.
    /// </summary>
    public interface IFloatingWindowHost
    {
        /// <summary>
        /// Adds a floating window to the collection.
        /// </summary>
        /// <param name="window">Floating window to add.</param>
        void Add(object window);

        /// <summary>
        /// Occurs when the value of currently active <see cref="IFloatingWindow"/> changes.
        /// </summary>
        event EventHandler<ValueChanged<IFloatingWindow>> ActiveWindowChanged;
    }
}
