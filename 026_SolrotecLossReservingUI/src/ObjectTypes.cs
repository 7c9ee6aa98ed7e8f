using Prirebex.Model;

namespace Solrotec.LossReserving.UI
{
    /// <summary>
    /// The names SystemChartDefaultOptionsProvider reads catalogue object types under, each the
    /// DataObjectType a CatalogItemReference carries: triangles are inputs, forecasts projections,
    /// and LDF selections exhibits (whose local id, the last three digits, names the factor table).
    /// </summary>
    internal static class ObjectTypes
    {
        public const DataObjectType Triangle = DataObjectType.Triangle;
        public const DataObjectType Forecast = DataObjectType.Projection;
        public const DataObjectType LDF = DataObjectType.Exhibit;
    }
}
