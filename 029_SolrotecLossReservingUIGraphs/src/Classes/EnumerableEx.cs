/*
 * LINQ helpers for copying sequences into collections, taking the tail of a sequence and appending
 * items while leaving out nulls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;



namespace Solrotec.LossReserving.UI.Graphs.Classes
{
  internal static class EnumerableEx
  {
    public static ICollection<T> ToCollection<T>(this IEnumerable self)
    {
      // OfType keeps only elements that are T and skips nulls, so a non-generic source with mixed
      // items yields a shorter collection.
      var list = self.OfType<T>().ToList();
      return new System.Collections.ObjectModel.Collection<T>(list);
    }

    public static ICollection<T> ToCollection<T>(this IEnumerable<T> self)
    {
      return new System.Collections.ObjectModel.Collection<T>(self.ToList());
    }

    public static IEnumerable<T> Last<T>(this IEnumerable<T> self, int length)
    {
      var list = self as IList<T> ?? self.ToList();
      // For 5 items and length 3, skip is 2 and the last 3 are returned; a length of 8 clamps skip
      // to 0 and returns all 5.
      var skip = Math.Max(0, list.Count - length);
      return list.Skip(skip);
    }

    public static IEnumerable<T> ConcatChecked<T>(this IEnumerable<T> self, IEnumerable<T> right)
    {
      // Only nulls from right are dropped; nulls already in self pass through.
      return self.Concat(right.Where(a => a != null));
    }

    public static IEnumerable<T> ConcatChecked<T>(this IEnumerable<T> self, T right)
    {
      return right == null ? self : self.Concat(new[] { right });
    }
  }
}
