namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    public enum ExhibitGraphMode
    {
        /// <summary>
        /// The mode picks how exhibit data is drawn.
        /// </summary>
        InverseCumulative,
        Rows,
        BoxWhiskers,
        Columns,

        // The names 029's graph factory (first) and its chart view models (second) use for the
        // same four graphs.
        InverseCumulativeRatios = InverseCumulative,
        RatioToUltimateChart = InverseCumulative,
        Averages = Rows,
        ReportGraph = Rows,
        AverageBoxAndWhisker = BoxWhiskers,
        BoxWhiskerChart = BoxWhiskers,
        StandTransform = Columns,
        AverageAndRangeChart = Columns,
        Exposure = Columns,
        // The names 032's print helper maps the graph types RatioToUltimate, Columns and the
        // normality plot to.
        RateLevelChange = InverseCumulative,
        Loss2 = Columns,
        NormalityPlot = BoxWhiskers
    }
}
