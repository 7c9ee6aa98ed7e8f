/*
 * Extends a DevelopmentAxis by extra periods. End months continue linearly past the base's
 * TotalMonths cap. Count adds the extra periods. Date and index lookups throw.
 */
namespace Prirebex.Model.ReservePro {
	using System;
	using Interface;

	public class ExtendedDevelopmentAxis : IRelativeAxis, IDateAxis {
		private int additionalPeriods;
		private DevelopmentAxis baseAxis;

		#region CONSTRUCTOR

		public ExtendedDevelopmentAxis(DevelopmentAxis baseAxis, int additionalPeriods) {
			this.baseAxis = baseAxis;
			this.additionalPeriods = additionalPeriods;
		}

		#endregion

		#region PROPERTIES

		public int Adjustment { get { return baseAxis.Adjustment; } }
		public bool HasAllPrior { get { return false; } }
		public int Count { get { return baseAxis.Count + additionalPeriods; } }
		public int GetEndMonth(int n) {
			if (n < 0)
				throw new ArgumentException();
			// The result is uncapped. For example, base first end 12 and length 12 at n = 12 give
			// 156.
			return baseAxis.GetEndMonth(0) + n * baseAxis.PeriodLength;
		}

		public int PeriodLength { get { return baseAxis.PeriodLength; } }

		public string Name { get { return baseAxis.Name; } }

		public string GetLabel(int n) {
			return GetEndMonth(n).ToString("D");
		}

		public string GetAgeToAgeLabel(int n) {
			// Delegates to the base axis, which throws IndexOutOfRangeException for n at or past
			// its own Count.
			return baseAxis.GetAgeToAgeLabel(n);
		}

		public int GetAbsoluteIndex(int startOffset, int column) {
			throw new NotSupportedException();
		}
		public int GetAbsoluteIndex(DateTime startDate, DateTime date) {
			throw new NotImplementedException();
		}
		public DateTime GetAbsoluteDate(DateTime startDate, int column) {
			throw new NotSupportedException();
		}

		public int LastPeriod {
			get { return 0; }
		}

		#endregion

	}
}
