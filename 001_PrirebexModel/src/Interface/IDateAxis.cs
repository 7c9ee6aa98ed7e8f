using System.Collections.Generic;

namespace Prirebex.Model.Interface
{
    public interface IDateAxis
    {
        /// <summary>
        /// Number of elements in the axis. 
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Display name of the axis.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Corresponding to a length N of single period this axis refers to.
        /// </summary>
        int PeriodLength { get; }
        /// <summary>
        /// True when the axis begins with an "all prior" aggregate element.
        /// </summary>
        bool HasAllPrior { get; }
        string GetLabel(int n);
    }

    public static class AxisHelper
    {
        /// <summary>
        /// Yields GetLabel for every index from 0 to Count - 1.
        /// </summary>
        public static IEnumerable<string> GetLabels(this IDateAxis axis)
        {
            for (int i = 0; i < axis.Count; i++)
            {
                yield return axis.GetLabel(i);
            }
        } 
    }
}
