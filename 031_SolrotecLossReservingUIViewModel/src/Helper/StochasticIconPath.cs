/*
 * Maps a view or plot type name to the pack URI of a 16-pixel tree icon in the Views assembly's
 * Images folder. Each known name gets one of four icons: report, graph, triangle or model options.
 * Any other name gets the model-options icon, so the lookup never fails for an unknown name.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Helper
{
    public class StochasticIconPath
    {
        public static string GetStochasticIconPath(string typeName)
        {
            // Every "Printing" substring is removed, so a printing variant gets the same icon as
            // its base name; for example, "UltimateViewPrinting" becomes "UltimateView". A null
            // typeName throws here.
            typeName = typeName.Replace("Printing", string.Empty);
            // Matching on a string in a switch is exact and case-sensitive, so "triangleview"
            // would not match "TriangleView" and would get the default icon.
            switch (typeName)
            {
                case "CashFlowView":
                case "CorrMatrixView":
                case "CorrMatrixWithDoFView":
                case "DeterministicView":
                case "ExposureView":
                case "IncrementalsView":
                case "KateView":
                case "MeanIncrementalsView":
                case "ModelWeightsView":
                case "RunOffView":
                case "SettingsSummaryView":
                case "StandardView":
                case "SummaryDeterministicView":
                case "SummaryResultsByModView":
                case "UltClaimsAndLossesView":
                case "UltimateView":
                case "UserSelCorrMatrixView":
                case "PercentTriangleWithTotalsView":
                case "TriangleWithTotalsView":
                case "FitStatisticsView":
                case "ParamReview":
                case "GlmModelFitDiagnosticsView":
                    // This is the report icon, shared by every name in the group of cases above.
                    return @"pack://application:,,,/Solrotec.LossReserving.UI.Views;component/Images/report_forTree_16.png";
                case "Distribution":
                case "HayneDistribution":
                case "HayneUnpaid":
                case "HeteroSelection":
                case "NormPlot":
                case "ResidRelat":
                case "Residuals":
                case "SummaryDistribution":
                case "ExposurePeriodResidualPlot":
                case "DevelopmentPeriodResidualPlot":
                case "CalendarPeriodResidualPlot":
                case "GlmNormPlot":
                case "GlmBoxWhiskerPlot":
                case "GlmDistribution":
                    // This is the graph icon for the plot names listed above.
                    return @"pack://application:,,,/Solrotec.LossReserving.UI.Views;component/Images/graph_forTree_16.png";
                case "CumulativeTriangleView":
                case "LinkRatioTriangleView":
                case "ReadOnlyTriangleView":
                case "OutlierView":
                case "ResidualsHeatMap":
                case "ResidualView":
                case "TriangleView":
                case "TriangleViewDecimal":
                case "HeteroAdjustedResidualsView":
                case "GlmFittedIncrementalsView":
                case "GlmActualVsExpectedView":
                case "FittedIncrementalsView":
                case "ActualVsExpectedView":
                case "TriangleWeightsView":
                    // This is the triangle icon for the triangle, residual and fitted-value names
                    // listed above.
                    return @"pack://application:,,,/Solrotec.LossReserving.UI.Views;component/Images/triangle_forTree_16.png";
                // TailFactorView and HeteroView share the default branch, so they get the same
                // model-options icon as any unlisted name.
                case "TailFactorView":
                case "HeteroView":
                default:
                    return @"pack://application:,,,/Solrotec.LossReserving.UI.Views;component/Images/model_options_forTree_16.png";
            }
        }
    }
}
