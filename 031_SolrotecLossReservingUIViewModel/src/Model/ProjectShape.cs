/*
 * Plain holder of a project's period counts, period lengths and starting values, with AsString
 * rendering them as one comma-separated summary line.
 */
using Solrotec.LossReserving.UI.Common;
using System;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    public class ProjectShape : IProjectShape
    {
        public int NumberOfDevelopmentPeriods { get; set; }
        public int NumberOfExposurePeriods { get; set; }
        public int DevelopmentPeriodLength { get; set; }
        public int ExposurePeriodLength { get; set; }
        public int FirstExposurePeriodYear { get; set; }
        public int EndingMonthOfFirstExposurePeriod { get; set; }
        public int FirstDevelopmentPeriod { get; set; }
        public int LengthOfLastCalendarPeriod { get; set; }
        public string ExposureType { get; set; }
        /// <summary>
        /// Can be set only from within this assembly; AsString shows it as "Prior" or "No Prior".
        /// </summary>
        public bool HasAllPriorRow { get; internal set; }
        public DateTime ValuationDate { get; set; }


        /// <summary>
        /// Builds "count unit", e.g. 40 and 3 give "40 Quarter", or "40 Q" when abbrev is set.
        /// </summary>
        private string GetSideString(int count,int length, bool abbrev)
        {
            var rightString = GetPeriodLengthLetter(length);
            if (abbrev)
            {
                rightString = rightString.Substring(0, 1);
            }
            return string.Format("{0} {1}", count, rightString);
        }

        private string GetPeriodLengthLetter(int length)
        {
            switch (length)
            {
                case 1: return "Month";
                case 3: return "Quarter";
                case 6: return "Half Year";
                case 12: return "Year";
                // Lengths other than 1, 3, 6 and 12 fall back to the number itself, e.g. 2 gives
                // "2".
                default: return length.ToString();
            }
        }

        public string AsString(bool abbrev)
        {
            var leftString = this.GetSideString(NumberOfExposurePeriods, ExposurePeriodLength, abbrev);
            var rightString = this.GetSideString(NumberOfDevelopmentPeriods, DevelopmentPeriodLength, abbrev);
            var priorSring = HasAllPriorRow ? "Prior" : "No Prior";
            // Example: 10 exposure periods of 12 and 40 development periods of 3, with a prior
            // row, give "10 Year x 40 Quarter, " followed by the remaining values in order and
            // "Prior".
            var retVal = $"{leftString} x {rightString}, {FirstExposurePeriodYear}, {EndingMonthOfFirstExposurePeriod}, {FirstDevelopmentPeriod}, {LengthOfLastCalendarPeriod}, {ExposureType}, {priorSring}";
            return retVal;
        }

    }
}
