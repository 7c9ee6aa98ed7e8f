namespace Belnevan.Client.Common
{
	/// <summary>
	/// Controls whether all prior rows are excluded from statistics and whether the state labels are abbreviated
	/// </summary>
	public class StatisticsFlags
    {
		/// <summary>
		/// Gets or sets a value indicating whether all prior rows are excluded from statistics.
		/// </summary>
		public bool ExcludeAllPriorRowsFromStatistics { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the state labels are abbreviated.
		/// </summary>
		public bool AbbreviateStatisticsLabels { get; set; }
	}
}
