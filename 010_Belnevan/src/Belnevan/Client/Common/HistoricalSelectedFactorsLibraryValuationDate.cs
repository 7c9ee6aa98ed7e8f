namespace Belnevan.Client.Common
{
    /// <summary>
    /// Plain data holder. Day, month and year are stored as given and are never checked to form a
    /// valid date.
    /// </summary>
    public class HistoricalSelectedFactorsLibraryValuationDate
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="HistoricalSelectedFactorsLibraryValuationDate"/> class. 
		/// </summary>
		/// <param name="index"> The index. </param>
		/// <param name="label"> The label. </param>
		/// <param name="day"> The day. </param>
		/// <param name="month"> The month. </param>
		/// <param name="year"> The year. </param>
		public HistoricalSelectedFactorsLibraryValuationDate(int index, string label, int day, int month, int year)
        {
            this.Index = index;
            this.Label = label;
            this.Day = day;
            this.Month = month;
            this.Year = year;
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
    }
}
