/*
 * Holds one set of historical factors together with the period layout it was taken under, and
 * compares such sets by their identity keys. HistoricalFactorComparer orders by valuation date,
 * then Type, then development period length, then FirstPeriod. It treats two sets with those four
 * equal as the same set, whatever their factors. Its hash uses the same four fields, so it agrees
 * with Equals. TableReferenceComparer matches table references by Id alone.
 */
using System;
using System.Collections.Generic;
using System.Linq; 
using Prirebex.Model.ReservePro;
using Newtonsoft.Json;

namespace Prirebex.Model.Interface
{
    public class HistoricalFactor
    {
        public HistoricalFactorsType Type { get; set; }

        public DateTime ValuationDate { get; set; }

        public int NumberOfDevelopmentPeriods { get; set; }

        public int NumberOfExposurePeriods { get; set; }

        public int LengthOfDevelopmentPeriod { get; set; }

        public int LengthOfExposurePeriod { get; set; }

        public string ExposureType { get; set; }

        public int FirstPeriod { get; set; }

        public double?[] Factors { get; set; }

        /// <summary>
        /// True when every factor is null or NaN, and also for an empty array. Factors itself must
        /// not be null, because Any throws ArgumentNullException on a null source.
        /// </summary>
        public bool IsEmpty => !Factors.Any(z => z != null && !double.IsNaN(z.Value));

        /// <summary>
        /// Copies every field, with a copy of the factor array.
        /// </summary>
        public HistoricalFactor Copy() => Copy((double?[])Factors?.Clone());

        /// <summary>
        /// The given array is stored as it is, not copied, so the caller and the new object share
        /// it.
        /// </summary>
        public HistoricalFactor Copy(double?[] factors)
        {
            return new HistoricalFactor
            {
                Type = Type, 
                ExposureType = ExposureType,  
                FirstPeriod = FirstPeriod, 
                ValuationDate = ValuationDate,
                NumberOfExposurePeriods = NumberOfExposurePeriods,
                NumberOfDevelopmentPeriods = NumberOfDevelopmentPeriods, 
                LengthOfDevelopmentPeriod = LengthOfDevelopmentPeriod, 
                LengthOfExposurePeriod = LengthOfExposurePeriod,
                Factors = factors
            };
        }
    }

    public class HistoricalFactorComparer : IEqualityComparer<HistoricalFactor>, IComparer<HistoricalFactor>
    {
        /// <summary>
        /// The constructor is private; the single shared instance comes from Instance.
        /// </summary>
        private HistoricalFactorComparer() { }

        public bool Equals(HistoricalFactor x, HistoricalFactor y)
        {
            return Compare(x, y) == 0;
        }

        public int GetHashCode(HistoricalFactor obj)
        {
            unchecked
            {
                // The fields hashed here must stay a subset of the fields Compare checks. Hashing
                // a field that Compare ignores would give equal items different hashes.
                var hash = (int)obj.Type;
                hash = (hash*397) ^ obj.ValuationDate.GetHashCode();
                hash = (hash*397) ^ obj.LengthOfDevelopmentPeriod;
                hash = (hash*397) ^ obj.FirstPeriod;
                return hash;
            }
        }

        public int Compare(HistoricalFactor x, HistoricalFactor y)
        {
            // There are no null checks, so a null argument throws NullReferenceException. For two
            // sets with the same date, Type Selected (0) against Interpolated (1) gives a negative
            // result, so Selected sorts first.
            var result = x.ValuationDate.CompareTo(y.ValuationDate);
            if (result != 0)
            {
                return result;
            }

            result = x.Type.CompareTo(y.Type);
            if (result != 0)
            {
                return result;
            }

            result = x.LengthOfDevelopmentPeriod.CompareTo(y.LengthOfDevelopmentPeriod);
            if (result != 0)
            {
                return result;
            }

            return x.FirstPeriod.CompareTo(y.FirstPeriod);

        }

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode creates the instance only once, even under concurrent
        /// first access.
        /// </summary>
        private readonly static Lazy<HistoricalFactorComparer> lazyInstance = new Lazy<HistoricalFactorComparer>(() => new HistoricalFactorComparer());
        public static HistoricalFactorComparer Instance => lazyInstance.Value;
    }

    public class TableReferenceComparer : EqualityComparer<ITableReference>
    {
        private TableReferenceComparer() { }

        public static IEqualityComparer<ITableReference> Instance => _instance;

        public override bool Equals(ITableReference x, ITableReference y)
        {
            // Null on either side throws ArgumentNullException, even though GetHashCode accepts
            // null and returns 0 for it.
            if (x == null)
            {
                throw new ArgumentNullException(nameof(x));
            }

            if (y == null)
            {
                throw new ArgumentNullException(nameof(y));
            }

            return x.Id == y.Id;
        }

        public override int GetHashCode(ITableReference obj)
        {
            return obj?.Id.GetHashCode() ?? 0;
        }

        private static TableReferenceComparer _instance = new TableReferenceComparer();
    }
}
