/*
 * Chooses whether array data is printed as an image or as text.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public enum ArrayDataFormat
    {
        Image,
        Text
    }
}
