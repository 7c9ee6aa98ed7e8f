/*
 * Declares a settable, untyped ViewModel property for objects that carry one.
 */
namespace Solrotec.LossReserving.UI.Graphs
{
    public interface IHasVM
    {
        object ViewModel { get; set; }
    }
}
