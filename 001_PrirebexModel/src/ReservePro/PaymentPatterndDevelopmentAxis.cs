/*
 * Wraps a relative axis like the adjusted development axis but steps end months by an age
 * increment rather than the base period length. The first end month backs out one base period and
 * adds LastPeriod. ExtrapolationCount extends Count. Name comes from the base axis.
 */
namespace Prirebex.Model.ReservePro {

	using System;
	using Interface;

	public class PaymentPatterndDevelopmentAxis : IRelativeAxis, IDateAxis {
		IRelativeAxis _baseAxis;
		readonly int _last;
		readonly int _step;
		readonly int _adjustment;
		readonly int _count;
		readonly int _ageIncr;


		public PaymentPatterndDevelopmentAxis(IRelativeAxis dev, int last, int step, int adjustment, int lastPeriod, int count, AgeIncrementEnum ageIncr) {
			_baseAxis = dev;
			_last = last;
			_step = step;
			_adjustment = adjustment;
			_count = count;
			LastPeriod = lastPeriod;
			// The enum's integer value serves as the month step and as PeriodLength.
			this._ageIncr = (int)ageIncr;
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
		public int PeriodLength { get { return _ageIncr; } }
		public string Name { get { return _baseAxis.Name; } }
		public int ExtrapolationCount { get; set; }

		public string GetLabel(int n) {
			// An end month of zero or below is labelled "BLNK".
			return this.GetEndMonth(n) is var month && month > 0 ? month.ToString("D") : "BLNK";
		}
		public string GetAgeToAgeLabel(int column) {
			var beginning = GetLabel(column);
			// The final column's range ends in "Ult".
			var end = column + 1 < Count ? GetLabel(column + 1).ToString() : "Ult";
			return beginning + "-" + end;
		}
		public int GetEndMonth(int n) {
			// For example, base first end 12, base length 12, LastPeriod 12 and an increment of 3
			// give 12 at n = 0 and 15 at n = 1.
			return _baseAxis.GetEndMonth(0) - _baseAxis.PeriodLength + LastPeriod + (n * _ageIncr);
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
