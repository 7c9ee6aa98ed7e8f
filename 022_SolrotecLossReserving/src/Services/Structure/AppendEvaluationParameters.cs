/*
 * Holds the three choices made when appending a new evaluation.
 */
namespace Solrotec.LossReserving.Services.Structure
{
    public class AppendEvaluationParameters
    {
        /// <summary>
        /// A new instance means keep extending both exposure and development periods, and leave
        /// existing assumptions in place.
        /// </summary>
        public AppendEvaluationParameters()
        {
            ContinueAddingExposurePeriods = true;
            ContinueAddingDevelopmentPeriods = true;
            ClearAllAssumptions = false;
        }

        public bool ClearAllAssumptions { get; set; }

        public bool ContinueAddingExposurePeriods { get; set; }

        public bool ContinueAddingDevelopmentPeriods { get; set; }
    }
}
