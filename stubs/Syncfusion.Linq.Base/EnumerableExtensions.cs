// Stand-in for Syncfusion's Syncfusion.Linq extensions (Syncfusion.Linq.Base, not served): the
// ForEach that 029 calls on sequences, and the filter kind 032's grid filters name.
using System;
using System.Collections.Generic;

namespace Syncfusion.Linq
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action on every item, in order, at the call.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }

    /// <summary>
    /// How a filter predicate compares a cell value with its filter value.
    /// </summary>
    public enum FilterType
    {
        Equals
    }
}
