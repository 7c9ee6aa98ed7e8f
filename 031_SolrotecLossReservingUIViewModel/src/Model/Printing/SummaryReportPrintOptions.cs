namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public enum SummaryReportPrintOptions
    {
        NoWeights,
        WeightsInline,
        WeightsSeparate,
        /// <summary>
        /// Chooses whether weights are left out, printed inline, printed separately, or printed
        /// alone.
        /// </summary>
        WeightsOnly,
        // The names 032's print helpers use: defaults and weights in one table, weights alone,
        // and defaults and weights printed apart (a second pass, a second copy of the report).
        WeightsAndDefaults = WeightsInline,
        OnlyWeights = WeightsOnly,
        BothWeightsAndDefaults = WeightsSeparate,
        ExceptForGainsByOriginPeriodSummary = WeightsSeparate
    }
}
