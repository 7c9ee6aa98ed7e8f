/*
 * Declares shared routed commands for exhibit views, each with a display label and a name. They
 * carry no logic; whichever element handles them through a command binding supplies the behaviour.
 */
using System.Windows.Input;

namespace Solrotec.LossReserving.UI.ViewModel.Commands
{
    public static class ExhibitCommands
    {
        /// <summary>
        /// The first argument is the text shown in menus. The second is the command's name, which
        /// is kept separate from that label.
        /// </summary>
        public static readonly RoutedUICommand AddCellReference = new RoutedUICommand("Set as Default", "AddCellReference", typeof(ExhibitCommands));
        public static readonly RoutedUICommand RemoveCellReference = new RoutedUICommand("Remove as Default", "RemoveCellReference", typeof(ExhibitCommands));
        public static readonly RoutedUICommand AddOverride = new RoutedUICommand("Copy Value To Manual Selected", "AddOverride", typeof(ExhibitCommands));
        public static readonly RoutedUICommand TFAAdd = new RoutedUICommand("Add", "TFAAdd", typeof(ExhibitCommands));
        public static readonly RoutedUICommand TFAEdit = new RoutedUICommand("Edit", "TFAEdit", typeof(ExhibitCommands));
        public static readonly RoutedUICommand TFADelete = new RoutedUICommand("Delete", "TFADelete", typeof(ExhibitCommands));
    }
}
