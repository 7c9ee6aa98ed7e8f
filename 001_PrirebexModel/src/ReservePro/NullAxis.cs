/*
 * A one-position placeholder axis that satisfies the absolute, date and relative axis interfaces.
 * It returns zero for numeric queries and 1 January 1900 for every date. Its label is supplied by
 * the caller and read on each call.
 */
namespace Prirebex.Model.ReservePro {
	using System;

	using Interface;

	public class NullAxis: IAbsoluteAxis, IDateAxis, IRelativeAxis {

		readonly Func<string> _labelProvider;

		public NullAxis(Func<string> labelProvider) {
			_labelProvider = labelProvider;
		}
		public int Adjustment {
			get { return 0; }
		}

		public int Count {
			get { return 1; }
		}

		public int PeriodLength {
			get { return 0; }
		}

		public int TotalMonths {
			get { return 0; }
		}

		public bool HasAllPrior {
			get { return false; }
		}

		public DateTime GetPeriodEnd(int row) {
			// The period end is the same fixed date as the start.
			return GetStartDate(row);
		}

		public int GetEndMonth(int n) {
			return 0;
		}

		public DateTime ValuationDate {
			get { return GetStartDate(0); }
		}

		public string Name {
			get { return string.Empty; }
		}

		public string GetLabel(int n) {
			return _labelProvider();
		}

		public string GetAgeToAgeLabel(int n) {
			// Age-to-age labels need two positions, and this axis has only one.
			throw new InvalidOperationException();
		}

		public int GetStartOffset(int row) {
			return 0;
		}

		public DateTime GetStartDate(int row) {
			return new DateTime(1900, 01, 01);
		}

		public int GetAbsoluteIndex(int startOffset, int column) {
			return 0;
		}

		public int GetAbsoluteIndex(DateTime startDate, DateTime date) {
			return 0;
		}

		public DateTime GetAbsoluteDate(DateTime startDate, int column) {
			return new DateTime(1900, 01, 01);
		}

		public int LastPeriod {
			get { return 0; }
		}
	}
}
