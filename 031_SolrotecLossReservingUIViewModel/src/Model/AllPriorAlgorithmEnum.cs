/*
 * Selects the all-prior algorithm: total cumulative (0) or calendar period diagonal (1).
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    public enum AllPriorAlgorithmEnum
    {
        TotalCumulative = 0,
        CalendarPeriodDiagonal = 1
    }
}
