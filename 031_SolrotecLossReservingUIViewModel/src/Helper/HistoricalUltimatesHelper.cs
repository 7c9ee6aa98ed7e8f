using Solrotec.ReservePro.Services;

namespace Solrotec.LossReserving.UI.ViewModel.Helper
{
    /// <summary>
    /// Historical ultimates are the input tables with index 33 to 39 (the same rule the engine's
    /// input adapter uses to hide their non-historical cell notes).
    /// </summary>
    public static class HistoricalUltimatesHelper
    {
        public static bool IsHistoricalUltimateTable(int rpid)
        {
            var index = rpid % 1000;
            return index >= 33 && index <= 39 && XEngine.IsInput(rpid);
        }
    }
}
