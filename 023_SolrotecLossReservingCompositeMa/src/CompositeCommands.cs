/*
 * Defines three static routed UI commands for deleting, zooming and opening a view externally,
 * each owned by this class, for views to bind and handle.
 */
using System.Windows.Input;

namespace Solrotec.LossReserving.CompositeManager
{
    public static class CompositeCommands
    {
        public static RoutedUICommand Delete = new RoutedUICommand("Delete View", "Delete", typeof(CompositeCommands));
        public static RoutedUICommand ZoomIn = new RoutedUICommand("Zoom View", "ZoomIn", typeof(CompositeCommands));
        public static RoutedUICommand OpenExternal = new RoutedUICommand("Open External View", "OpenExternal", typeof(CompositeCommands));
    }
}
