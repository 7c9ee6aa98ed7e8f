/*
 * Extension helpers for double arrays: a total that treats NaN as zero, and row enumeration for
 * rectangular and jagged tables.
 */
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public static class DoubleArrayExtension
    {
        public static double Total(this double[] array)
        {
            if (array == null) { return 0.0; }
            else
            {
                // NaN entries count as zero, so {1, NaN, 2} totals 3; an empty array totals 0.
                return array.Select(v => double.IsNaN(v) ? 0 : v).Sum();
            }
        }

        public static IEnumerable<double> GetRow(this double[,] table, int r)
        {
            for (var c = 0; c < table.GetLength(1); c++)
            {
                yield return table[r, c];
            }

        }

        public static IEnumerable<double> GetRow(this double[][] table, int r)
        {
            return table[r];
        }
    }
}
