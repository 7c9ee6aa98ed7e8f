/*
 * Null-aware adds and lookups with a fallback value, as extension methods on dictionaries and
 * lookups.
 */
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Utility
{
    public static class DictionaryExt
    {
        public static void AddIfNotNull<TK, TV>(this IDictionary<TK, TV> dict, TK key, TV value)
        {
            // A null value is skipped. For a non-nullable value type the check is never false, so
            // the value is always added, and a key already present is passed on to Add unchanged.
            if (null != value) dict.Add(key, value);
        }

        public static TV GetOrDefault<TK, TV>(this IDictionary<TK, TV> dict, TK key, TV dv = default(TV))
        {
            TV val;
            if (!dict.TryGetValue(key, out val))
            {
                return dv;
            }
            return val;
        }

        /// <summary>
        /// Returns the first value stored under the key, or the fallback when the key has no group.
        /// </summary>
        public static TV GetOrDefault<TK, TV>(this ILookup<TK, TV> dict, TK key, TV dv = default(TV))
        {
            if (!dict.Contains(key))
            {
                return dv;
            }
            return dict[key].First();
        }
    }
}
