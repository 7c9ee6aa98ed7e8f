/*
 * Describes how to shrink a series of oldCount values into newCount groups of equal size, and
 * offers three functions for doing it: Weights, Factors, which multiplies each group, and
 * Additive, which sums each group. Instances come only from To, which checks the counts before the
 * private constructor builds the functions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prirebex.Model.Interface
{
    public class Compression
    {
        /// <summary>
        /// Folds a group into a product that skips NaN. Starting from NaN, the group [1.2, NaN,
        /// 1.5] goes NaN, 1.2, 1.2, 1.8, and a group that is all NaN stays NaN.
        /// </summary>
        private static double AccumulateFactors(double acc, double v)
        {
            return double.IsNaN(v) ? acc : (double.IsNaN(acc) ? v : acc*v);
        }

        /// <summary>
        /// The same NaN-skipping fold, as a sum.
        /// </summary>
        private static double Accumulate(double acc, double v)
        {
            return double.IsNaN(v) ? acc : (double.IsNaN(acc) ? v : acc + v);
        }

        public static Compression To(int oldCount, int newCount)
        {
            if (oldCount <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(oldCount));
            }

            // newCount must lie between 1 and half of oldCount. For an oldCount of 12 that allows
            // 1 to 6, and the remainder check below then admits only 1, 2, 3, 4 and 6.
            if (newCount <= 0 || newCount > oldCount/2)
            {
                throw new ArgumentOutOfRangeException(nameof(newCount));
            }

            int groupsSize = Math.DivRem(oldCount, newCount, out int rem);

            // An uneven split, such as 12 into 5, throws an ArgumentException whose message is the
            // text newCount; the text is not passed as the parameter name.
            if (rem != 0)
            {
                throw new ArgumentException(nameof(newCount));
            }

            return new Compression(oldCount, newCount, groupsSize);
        }

        private Compression(int oldCount, int newCount, int groupSize)
        {
            OldCount = oldCount;
            NewCount = newCount;
            GroupSize = groupSize;
            Func<IEnumerable<double>, IEnumerable<double>> dropStrategy = CompressStrategy.Drop(newCount);
            // Pads the input, cuts it to exactly oldCount items and passes those to the drop
            // strategy built for newCount.
            Weights = s => dropStrategy(s.Pad().Take(oldCount));
            Factors = CompressStrategy.Compress(groupSize,
                group => group.Aggregate(double.NaN, AccumulateFactors),
                0);
            Additive = CompressStrategy.Compress(groupSize,
                group => group.Aggregate(double.NaN, Accumulate),
                0);
        }

        public int OldCount { get; }
        public int NewCount { get; }
        public int GroupSize { get; }

        public Func<IEnumerable<double>, IEnumerable<double>> Weights { get; }
        public Func<IEnumerable<double>, IEnumerable<double>> Factors { get; }
        public Func<IEnumerable<double>, IEnumerable<double>> Additive { get; }
    }
}
