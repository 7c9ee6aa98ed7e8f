namespace Belnevan.Client.Common
{
    /// <summary>
    /// Data holder pairing an age with a flag to skip it.
    /// </summary>
    public class FirstAgeOfInterpolatedHistoricalFactors
    {
		/// <summary>
		/// Gets or sets the age.
		/// </summary>
		public int Age { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether skip.
		/// </summary>
		public bool Skip { get; set; }
	}
}
