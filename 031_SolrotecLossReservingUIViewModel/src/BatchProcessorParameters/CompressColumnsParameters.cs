/*
 * Holds the target development period as text, plus a copy flag, for a batch column-compression
 * step; the text is turned into a number through the shared period helper.
 */
using Solrotec.LossReserving.UI.ViewModel.Model;

namespace Solrotec.LossReserving.UI.ViewModel.BatchProcessorParameters
{
    public class CompressColumnsParameters
    {
        public string NewDevelopmentPeriod { get; set; }
        public bool CopySdfToManualSelected { get; set; }

        /// <summary>
        /// Returns whatever the helper maps the stored text to, so an unrecognised or null period
        /// behaves however that helper handles it.
        /// </summary>
        public int GetNewDevelopmentPeriodAsInt()
        {
            return DevelopmentPeriodHelper.GetDevelopmentPeriodLengthAsEnum(this.NewDevelopmentPeriod);
        }
    }
}
