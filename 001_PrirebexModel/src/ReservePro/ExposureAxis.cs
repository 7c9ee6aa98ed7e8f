/*
 * Builds the exposure (origin) axis of consecutive periods from a first month to a valuation
 * month. Each period's start date, end date and month offset are precomputed. Month arithmetic
 * uses year*12 + month - 1. Name joins the caller's label with a period-length name.
 */
namespace Prirebex.Model.ReservePro {
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Interface;

	public class ExposureAxis: IAbsoluteAxis, IDateAxis {

		/// <summary>
		/// Records one row's start date, end date and month offset from the first row.
		/// </summary>
		struct PeriodDescriptor {
			public DateTime StartDate;
			public DateTime EndDate;
			public int StartOffset;
		}

		static string GetPeriodName(int length) {
			return periodNames.TryGetValue(length, out string name)
				? name
				: "Period";
		}
		/// <summary>
		/// Lengths not in this table are named "Period".
		/// </summary>
		static Dictionary<int, string> periodNames = new Dictionary<int, string> { { 1, "Month" }, { 3, "Quarter" }, { 6, "Half year" }, { 12, "Year" } };
		PeriodDescriptor[] periods;
		int periodLength;
		Func<string> nameProvider;
		
		public ExposureAxis(Func<string> nameProvider, int firstYear, int firstMonth, int valYear, int valMonth, int periodLength, int count) {
			this.periodLength = periodLength;
			this.nameProvider = nameProvider;
			var valMonths = valYear * 12 + (valMonth - 1);
			var firstMonths = firstYear * 12 + (firstMonth - 1);
			// The count is rounded up for a partial final period. For example, first 2020/1,
			// valuation 2021/6 and length 12 give a 17-month gap, so length becomes 2, TotalMonths
			// 29 and Count 3.
			var length = (valMonths - firstMonths) / periodLength;
			if(firstMonths + periodLength * length < valMonths)
				++length;
			this.TotalMonths = valMonths - firstMonths + periodLength;
			this.ValuationDate = new DateTime(valYear, valMonth, DateTime.DaysInMonth(valYear, valMonth));
			this.Count = count <= 0 ? length + 1 : count;
			// Generate never ends, so Take(Count) is what bounds the array.
			this.periods = Generate(firstYear, firstMonth, periodLength).Take(this.Count).ToArray();
		}
		public ExposureAxis(string name, int firstYear, int firstMonth, int valYear, int valMonth, int periodLength, int count) : this(() => name, firstYear, firstMonth, valYear, valMonth, periodLength, count) { }

		public int Count { get; private set; }
		/// <summary>
		/// The provider is called on every read, so the name follows the provider's current value.
		/// </summary>
		public string Name { get { return nameProvider() + "\n" + GetPeriodName(this.periodLength); } }
		public int TotalMonths { get; private set; }
		public int PeriodLength { get { return this.periodLength; } }
		public DateTime ValuationDate { get; private set; }

		public bool HasAllPrior { get; set; }

		public string GetLabel(int n) {
			return GetPeriodEnd(n).ToShortDateString();
		}
		public DateTime GetPeriodEnd(int row) {
			// Rows outside 0..Count-1 throw from the array index.
			return this.periods[row].EndDate;
		}
		public int GetStartOffset(int row) {
			return this.periods[row].StartOffset;
		}
		public DateTime GetStartDate(int row) {
			return this.periods[row].StartDate;
		}
		IEnumerable<PeriodDescriptor> Generate(int firstYear, int firstMonth, int periodLength) {
			var months = firstYear * 12 + (firstMonth - 1);
			// The first row starts at the month end one period before its own end. For example, an
			// end of 31 Jan 2020 with length 12 starts at 31 Jan 2019.
			var startDate = EndOfMonth(months - periodLength);
			int offset = 0;
			while(true) {
				var period = new PeriodDescriptor() { 
					EndDate = EndOfMonth(months),
					StartOffset = offset ,
					StartDate = startDate
				};
				// Each period starts where the previous one ended.
				startDate = period.EndDate;
				yield return period;
				offset += periodLength;
				months += periodLength;
			}
		}

		DateTime EndOfMonth(int year, int month) {
			return new DateTime(year, month, DateTime.DaysInMonth(year, month));
		}
		
		DateTime EndOfMonth(int months) {
			// Converts a month count back to a year and a 1-based month.
			return EndOfMonth(months / 12, (months % 12) + 1);
		}
	}
}
