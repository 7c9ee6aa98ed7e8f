/*
 * Extension giving a period unit's length in months: Month 1, Quarter 3, HalfYear 6, Year 12.
 */
using System;

namespace Solrotec.Data.Interfaces
{
	public static class DatePeriodHelper 
	{
		public static int GetLength(this DatePeriodUnit period) 
		{
			switch (period) {
				case DatePeriodUnit.Month:
					return 1;
				case DatePeriodUnit.Quarter:
					return 3;
				case DatePeriodUnit.HalfYear:
					return 6;
				case DatePeriodUnit.Year:
					return 12;
				// Instance, Day and Week have no length here and throw ArgumentException.
				default:
					throw new ArgumentException();
			}

		}
	}
}
