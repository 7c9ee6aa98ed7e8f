/*
 * Collects number display options: decimal places for numbers and percents, a thousands separator,
 * a negative-number pattern, a currency symbol and position, and a row date format.
 */
namespace ZentaBex.DesktopIntegration.Dtos
{
    public class ProjectDisplayFormatSettingsDto
    {
        public int NrOfDecimalPlaces { get; set; }
        public int NrOfPercentDecimalPlaces { get; set; }
        public bool Use1000Separator { get; set; }
        public NegativeNumberPatternColorDto NegativeNumberPatternColor { get; set; }
        public string CurrencySymbol { get; set; }
        public string CurrencySymbolPosition { get; set; }
        public string RowFormatDate { get; set; }
        /// <summary>
        /// This IsRed is a separate value from the IsRed inside NegativeNumberPatternColor; nothing
        /// here keeps the two in step.
        /// </summary>
        public bool IsRed { get; set; }
    }
}
