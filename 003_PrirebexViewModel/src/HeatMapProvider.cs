using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model.Interface;

namespace Prirebex.ViewModel
{
	/// <summary>
	/// Ranks values against the min, median and max of a series; Initialize must run before
	/// GetIndexInRange.
	/// </summary>
	public struct HeatMapProvider
	{
		private double min;
		private double max;
		private double med;

		public void Initialize(IEnumerable<double> series)
		{
			// Zeros and NaN are dropped so empty cells do not pull the median; with nothing left,
			// min, max and med become NaN.
			var values = series.Where(v => !v.AboutEqual(0) && !double.IsNaN(v)).ToArray();
			Array.Sort(values);
			min = values.Length != 0 ? values[0] : double.NaN;
			max = values.Length != 0 ? values[values.Length - 1] : double.NaN;

			if (values.Length % 2 == 1)
			{
				med = values[values.Length / 2];
			}
			else
			{
				// Even count averages the two middle values, e.g. {2,4,6,8} gives (4+6)/2 = 5.
				med = values.Length > 1 ? (values[values.Length / 2] + values[values.Length / 2 - 1]) / 2 : double.NaN;
			}
		}

		/// <summary>
		/// Returns a value from the range -steps... steps that this value would have on a heatmap scale
		/// from min (-steps) to med (0) to max (+steps).
		/// </summary>
		/// <param name="value"></param>
		/// <param name="steps"></param>
		/// <returns></returns>
		public int GetIndexInRange(double value, int steps)
		{
			// Extremes are matched first so the top and bottom values land exactly on +steps and
			// -steps.
			if (Math.Abs(value - max) < 1e-10)
				return steps;
			if (Math.Abs(value - min) < 1e-10)
				return -steps;

			// Each side is scaled separately, e.g. min 0, med 5, max 20, steps 10: value 12 gives
			// (7/15)*10, truncated to 4.
			if (value >= med)
				return (int)((value - med) / (max - med) * steps);
			return (int)((value - med) / (med - min) * steps);
		}
	}
}
