/*
 * String constants naming Prism UI regions, so region registration and lookup share one spelling.
 * Each value equals its constant's name except NavigationTestBar.
 */
namespace Solrotec.LossReserving.UI.Common
{
    public static class RegionNames
    {
        public const string ExcelRegionContainer_ElementsForExport = "ExcelRegionContainer_ElementsForExport";
        public const string WordRegionContainer_ElementsForExport = "WordRegionContainer_ElementsForExport";
        public const string Export_SegmentOrAggregationOptions = "Export_SegmentOrAggregationOptions";
        public const string NavigationBar = "NavigationBar";
        public const string NavigationBar2 = "NavigationBar2";
        /// <summary>
        /// The constant's name and value differ here, so XAML or code that uses the literal must
        /// use NavigationBarX, not NavigationTestBar.
        /// </summary>
        public const string NavigationTestBar = "NavigationBarX";
        public const string DesktopRegion = "DesktopRegion";
        public const string TestRegion = "TestRegion";
        public const string MainNavigationFolderRegion = "MainNavigationFolderRegion";
        public const string MainNavigationListViewRegion = "MainNavigationListViewRegion";
        public const string MainNavigationPreviewRegion = "MainNavigationPreviewRegion";
        public const string MainWindowRegion = "MainWindowRegion";
        public const string TableWindowSecondaryNavigationListViewRegion = "TableWindowSecondaryNavigationListViewRegion";
    }
}
