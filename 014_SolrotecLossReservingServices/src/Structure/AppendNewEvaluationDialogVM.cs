/*
 * Holds the user's choices for appending a new evaluation period and supplies the dialog's caption
 * from Strings.
 */
namespace Solrotec.LossReserving.Services.Structure
{
    public class AppendNewEvaluationDialogVM : IAppendNewEvaluationDialogVM, IDialogVM
    {
        /// <summary>
        /// By default both period kinds keep extending and assumptions are not cleared, unless the
        /// user changes them.
        /// </summary>
        public AppendNewEvaluationDialogVM()
        {
            ContinueAddingExposurePeriods = true;
            ContinueAddingDevelopmentPeriods = true;
            ClearAllAssumptions = false;
        }

        public bool ContinueAddingExposurePeriods { get; set; }

        public bool ContinueAddingDevelopmentPeriods { get; set; }

        public bool ClearAllAssumptions { get; set; }

        public string Caption => Strings.AppendNewEvaluationPeriod;
    }
}
