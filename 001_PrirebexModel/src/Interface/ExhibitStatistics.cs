/*
 * Plain holders for statistic selection settings, trend indexing and a value paired with its
 * weight. StatOptions owns a list of StatItem entries, and its Clone copies each entry so the copy
 * can be edited without changing the original.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model.ReservePro;
using Newtonsoft.Json;

namespace Prirebex.Model.Interface
{
    public class StatItem : ICloneable
    {
        public StatTypeEnum StatType { get; set; }

        public bool InclZeros { get; set; }

        public bool ExclHiLow { get; set; }

        public int ExclFirst { get; set; }

        public int ExclLast { get; set; }

        public int UseLast { get; set; }

        public StatWeightEnum Weight { get; set; }

        /// <summary>
        /// Every property is an enum, a bool or an int, so the member-wise copy is fully
        /// independent of the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// Contains various statiscitc selection settings with options 
    /// </summary>
    public class StatOptions : ICloneable
    {
        public List<StatItem> Stats { get; set; }

        public bool ExcludeAPInStats { get; set; }

        public bool AbbreviateLabels { get; set; }

        public object Clone()
        {
            var stats = (StatOptions) MemberwiseClone();
            // Stats must not be null here, because Enumerable.Select throws ArgumentNullException
            // on a null list.
            stats.Stats = Stats.Select(s => (StatItem)s.Clone()).ToList();
            return stats;
        }
    }

    public class StatFlags
    {
        public bool ExcludeAPInStats { get; set; }

        public bool AbbreviateLabels { get; set; }
    } 

    public class TrendIndexConfig
    {
        public double[] Factors { get; set; }

        public int CutOffIndex { get; set; }

        public int DiagonalIndex { get; set; }
    } 

    /// <summary>
    /// An immutable pair whose values are set only through the constructor.
    /// </summary>
    public struct WeightedValue
    {
        public WeightedValue(double value, double weight)
        {
            Value = value;
            Weight = weight;
        }

        public double Value { get; }
        public double Weight { get; }
    }
}
