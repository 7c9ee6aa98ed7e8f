using System;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    /// <summary>
    /// Static class to handle development period conversions
    /// </summary>
    public static class DevelopmentPeriodHelper
    {
        /// <summary>
        /// SemiAnnual and HalfYear share the value 6, so Enum.ToString for 6 may give either name;
        /// code that converts 6 to text should go through the switch below, not the enum.
        /// </summary>
        public enum DevelopmentPeriodLengthValues { Month = 1, Quarter = 3, SemiAnnual = 6, HalfYear = 6, Year=12 }

        /// <summary>
        /// Gets the development period lengths.
        /// </summary>
        /// <returns>A list of the development period lengths</returns>
        public static int[] GetDevelopmentPeriodLengths()
        {
			// Distinct is needed because SemiAnnual and HalfYear both map to 6; without it 6 would
			// be listed twice, giving 1, 3, 6, 12 plus a duplicate.
			return Enum.GetValues(typeof(DevelopmentPeriodLengthValues)).Cast<int>().Distinct().ToArray();
        }

		/// <summary>
		/// Gets the development period length as string.
		/// </summary>
		/// <param name="length">The length.</param>
		/// <returns></returns>
		public static string GetDevelopmentPeriodLengthAsString(int length)
		{
			// Lengths outside 1, 3, 6 and 12 give null, so callers must handle a missing name.
			switch (length)
			{
				case 1:
					return DevelopmentPeriodLengthValues.Month.ToString();
				case 3:
					return DevelopmentPeriodLengthValues.Quarter.ToString();
				case 0x6:
					return DevelopmentPeriodLengthValues.SemiAnnual.ToString();
				case 12:
					return DevelopmentPeriodLengthValues.Year.ToString();
				default:
					return null;
			}
		}

		/// <summary>
		/// Gets the development period length as enum
		/// </summary>
		/// <param name="length"></param>
		/// <returns></returns>
		public static int GetDevelopmentPeriodLengthAsEnum(string length)
		{
			// Matching is exact and case sensitive; "Half Year" with a space is accepted alongside
			// the enum names, and anything else gives -1.
			switch (length)
			{
				case "Month":
					return 1;
				case "Quarter":
					return 3;
				case "SemiAnnual":
				case "HalfYear":
				case "Half Year":
					return 6;
				case "Year":
					return 12;
				default:
					return -1;
			}
		}

        /// <summary>
        /// Returns "Half Year" for 6 so the text matches the spelling used in the XML options;
        /// other lengths pass through unchanged, including null.
        /// </summary>
        public static string GetFixedDevelopmentPeriodLengthAsString(int periodLength)
        {
            return FixIfHalfYear(GetDevelopmentPeriodLengthAsString(periodLength));
        }
          
        private static string FixIfHalfYear(string length)
        {
            // The comparison is case sensitive, so "Half year" matches but "Half Year" falls
            // through and is returned as it is.
            if(length == "SemiAnnual" || length == "HalfYear" || length == "Half year")
            {
                return "Half Year"; //Special case - too late to make enums compatible with XML options......
            }
            else
            {
                return length;
            }
        }
	}
}
