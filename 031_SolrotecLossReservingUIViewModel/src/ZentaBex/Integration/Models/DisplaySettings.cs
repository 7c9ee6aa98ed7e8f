/*
 * Plain holder of number-display choices: decimal places for values and for percentages, a
 * thousands separator, a negative-number format, and the currency symbol and where it goes.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class DisplaySettings
    {
        public int NrOfDecimalPlaces { get; set; }
        public int NrOfPercentDecimalPlaces { get; set; }
        public bool Use1000Separator { get; set; }
        public NegativeNumbersFormat NegativeNumbersFormat { get; set; }
        public string CurrencySymbol { get; set; }
        public string CurrencySymbolPosition { get; set; }
        /// <summary>
        /// The date format is kept as free text; nothing here checks it.
        /// </summary>
        public string RowFormatDate { get; set; }

    }
}
