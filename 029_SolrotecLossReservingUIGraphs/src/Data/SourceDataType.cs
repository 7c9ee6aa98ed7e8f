/*
 * Defines string constants naming chart data-source kinds: input diagonal and triangle, method,
 * and several exhibit kinds. Each value comes from nameof, so it equals its own identifier; for
 * example, ExhibitOutliers holds "ExhibitOutliers". Renaming a constant therefore changes the
 * string it stores.
 */
namespace Solrotec.LossReserving.UI.Graphs.Data
{
    public static class SourceDataType
    {
        public const string InputLastDiagonal = nameof(InputLastDiagonal);

        public const string InputTriangleData = nameof(InputTriangleData);

        public const string Method = nameof(Method);

        public const string ExhibitTriangleData = nameof(ExhibitTriangleData);

        public const string ExhibitBoxWhisker = nameof(ExhibitBoxWhisker);

        public const string ExhibitOutliers = nameof(ExhibitOutliers);

        public const string ExhibitHistorical = nameof(ExhibitHistorical);

        public const string ExhibitStatistics = nameof(ExhibitStatistics);

        public const string ExhibitExternal = nameof(ExhibitExternal);

        public const string ExhibitTailFactor = nameof(ExhibitTailFactor);

        public const string ExhibitSelected = nameof(ExhibitSelected);
    }
}
