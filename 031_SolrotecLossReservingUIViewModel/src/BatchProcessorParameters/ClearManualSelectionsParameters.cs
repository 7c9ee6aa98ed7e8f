/*
 * Carries three independent on/off flags that pick which kinds of manual selection a batch
 * clearing step removes.
 */
namespace Solrotec.LossReserving.UI.ViewModel.BatchProcessorParameters
{
    public class ClearManualSelectionsParameters
    {
        public bool ClearSdfs { get; set; }
        public bool ClearInterpolatedSdfs { get; set; }
        public bool ClearUltimates { get; set; }
    }
}
