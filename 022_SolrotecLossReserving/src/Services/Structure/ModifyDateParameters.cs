/*
 * Carries three integer settings for modifying dates; with no constructor, each starts at zero.
 */
namespace Solrotec.LossReserving.Services.Structure
{
    public class ModifyDateParameters
    {
        public int EndingMonthOfFirstExposurePeriod { get; set; }

        public int FirstDevelopmentAge { get; set; }

        public int LengthOfLastCalendarPeriod { get; set; }
    }
}
