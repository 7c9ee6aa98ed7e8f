/*
 * Adds an item to a list only when it isn't null.
 */
using System.Collections.Generic;


namespace Solrotec.LossReserving.UI.Graphs.Classes
{
  internal static class ListEx
  {
    public static void AddChecked<T>(this List<T> self, T item)
    {
      if (item != null)
        self.Add(item);
    }
  }
}
