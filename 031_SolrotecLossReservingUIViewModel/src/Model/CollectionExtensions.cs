using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    /// <summary>
    /// Adds a sequence to a collection one item at a time (an observable collection reports each
    /// addition).
    /// </summary>
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
