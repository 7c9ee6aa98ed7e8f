namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public enum PageScaling
    {
        FitToPage,
        NumberOfObjectsPerPage,
        /// <summary>
        /// Only ManuallyScalePercent uses a percent entered by the user.
        /// </summary>
        ManuallyScalePercent,
        FitColumnsToPage,
        FitRowsToPage,
        // The name 032's print-level service uses.
        AdjustToXNumberOfObjects = NumberOfObjectsPerPage
    }
}
