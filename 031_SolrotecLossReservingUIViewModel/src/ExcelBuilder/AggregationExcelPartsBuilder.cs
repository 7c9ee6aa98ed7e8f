/*
 * Defines an abstract subclass of ExcelPartsBuilder that adds no members; its constructor only
 * calls the base constructor.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder
{
    public abstract class AggregationExcelPartsBuilder : ExcelPartsBuilder
    {
        protected AggregationExcelPartsBuilder()
            : base()
        {

        }
    }
}
