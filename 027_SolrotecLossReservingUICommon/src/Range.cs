/*
 * Read-only holder for a minimum and a maximum value with their indexes; Delta is their absolute
 * difference, so swapped values give the same Delta.
 */
using System;

namespace Solrotec.LossReserving.UI.Common
{
    public class Range
    {
        public double Min { get; private set; }
        public double Max { get; private set; }
        public int MinIndex { get; private set; }
        public int MaxIndex { get; private set; }
        public double Delta { get { return Math.Abs(this.Max - this.Min); } }

        public Range(double min, int minIndex, double max, int maxIndex)
        {
            this.Min = min;
            this.Max = max;
            this.MinIndex = minIndex;
            this.MaxIndex = maxIndex;
        }
    }
}
