/*
 * Identifies a table cell or column by table, segment and indices, fetches a list of strings for
 * it asynchronously, and can report an error message.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prirebex.Model.Interface
{
    public interface IDrillDownTarget
    {
        int TableId { get; }
        string TableName { get; }
        string SegmentName { get; }

        int RowIndex { get; }
        int ColIndex { get; }
 
        bool IsColumn { get; }
    }

    public interface IDrillDownDataProvider
    {
        Task<IList<string>> GetCellClaimsData(IDrillDownTarget target);

        Task RaiseErrorMessageAsync(string message);
    }

}
