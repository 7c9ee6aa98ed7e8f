/*
 * Enumerable collection with a count and a settable integer indexer.
 */
using System.Collections.Generic;

namespace Solrotec.ReservePro.ObjectModel
{
    public interface IIndexedCollection<T> : IEnumerable<T>
    {
        int Count { get; }
        T this[int index] { get; set; }
    }
}
