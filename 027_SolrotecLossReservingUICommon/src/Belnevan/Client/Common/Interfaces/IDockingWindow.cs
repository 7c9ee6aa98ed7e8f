using System.Windows;

namespace Belnevan.Client.Common.Interfaces
{
    /// <summary>
    /// Provides access to the underlying dockable window.
    /// </summary>
    public interface IDockingWindow
    {
        /// <summary>
        /// Lets callers treat windows showing a graph differently.
        /// </summary>
        bool ContainsGraph();

        string DataTitle { get; set; }

        Window Owner { get; set; }

        void Show();

        /// <summary>
        /// Set so the window can report drops and moves back to its manager.
        /// </summary>
        Solrotec.LossReserving.UI.Common.ICompositeManager CompositeManager { get; set; }

        Token Token { get; set; }

        void Close();
    }
}
