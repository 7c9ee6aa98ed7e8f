/*
 * Numbering style: integers, capital letters or lowercase letters.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public enum NumberStyle
    {
        Integer,
        CapitalLetter,
        Lowerletter
    }
}
