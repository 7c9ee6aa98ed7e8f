/*
 * Callbacks for refreshing the column definitions grid, one of them per column with a validity
 * flag.
 */
namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public delegate void UpdateColumnDefinitionsGrid();

    public delegate void UpdateColumnDefinitionsGridForColumn(bool isValid);
}
