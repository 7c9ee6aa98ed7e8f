using System.Collections.Generic;
using System.Windows;

namespace Solrotec.Prism.Interfaces
{
    /// <summary>
    /// A main window whose region shows each view in a window of its own beside it.
    /// </summary>
    public interface IAbstractDesktop
    {
        /// <summary>The open peer windows.</summary>
        ICollection<Window> PeerWindows { get; }

        /// <summary>A new, empty peer window.</summary>
        Window CreatePeer();
    }
}
