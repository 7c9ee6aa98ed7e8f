/*
 * A boolean grid cell whose value may be read-only.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    public interface IBooleanCell
    {
        bool Value { get; set; }
        bool IsReadOnly { get; }
    }
}
