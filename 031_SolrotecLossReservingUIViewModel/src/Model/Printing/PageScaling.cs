/*
 * How printed content is scaled: fit to page, objects per page, a manual percent, or fitting
 * columns or rows.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public enum PageScaling
    {
        FitToPage,
        NumberOfObjectsPerPage,
        ManuallyScalePercent,
        FitColumnsToPage,
        FitRowsToPage
    }
}
