/*
 * A typed observable collection of WPF menu items that adds no members of its own.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Common.Helpers
{
    public class DataGridRecordMenuItems : ObservableCollection<MenuItem>
    {
    }
}
