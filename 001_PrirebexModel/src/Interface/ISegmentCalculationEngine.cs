/*
 * Resolves data tables and factor-series exhibits by catalog reference; IProjectModel hands one
 * out per calculated segment definition.
 */
using Prirebex.Model.ReservePro;

namespace Prirebex.Model.Interface
{
    public interface ISegmentCalculationEngine
    {
        IDataTable GetTable(CatalogItemReference tableRef);
        IFactorSeriesHolder GetExhibit(CatalogItemReference catalogRef);
    }
}
