/*
 * Gathers the fields that describe a project's data shape and builds one readable summary string
 * from them. DataStructure is recomputed on each read from the current field values, calling
 * ShapeLength to turn period lengths in months into letters.
 */
using System.Text;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class ProjectUniquenessDto
    {
        public int? ProjectId { get; set; }
        public string ProjectName { get; set; }

        public int NumberOfExposurePeriods { get; set; }
        public int NumberOfDevelopmentPeriods { get; set; }
        public int LengthOfExposurePeriods { get; set; }
        public int LengthOfDevelopmentPeriods { get; set; }
        public int YearOfFirstExposurePeriod { get; set; }
        public int EndingMonthOfFirstExposurePeriod { get; set; }
        public int FirstDevelopmentAgeInMonths { get; set; }
        public int LengthOfLastCalendarPeriodInMonths { get; set; }
        public string ExposurePeriodType { get; set; }
        public bool FirstExposurePeriodIncludesAllPrior { get; set; }

        /// <summary>
        /// Example: 20 exposure periods of length 3, 40 development periods of length 12, ending
        /// month 12, first age 3, last calendar length 3, type T and the prior flag false give "20
        /// Q x 40 Y, {year}, 12, 3, 3, T, No Prior". A null ExposurePeriodType leaves nothing after
        /// its comma.
        /// </summary>
        public string DataStructure
        {
            get
            {
                var sb = new StringBuilder();
                sb.Append($"{NumberOfExposurePeriods} {ShapeLength(LengthOfExposurePeriods)} ");
                sb.Append($"x {NumberOfDevelopmentPeriods} {ShapeLength(LengthOfDevelopmentPeriods)}");
                sb.Append($", {YearOfFirstExposurePeriod}");
                sb.Append($", {EndingMonthOfFirstExposurePeriod}");
                sb.Append($", {FirstDevelopmentAgeInMonths}");
                sb.Append($", {LengthOfLastCalendarPeriodInMonths}");
                sb.Append(", " + ExposurePeriodType);
                // A true flag prints Prior, false prints No Prior.
                var exposurePeriodIncludesAllPrior = FirstExposurePeriodIncludesAllPrior ? "Prior" : "No Prior";
                sb.Append(", " + exposurePeriodIncludesAllPrior);

                return sb.ToString();
            }
        }

        /// <summary>
        /// Only 1, 3, 6 and 12 map to M, Q, H and Y; any other length, including 0 on an unset
        /// instance, prints n/a.
        /// </summary>
        private string ShapeLength(int lengthNum)
        {
            switch (lengthNum)
            {
                case 1: return "M";
                case 3: return "Q";
                case 6: return "H";
                case 12: return "Y";
                default: return "n/a";
            }
        }
    }
}
