namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public enum TableErrorSeverity
    {
        /// <summary>
        /// Ordered from least to most severe, so values can be compared.
        /// </summary>
        Informational = 0,
        Warning = 1,
        DataLoss = 2,
        Fatal = 3
    }
}
