/*
 * Returns the grid data source for a given property name.
 */
namespace Solrotec.LossReserving.UI.Common
{
    public interface IGridSourceProvider
    {
        IGridDataSource GetData(string propertyName);
    }
}
