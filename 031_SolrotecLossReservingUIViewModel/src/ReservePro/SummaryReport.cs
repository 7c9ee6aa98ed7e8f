/*
 * Summary report kinds by fixed integer id, with None as zero for no report.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    public enum SummaryReport
    {
        None = 0,
        Loss = 301003003,
        ALAE = 301003012,
        Claims = 301003021,
        S_and_S = 301003028,
        Premiums = 301003056
    }
}
