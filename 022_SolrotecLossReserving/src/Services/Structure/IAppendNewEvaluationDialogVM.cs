/*
 * Dialog view model exposing the same three append choices as AppendEvaluationParameters, each
 * editable.
 */
namespace Solrotec.LossReserving.Services.Structure
{
    public interface IAppendNewEvaluationDialogVM: IDialogVM
    {
        bool ContinueAddingExposurePeriods { get; set; }
        bool ContinueAddingDevelopmentPeriods { get; set; }
        bool ClearAllAssumptions { get; set; }
    }
}
