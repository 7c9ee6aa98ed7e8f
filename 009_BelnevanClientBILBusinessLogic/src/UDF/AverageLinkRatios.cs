/*
 * Turns a loss triangle's cumulative matrix into per-development-period statistics of age-to-age
 * factors: volume-weighted averages, simple averages and standard deviations. Each average can be
 * limited to the most recent exposure rows. The constructor computes everything at once. The
 * volume-weighted and simple arrays come out in development order with the tail factor, or 1.0,
 * appended last, along with cumulative products to ultimate. Each Vector property and its _Display
 * array hold the same numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Math;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public class AverageLinkRatios
    {
        public Vector<double> VolumeWeightedAverage { get; }
        public Vector<double> SimpleAverage { get; }
        public Vector<double> StandardDeviation { get; }
        public double[] VolumeWeightedAverage_Display { get; }
        public double[] SimpleAverage_Display { get; }
        public double[] StandardDeviation_Display { get; }
        public double[] VolumeWeightedAverageToUltimate { get; }
        public double[] VWAforLRT { get; }
        public double[] VWATUforLRT { get; }

        /// <summary>
        /// latest caps how many of the most recent non-NaN values per column feed the averages, and
        /// null uses all of them; SF, when given, replaces the volume-weighted factors only as the
        /// means for the standard deviations.
        /// </summary>
        public AverageLinkRatios(LossTriangle LT, int? latest = null, double? tf = null, LDFs SF = null)
        {
            // ratios = age-to-age factors
            var cumtri = LT.cumTriangle;
            // Transposing puts one development period's factors in each row, across the exposure
            // rows.
            Matrix<double> ratios = AgeToAgeMatrix.AgeToAgeFact(LT.cumTriangle).Transpose;

            var result = new List<double>();
            for (int i = 0; i < cumtri.NumCols - 1; i++)
            {
                // Denominator volumes: reversing puts the latest exposure first, and Skip(1) drops
                // the newest value in column i, which on a triangle has no partner in column i+1.
                var numer = cumtri.Column(i).ToArray()
                    .Reverse()
                    .Where(n => !double.IsNaN(n))
                    .Skip(1);

                var maxLength = numer.Count();
                var l = latest.HasValue ? Math.Min(latest.Value, maxLength) : maxLength;
                // With latest at zero or below nothing is taken and the volume becomes NaN.
                var d = l > 0 ? numer.Take(l).Sum() : double.NaN;
                result.Add(d);
            }

            var allToUlt = new double[cumtri.NumCols - 1];
            for (int i = 1; i < cumtri.NumCols; i++)
            {
                var myf = cumtri.Column(i).ToArray()
                    .Reverse()
                    .Where(n => !double.IsNaN(n));
                var maxLength = myf.Count();
                var l = latest.HasValue ? Math.Min(latest.Value, maxLength) : maxLength;
                var d = l > 0 ? myf.Take(l).Sum() : double.NaN;
                // Column i's latest values summed over the previous column's matching volume give
                // the volume-weighted age-to-age factor for period i−1; for example
                // (180+330)/(150+300) ≈ 1.133.
                allToUlt[i - 1] = d / result[i - 1];
            }

            // An array of simple average age-to-age factors
            var simpleAvg = new double[ratios.NumRows];
            for (int ix = 0; ix < ratios.NumRows; ix++)
            {
                var someData = ratios.Row(ix).ToArray().Reverse().Where(n => !double.IsNaN(n)).ToArray();
                var len = someData.Length;
                var l = latest.HasValue ? Math.Min(latest.Value, len) : len;
                simpleAvg[ix] = LimitedAverage(l, someData);
            }

            // If SF is given, its cumulative factors are the means; otherwise the volume weighted averages are
            var vwAvgFcts = SF != null ? SF.CumSelLdfs.ToArray() : allToUlt.ToArray();

            var stdevFcts = new double[ratios.NumRows];
            for (int ix = 0; ix < ratios.NumRows; ix++)
            {
                var mean = vwAvgFcts[ix];
                var someData = ratios.Row(ix).ToArray().Reverse().Where(n => !double.IsNaN(n)).ToArray();
                double length = someData.Length;
                // Population standard deviation over every non-NaN factor in the row, not limited
                // by latest; an empty row gives 0/0, which is NaN.
                var sDev = Math.Sqrt(someData.Aggregate(0.0, (prod, next) => prod + Math.Pow(next - mean, 2.0)) / length);
                stdevFcts[ix] = sDev;
            }

            var tailFactors = new[] { tf ?? 1.0 };

            // Tail factor at the head, followed by the reversed volume weighted averages
            var volWtdAvgWithTail = tailFactors.Concat(allToUlt.Reverse()).ToArray();
            // Reversing again gives development order with the tail last; for example factors 1.5
            // and 1.2 with tail 1.05 give 1.5, 1.2, 1.05.
            var volWtdAvgFctsAll = volWtdAvgWithTail.Reverse().ToArray();
            var simpleAvgAll = tailFactors.Concat(simpleAvg.Reverse()).Reverse().ToArray();

            VolumeWeightedAverage = VectorModule.ofSeq(volWtdAvgFctsAll);
            SimpleAverage = VectorModule.ofSeq(simpleAvgAll);
            StandardDeviation = VectorModule.ofSeq(stdevFcts);

            VolumeWeightedAverage_Display = volWtdAvgFctsAll;
            SimpleAverage_Display = simpleAvgAll;
            StandardDeviation_Display = stdevFcts;

            VolumeWeightedAverageToUltimate = new double[volWtdAvgWithTail.Length];
            var n1 = 1.0;
            var j1 = volWtdAvgWithTail.Length - 1;
            // Running products taken from the tail toward the first period are written from the
            // end, so the example above gives 1.89, 1.26, 1.05.
            for (int i = 0; i < volWtdAvgWithTail.Length; i++)
            {
                n1 = volWtdAvgWithTail[i] * n1;
                VolumeWeightedAverageToUltimate[j1] = n1;
                j1--;
            }

            // The same factors without the tail: VWAforLRT is in development order, and
            // VWATUforLRT holds their cumulative products, for example 1.8 and 1.2.
            var skipped = volWtdAvgWithTail.Skip(1).ToArray();
            VWAforLRT = skipped.Reverse().ToArray();

            VWATUforLRT = new double[skipped.Length];
            var n2 = 1.0;
            var j2 = skipped.Length - 1;
            for (int i = 0; i < skipped.Length; i++)
            {
                n2 = skipped[i] * n2;
                VWATUforLRT[j2] = n2;
                j2--;
            }
        }

        /// <summary>
        /// Divides each of the first n values by n, which gives their mean when n does not exceed
        /// the length; an n of zero returns 0.
        /// </summary>
        private double LimitedAverage(int n, double[] ls)
        {
            double sum = 0.0;
            for (int i = 0; i < ls.Length && i < n; i++)
            {
                sum += ls[i] / n;
            }
            return sum;
        }
    }
}
