/*
 * Exposes a settable, untyped compilation model object for result tables.
 */
namespace Solrotec.LossReserving.UI.Common
{
    public interface ICompilationResultTable
    {
        object CompilationModel { get; set; }
    }
}
