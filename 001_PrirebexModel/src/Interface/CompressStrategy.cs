using System;
using System.Collections.Generic;
using System.Linq;

namespace Prirebex.Model.Interface
{
    /// <summary>
    /// Ways to shorten a series when its periods are grouped into longer ones.
    /// </summary>
    public static class CompressStrategy
    {
        /// <summary>
        /// Keeps one value per group, the last one, and drops the others: a series of 12 values
        /// dropped to 4 keeps the 3rd, 6th, 9th and 12th.
        /// </summary>
        public static Func<IEnumerable<double>, IEnumerable<double>> Drop(int newCount)
        {
            return s =>
            {
                var values = s.ToList();
                var groupSize = values.Count / newCount;
                return Enumerable.Range(1, newCount).Select(i => values[i * groupSize - 1]).ToList();
            };
        }

        /// <summary>
        /// Folds each run of groupSize values into one. The first offset values are kept as they
        /// are; a short last group is folded as it stands.
        /// </summary>
        public static Func<IEnumerable<double>, IEnumerable<double>> Compress(int groupSize, Func<IEnumerable<double>, double> fold, int offset)
        {
            return s =>
            {
                var values = s.ToList();
                var result = values.Take(offset).ToList();
                for (var i = offset; i < values.Count; i += groupSize)
                {
                    result.Add(fold(values.Skip(i).Take(groupSize)));
                }
                return result;
            };
        }
    }
}
