/*
 * Settable grid shape: counts and lengths of exposure and development periods, first exposure year
 * and ending month, first development period, last calendar period length, and an exposure type
 * string.
 */
namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Provides access to the data grid size definition.
    /// </summary>
    public interface IProjectShape
    {
        int NumberOfDevelopmentPeriods { get; set; }

        int NumberOfExposurePeriods { get; set; }

        int DevelopmentPeriodLength { get; set; }

        int ExposurePeriodLength { get; set; }

        int FirstExposurePeriodYear { get; set; }

        int EndingMonthOfFirstExposurePeriod { get; set; }

        int FirstDevelopmentPeriod { get; set; }

        int LengthOfLastCalendarPeriod { get; set; }

        string ExposureType { get; set; }
    }
}
