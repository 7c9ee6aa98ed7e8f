/*
 * Declares two shared routed commands for cell notes in tables; handlers come from command
 * bindings on the views.
 */
using System.Windows.Input;

namespace Solrotec.LossReserving.UI.ViewModel.Commands
{
    public static class TableCommands
    {
        public static readonly RoutedUICommand EditCellNote = new RoutedUICommand("Edit Cell Note", "EditCellNote", typeof(TableCommands));
        public static readonly RoutedUICommand DeleteCellNote = new RoutedUICommand("Delete Cell Note", "DeleteCellNote", typeof(TableCommands));
    }
}
