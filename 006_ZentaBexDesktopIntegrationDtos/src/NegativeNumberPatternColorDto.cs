/*
 * Holds a display label, a pattern value string and a red flag.
 */
namespace ZentaBex.DesktopIntegration.Dtos
{
    public class NegativeNumberPatternColorDto
    {
        public string Label { get; set; }
        public string Value { get; set; }
        public bool IsRed { get; set; }
    }
}
