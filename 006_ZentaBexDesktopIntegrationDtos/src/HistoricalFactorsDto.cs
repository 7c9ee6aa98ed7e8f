/*
 * Describes one set of historical factors with its type, valuation date, period counts and
 * lengths, exposure type and first period.
 */
using System;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class HistoricalFactorsDto
    {
        public string Type { get; set; }

        public DateTime ValuationDate { get; set; }

        public int NumberOfDevelopmentPeriods { get; set; }

        public int NumberOfExposurePeriods { get; set; }

        public int LengthOfDevelopmentPeriod { get; set; }

        public int LengthOfExposurePeriod { get; set; }

        public string ExposureType { get; set; }

        public int FirstPeriod { get; set; }

        /// <summary>
        /// Entries are nullable doubles, so a missing factor stays null rather than becoming 0.
        /// </summary>
        public double?[] Factors { get; set; }
    }
}
