/*
 * Lets a grid hand out an AriusGridDescriptor for printing.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing {
    public interface IPrintableGrid {
        AriusGridDescriptor GetGridDescriptor();
    }
}
