/*
 * Gives each standard input a fixed integer id, so casting a member to int yields that id; for
 * example, (int)Inputs.PaidLoss is 101000016.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    public enum Inputs
    {
        PaidLoss = 101000016,
        IncdLoss = 101000011,
        ReportedClaims = 101000019,
        Exposures = 101000007,
        EarnedPremium = 101000041,
        UltimateClaims = 101000024,
        UltimateLoss = 101000025,
        UltimatePremiums = 101000026
    }
}
