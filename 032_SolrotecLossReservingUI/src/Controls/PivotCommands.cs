/*
 * Declares four routed UI commands for deleting pivot items and filters and for showing and
 * closing a filter popup. PivotCommands is their owner type, and handlers attach through
 * CommandBindings.
 */
using System.Windows.Input;

namespace Solrotec.LossReserving.UI.Controls
{
    public static class PivotCommands
    {
        public static RoutedUICommand
            DeletePivotItem = new RoutedUICommand("DeletePivotitem", "DeletePivotitem", typeof(PivotCommands)),
            DeleteFilter = new RoutedUICommand(nameof(DeleteFilter), nameof(DeleteFilter), typeof(PivotCommands)),

            ShowFilter = new RoutedUICommand(nameof(ShowFilter), nameof(ShowFilter), typeof(PivotCommands)),
            CloseFilter = new RoutedUICommand(nameof(CloseFilter), nameof(CloseFilter), typeof(PivotCommands));
    }
}
