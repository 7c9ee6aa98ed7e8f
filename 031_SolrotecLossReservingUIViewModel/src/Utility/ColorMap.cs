/*
 * Maps numbers onto a signed step scale around the median of a set, for heat-map shading. The
 * constructor fixes min, max and median once, and GetIndexInRange then places each value against
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Solrotec.LossReserving.UI.ViewModel.Utility
{
    /// <summary>
    /// Legacy color map for pivot table heat map.
    /// </summary>
    class ColorMap
    {
        double min;
        double max;
        double median;

        public ColorMap(IEnumerable<double> inputSet)
        {
            if (inputSet == null)
            {
                throw new ArgumentNullException(nameof(inputSet));
            }

            // The set is sorted as a copied array, so the caller's sequence is left unchanged.
            var set = inputSet.ToArray();
            switch (set.Length)
            {
                 // An empty set uses a fixed range of 0 to 10 with median 5, and a single value
                 // gets a range of plus or minus 5 around itself.
                 case 0:
                    min = 0;
                    max = 10;
                    median = 5;
                    break;

                case 1:
                    median = set[0];
                    min = median - 5;
                    max = median + 5;
                    break;

                default:
                    Array.Sort(set);
                    min = set[0];
                    max = set[set.Length - 1];

                    if(set.Length %2 == 1)
                    {
                        median = set[set.Length / 2];
                    }
                    else // need to calculate median
                    {
                        // For an even count the median is the mean of the two middle values. For
                        // {1,2,3,4} this gives (3 + 2) / 2 = 2.5.
                        median = (set[set.Length / 2] + set[set.Length / 2 - 1]) / 2;
                    }

                    break;
            }
        }

        /// <summary>
        /// Returns steps at or above max and -steps at or below min. In between it scales linearly
        /// on each side of the median and truncates toward zero. With min 1, median 2.5, max 4 and
        /// 10 steps, 3.25 maps to (0.75 / 1.5) * 10 = 5 and 1.75 maps to -5.
        /// </summary>
        public int GetIndexInRange(double value, int steps)
        {
            
            

            // Values within 1e-10 of an end count as that end. Because of these checks, the later
            // branches only see values strictly inside the range, so max - median or median - min
            // is never zero there.
            if (value > max || Math.Abs(value - max) < 0.0000000001)
            {
                return steps;
            }

            if (value < min || Math.Abs(value - min) < 0.0000000001)
            {
                return -steps;
            }

            if (value >= median)
            {
                return (int)((value - median) / (max - median) * steps);
            }
            else
            {
                return (int)((value - median) / (median - min) * steps);
            }
        }
    }
}
