/*
 * Immutable box-and-whisker value for one column: high, low, open, close and median.
 */
using System;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Entities
{
    public struct BoxWhiskerItem
    {
        /// <summary>
        /// Placeholder with column -1 and every value NaN.
        /// </summary>
        public static BoxWhiskerItem NaN = new BoxWhiskerItem(-1, Double.NaN, Double.NaN, Double.NaN, Double.NaN, Double.NaN);


        public readonly Double High;
        public readonly Double Low;
        public readonly Double Open;
        public readonly Double Close;
        public readonly Double Median;
        public readonly int Column;

        /// <summary>
        /// Arguments come in the order column, high, low, open, close, median.
        /// </summary>
        public BoxWhiskerItem(int column, Double high, Double low, Double open, Double close, Double median)
        {
            Low = low;
            High = high;
            Open = open;
            Close = close;
            Median = median;
            Column = column;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is BoxWhiskerItem && Equals((BoxWhiskerItem) obj);
        }

        /// <summary>
        /// Column is not compared, so equal values at two columns count as equal; Double.Equals
        /// treats NaN as equal to NaN, so any all-NaN item equals NaN.
        /// </summary>
        public bool Equals(BoxWhiskerItem other)
        {
            return High.Equals(other.High) && Low.Equals(other.Low) && Open.Equals(other.Open) &&
                   Close.Equals(other.Close) && Median.Equals(other.Median);
        }

        public override int GetHashCode()
        {
            // Hashes the same five values Equals compares, mixing each by multiplying by 397 and
            // XOR; unchecked lets the multiply wrap on overflow.
            unchecked
            {
                var hashCode = High.GetHashCode();
                hashCode = (hashCode*397) ^ Low.GetHashCode();
                hashCode = (hashCode*397) ^ Open.GetHashCode();
                hashCode = (hashCode*397) ^ Close.GetHashCode();
                hashCode = (hashCode*397) ^ Median.GetHashCode();
                return hashCode;
            }
        }
    }
}
