/*
 * A flat holder of term discount settings and UI state: the term structure, currency, year, annual
 * rate and mode, the selected index of several lists, the last indexes used for files and rates,
 * and a flag marking that the list changed. It has no behaviour of its own.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class TermDiscount
    {
        public string TermStructure { get; set; }

        public string LobAggrDiscFactors { get; set; }

        public int TermDiscountListSelectedIndex { get; set; }

        public string TermDiscountRatesState { get; set; }

        public string Currency { get; set; }

        /// <summary>
        /// Nothing here sets this flag; callers must set and clear it.
        /// </summary>
        public bool HasTermDiscountListChanged { get; set; }

        public string Year { get; set; }

        public double AnnualRate { get; set; }

        public string TermDiscountMode { get; set; }

        public int DefaultPeriodListSelectedIndex { get; set; }

        public int CurrencyOptionListSelectedIndex { get; set; }

        public int LiquidityPremiumOptionListSelectedIndex { get; set; }

        public string ViewRate { get; set; }

        public int LastIndexFiles { get; set; }

        public int LastIndexRates { get; set; }
    }
}
