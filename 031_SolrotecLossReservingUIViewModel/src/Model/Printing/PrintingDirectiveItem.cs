/*
 * Base for non-page printing items. Apply calls visitor.Visit with this typed as
 * PrintingDirectiveItem, so overload resolution uses that static type.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public abstract class PrintingDirectiveItem : PrintingItem
    {
        public override void Apply(IPrintingItemVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
