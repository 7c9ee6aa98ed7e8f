/*
 * Wraps another relative axis and shifts its end months so the first period has length LastPeriod.
 * Count is extended by ExtrapolationCount. Name and period length come from the base axis.
 * Absolute indexes are not supported.
 */
namespace Prirebex.Model.ReservePro {
	using System;
	using Interface;

	public class AdjustedDevelopmentAxis : IRelativeAxis, IDateAxis {
		IRelativeAxis _baseAxis;
		readonly int _last;
		readonly int _step;
		readonly int _adjustment;
		readonly int _count;


		public AdjustedDevelopmentAxis(IRelativeAxis dev, int last, int step, int adjustment, int lastPeriod, int count = -1) {
			_baseAxis = dev;
			_last = last;
			_step = step;
			_adjustment = adjustment;
			_count = count;
			LastPeriod = lastPeriod;
		}
		
		public int Adjustment { get { return _adjustment; } }
		public bool HasAllPrior { get { return false; } }

		bool NeedAdjustment(int n) {
			var needAdjustment = false;
			var shiftedPosition = _last - n;
			if (Math.Abs(shiftedPosition) % _step == 0) {
				if (_count <= 0 || shiftedPosition < 0) needAdjustment = true;
				else {
					var shiftedIndex = shiftedPosition / _step;
					needAdjustment = shiftedIndex < _count;
				}
			}
			return needAdjustment;
		}

		public int Count { get { return _baseAxis.Count + ExtrapolationCount; } }
		public int PeriodLength { get { return _baseAxis.PeriodLength; } }
		public string Name { get { return _baseAxis.Name; } }
		public int ExtrapolationCount { get; set; }

		public string GetLabel(int n) {
			// An end month of zero or below is labelled "BLNK".
			return this.GetEndMonth(n) is var month && month > 0 ? month.ToString("D") : "BLNK";
		}
		public string GetAgeToAgeLabel(int column) {
			var beginning = GetLabel(column);
			// The last column has no successor, so its range ends in "Ult".
			var end = column + 1 < Count ? GetLabel(column + 1).ToString() : "Ult";
			return beginning + "-" + end;
		}
		public int GetEndMonth(int n) {
			// Backs out one base period from the base's first end month and adds LastPeriod. For
			// example, base first end 12, length 12 and LastPeriod 6 give 6, and then n = 2 gives
			// 30.
			var firstPeriodEndMonth = _baseAxis.GetEndMonth(0) - _baseAxis.PeriodLength + LastPeriod;
			if (n == 0)
				return firstPeriodEndMonth;
			return firstPeriodEndMonth + n * _baseAxis.PeriodLength;
		}

		public int GetAbsoluteIndex(int startOffset, int column) {
			throw new NotImplementedException();
		}
		public int GetAbsoluteIndex(DateTime startDate, DateTime date) {
			throw new NotImplementedException();
		}
		public DateTime GetAbsoluteDate(DateTime startDate, int column) {
			// Anchors a CalendarMonth on startDate, advances it by the column's end month, and
			// returns its last day.
			var valuationDate = new CalendarMonth(startDate, 3).Add(GetEndMonth(column));
			return valuationDate.LastDay;
		}

		public int LastPeriod { get; }
	}
}
