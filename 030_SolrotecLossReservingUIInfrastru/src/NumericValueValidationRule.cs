/*
 * Accepts a value only when it is a string that double.TryParse can read, using the thread's
 * current culture rather than the cultureInfo argument. A null or non-string value fails with
 * "Empty value".
 */
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Infrastructure
{
    public class NumericValueValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value,
           System.Globalization.CultureInfo cultureInfo)
        {
            var strValue = value as string;
            if (strValue == null)
                return new ValidationResult(false, "Empty value");

            double dbValue;
            bool canConvert = double.TryParse((string)value, out dbValue);
            if (!canConvert)
                return new ValidationResult(false, "Must be a numeric value");

            return new ValidationResult(true, string.Empty);
        }
    }
}
