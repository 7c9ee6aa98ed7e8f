namespace Belnevan.Client.Common
{
    using System.Collections.Generic;

    /// <summary>
    /// Settings for the exhibit historical factors
    /// </summary>
    public class ExhibitHistoricalFactors
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="ExhibitHistoricalFactors"/> class. 
		/// </summary>
        public ExhibitHistoricalFactors()
        {
            // Starts as an empty list rather than null, so callers can add factors without
            // checking first.
            this.Factors = new List<double>();
        }

		/// <summary>
		/// Gets or sets the index.
		/// </summary>
		public int Index { get; set; }

		/// <summary>
		/// Gets or sets the label.
		/// </summary>
		public string Label { get; set; }

		/// <summary>
		/// Gets or sets the rpid.
		/// </summary>
		public int Rpid { get; set; }

		/// <summary>
		/// Gets or sets the day.
		/// </summary>
		public int Day { get; set; }

		/// <summary>
		/// Gets or sets the month.
		/// </summary>
		public int Month { get; set; }

		/// <summary>
		/// Gets or sets the year.
		/// </summary>
		public int Year { get; set; }

		/// <summary>
		/// Gets or sets the number of development periods.
		/// </summary>
		public int NumberOfDevelopmentPeriods { get; set; }

		/// <summary>
		/// Gets or sets the first period.
		/// </summary>
		public int FirstPeriod { get; set; }

		/// <summary>
		/// Gets or sets the length of development period.
		/// </summary>
		public int LengthOfDevelopmentPeriod { get; set; }

		/// <summary>
		/// Gets or sets the number of exposure periods.
		/// </summary>
		public int NumberOfExposurePeriods { get; set; }

		/// <summary>
		/// Gets or sets the length of exposure period.
		/// </summary>
		public int LengthOfExposurePeriod { get; set; }

		/// <summary>
		/// Gets or sets the factors.
		/// </summary>
		public IList<double> Factors { get; set; }
    }
}
