using System;
using Solrotec.LossReserving.UI.ViewModel.Model;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Helper function for the DevelopmentPeriodLengthValues enumerated type
    /// </summary>
    public static class PeriodHelper
    {
        /// <summary>
        ///     Converts the enumerated type to a display suitable string
        /// </summary>
        /// <param name="period">the enumerated value</param>
        /// <returns>the string</returns>
        public static string ToDisplayName(this DevelopmentPeriodHelper.DevelopmentPeriodLengthValues period)
        {
            if( period == DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.SemiAnnual || period == DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.SemiAnnual)
            {
                // Only the semi-annual period gets custom text, "Half year" with a lower-case y,
                // to read as a phrase in running text.
                return "Half year";
            }
            // Every other period shows its enum member name unchanged.
            return period.ToString();
        }

        /// <summary>
        /// converts enumerated value to an upper case display name
        /// </summary>
        /// <param name="period">the enumerated value</param>
        /// <returns></returns>
        public static string ToUpperCaseDisplayName(this DevelopmentPeriodHelper.DevelopmentPeriodLengthValues period)
        {
            if (period == DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.SemiAnnual || period == DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.SemiAnnual)
            {
                // Same test as ToDisplayName but returns "Half Year" in title case for headings.
                // Keep both methods in step when adding custom names.
                return "Half Year";
            }
            return period.ToString();
        }
    }
}
