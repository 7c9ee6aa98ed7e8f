/*
 * Compares doubles within a magnitude-scaled tolerance and clamps values to a floor or ceiling
 * while recording whether clamping occurred. The clamps return a DoubleValue; the DoubleValue
 * overloads keep the incoming adjusted flag when no clamp applies, so a chained NotBelow then
 * NotAbove still reports an earlier adjustment.
 */
using System;

namespace Prirebex.Model.Interface {
	public static class DoubleUtils {
		static double Epsilon = 1e-10;
		public static bool AboutEqual(this double d1, double d2) {
			if (d1 == d2) return true;     // fails on infinity or NaN
			if (double.IsNaN(d1) || double.IsNaN(d2)) return false;
			if (double.IsInfinity(d1) || double.IsInfinity(d2)) return false;
			var diff = d1 - d2;
			// Tolerance grows with magnitude, and the +1.0 keeps it at least 1e-10 near zero: for
			// 1e6 and 1e6+1e-5, epsilon is about 2e-4, so they match.
			var epsilon = (Math.Abs(d1) + Math.Abs(d2) + 1.0) * Epsilon;
			return -epsilon < diff && epsilon > diff;
		}
		public static DoubleValue NotAbove(this double val, double ceiling) {
			// A NaN value or limit passes val through unchanged and unadjusted.
			return double.IsNaN(ceiling) || double.IsNaN(val) || !(val > ceiling)
				? new DoubleValue(val, false)
				: new DoubleValue(ceiling, true);
		}
		public static DoubleValue NotBelow(this double val, double floor) {
			return double.IsNaN(floor) || double.IsNaN(val) || !(val < floor)
				? new DoubleValue(val, false)
				: new DoubleValue(floor, true);
		}
		public static DoubleValue NotAbove(this DoubleValue val, double ceiling) {
			// The comparison with ceiling uses the implicit conversion to double.
			return double.IsNaN(ceiling) || double.IsNaN(val.Value) || !(val > ceiling)
				? val
				: new DoubleValue(ceiling, true);
		}
		public static DoubleValue NotBelow(this DoubleValue val, double floor) {
			return double.IsNaN(floor) || double.IsNaN(val.Value) || !(val < floor)
				? val
				: new DoubleValue(floor, true);
		}
	}
	public struct DoubleValue {
		public double Value { get; private set; }
		public bool IsAdjusted { get; private set; }
		public DoubleValue(double value, bool isAdjusted) {
			this.Value = value;
			this.IsAdjusted = isAdjusted;
		}
		public static implicit operator DoubleValue(double v) {
			return new DoubleValue(v, false);
		}
		public static implicit operator double(DoubleValue dv) {
			return dv.Value;
		}
	}
}
