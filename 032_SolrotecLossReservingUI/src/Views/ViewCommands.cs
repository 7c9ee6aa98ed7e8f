using System.Windows.Input;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Routed commands of the table views: show a cell's formula (the grids' context menus raise
    /// it, the views answer it), and the method views' default and manual selection commands.
    /// </summary>
    public static class ViewCommands
    {
        public static readonly RoutedUICommand ShowFormula = new RoutedUICommand("Show Formula", "ShowFormula", typeof(ViewCommands));
        public static readonly RoutedUICommand SetAsDefault = new RoutedUICommand("Set As Default", "SetAsDefault", typeof(ViewCommands));
        public static readonly RoutedUICommand RemoveAsDefault = new RoutedUICommand("Remove As Default", "RemoveAsDefault", typeof(ViewCommands));
        public static readonly RoutedUICommand CopyValueToManualSelected = new RoutedUICommand("Copy Value To Manual Selected", "CopyValueToManualSelected", typeof(ViewCommands));
    }
}
