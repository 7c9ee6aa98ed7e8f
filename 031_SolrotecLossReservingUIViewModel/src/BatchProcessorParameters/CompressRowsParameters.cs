/*
 * Holds the target exposure period as text, plus a copy flag, for a batch row-compression step;
 * the text is turned into a number through the development-period helper.
 */
using Solrotec.LossReserving.UI.ViewModel.Model;

namespace Solrotec.LossReserving.UI.ViewModel.BatchProcessorParameters
{
    public class CompressRowsParameters
    {
        public string NewExposurePeriod { get; set; }
        public bool CopyUltimatesToManualSelected { get; set; }

        /// <summary>
        /// The exposure period is parsed with the same helper as development periods, so both use
        /// the same set of period texts.
        /// </summary>
        public int GetNewExposurePeriodAsInt()
        {
            return DevelopmentPeriodHelper.GetDevelopmentPeriodLengthAsEnum(this.NewExposurePeriod);
        }
    }
}
