/*
 * Page orientation for printing: landscape or portrait.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public enum PageOrientation
    {
        Landscape,
        Portrait
    }
}
