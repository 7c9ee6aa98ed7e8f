using System;

namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Represents a floating window that stays on top of the main window.
    /// </summary>
    public interface IFloatingWindow
    {
        /// <summary>
        /// Gets or sets a value indicating whether this window is active.
        /// </summary>
        bool IsActive { get; set; }

        /// <summary>
        /// Raised when the window gets activated.
        /// </summary>
        event EventHandler Activated;

        /// <summary>
        /// Raised when the window gets deactivated.
        /// </summary>
        event EventHandler Deactivated;

        /// <summary>
        /// Raised when the window is closed.
        /// </summary>
        event EventHandler Closed;
    }
}
