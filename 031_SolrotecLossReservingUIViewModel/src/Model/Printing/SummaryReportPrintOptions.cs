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
        WeightsOnly
    }
}
