/*
 * One choice of how negative numbers look: a label, a value string, and whether to show them in
 * red.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class NegativeNumbersFormat
    {
        public bool IsRed { get; set; }

        public string Label { get; set; }

        public string Value { get; set; }
    }
}
