/*
 * A visitor with one overload for each printing item kind: stochastic page, directive, and
 * deterministic page.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public interface IPrintingItemVisitor
    {
        void Visit(PrintingPageStochasticItem item);
        void Visit(PrintingDirectiveItem item);
        void Visit(PrintingPageDeterministicItem item);
    }
}
