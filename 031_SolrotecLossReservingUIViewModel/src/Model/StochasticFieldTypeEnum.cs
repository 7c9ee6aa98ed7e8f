/*
 * Marks whether a stochastic field holds a triangle or a column.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    public enum StochasticFieldTypeEnum
    {
        Triangle,
        Column
    }
}
