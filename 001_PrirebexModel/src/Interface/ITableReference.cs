/*
 * Handle to a table: int id, name, string segment id, status, object type and catalog reference.
 */
using Prirebex.Model.ReservePro;

namespace Prirebex.Model.Interface
{
    public interface ITableReference
    {
        int Id { get; }

        string Name { get; }
        string SegmentId { get; }
        DataObjectStatus Status { get; }
        DataObjectType ObjectType { get; }
        CatalogItemReference CatalogRef { get; }
    }
}
