/*
 * Term discounting source: none, manual entry, or a file.
 */
namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public enum TermDiscountMode
    {
        None = 0,
        Manual = 1,
        File = 2
    }
}
