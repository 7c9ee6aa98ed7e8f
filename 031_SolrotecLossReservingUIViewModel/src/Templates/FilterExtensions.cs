/*
 * Combines two predicates into one; And and Or evaluate the second predicate only when needed,
 * since && and || short-circuit from left to right.
 */
using System;
using JetBrains.Annotations;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public static class FilterExtensions
    {
        [Pure]
        public static Func<T, bool> And<T>(this Func<T, bool> first, Func<T, bool> second)
        {
            return t => first(t) && second(t);
        }

        [Pure]
        public static Func<T, bool> Or<T>(this Func<T, bool> first, Func<T, bool> second)
        {
            return t => first(t) || second(t);
        }
    }
}
