/*
 * Describes development ages in months. Periods start at FirstPeriod and step by PeriodLength up
 * to TotalMonths. A final partial period is added when the span does not divide evenly.
 */
namespace Prirebex.Model.ReservePro {
	using System;

	using Interface;

	public class DevelopmentAxis: IRelativeAxis, IDateAxis {

		public int Count { get; private set; }
		public int TotalMonths { get; private set; }
		public int LastPeriod { get; private set; }
		public int FirstPeriod { get; private set; }
		public int PeriodLength { get; private set; }
		public bool HasAllPrior { get { return false; } }
		public string Name { get; set; }
		public int Adjustment { get; private set; }

		public DateTime GetAbsoluteDate(DateTime startDate, int column) {
			var valuationDate = new CalendarMonth(startDate, 3).Add(GetEndMonth(column));
			return valuationDate.LastDay;
		}

		/// <summary>
		/// startOffset must be a whole number of periods, otherwise ArgumentException is thrown.
		/// For example, offset 24 with length 12 maps column c to c - 2.
		/// </summary>
		public int GetAbsoluteIndex(int startOffset, int column) {
			if(startOffset == 0)
				return column;
			var row = Math.DivRem(startOffset, this.PeriodLength, out var remainder);
			if(remainder != 0)
				throw new ArgumentException();
			return column - row;
		}

		public int GetAbsoluteIndex(DateTime startDate, DateTime date) {
			// The age counts months past FirstPeriod. For example, start January 2020, date
			// January 2022 and FirstPeriod 12 give 12, so the index is (11)/12 + 1 = 1. An age of
			// zero or less gives 0.
			var age = (date.Year - startDate.Year) * 12 + date.Month - startDate.Month - FirstPeriod;
			if(age <= 0)
				return 0;
			return (age - 1) / PeriodLength + 1;
		}

		public string GetLabel(int n) {
			return GetEndMonth(n).ToString("D");
		}
		public string GetAgeToAgeLabel(int column) {
			int unboundedEndMonth = GetUnboundedEndMonth(column);
			// Age-to-age labels use the uncapped end months, so the final label can exceed
			// TotalMonths.
			var endLabel = column + 1 < Count ? GetUnboundedEndMonth(column + 1).ToString() : "Ult"; 
			return unboundedEndMonth.ToString() + "-" + endLabel;
		}
		int GetUnboundedEndMonth(int n) {
			if (n < 0 || n >= this.Count)
				throw new IndexOutOfRangeException();
			return FirstPeriod + n * PeriodLength;
		}
		public int GetEndMonth(int n) {
			var end = GetUnboundedEndMonth(n);
			// The end month is capped at TotalMonths, so only the last partial column is affected.
			return end <= TotalMonths ? end : TotalMonths;
		}

		public DevelopmentAxis(string name, int periodLength, int firstPeriod, int totalLength) {
			// The span must exceed one full period after FirstPeriod.
			if(totalLength <= firstPeriod + periodLength)
				throw new ArgumentException();
			// For example, length 12, first 12 and total 126 give DivRem(114, 12) = 9 remainder 6.
			// That makes Count 11, LastPeriod 6 and Adjustment -6. A total of 120 gives Count 10
			// with LastPeriod 12.
			this.Count = Math.DivRem(totalLength - firstPeriod, periodLength, out var remainder) + 1;
			if(remainder > 0) {
				++Count;
				this.LastPeriod = remainder;
				this.Adjustment = remainder - periodLength;
			} else {
				this.LastPeriod = periodLength;
				this.Adjustment = 0;
			}
			this.TotalMonths = totalLength;
			this.FirstPeriod = firstPeriod;
			this.PeriodLength = periodLength;
			this.Name = name;
		}
	}
}
