/*
 * Supplies the read-only text of a formula element.
 */
namespace Solrotec.LossReserving.UI.Common
{
    public interface IFormulaElementProvider
    {
        string Text { get; }
    }
}
