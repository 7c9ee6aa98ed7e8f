/*
 * Rate fetch state: reset, or get rates with or without a liquidity premium.
 */
namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public enum TermDiscountRatesState
    {
        ResetRates = 0,
        GetRatesWithoutLiquidityPremium = 1,
        GetRatesWithLiquidityPremium = 2
    }
}
