/*
 * Print image quality, from low to high, or a custom setting.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public enum ImageQuality
    {
        Low,
        Medium,
        High,
        Custom
    }
}
