using Prirebex.Model;

namespace Solrotec.ReservePro.ObjectModel
{
    /// <summary>
    /// Series of observations in a given time interval. Where time representes development lag.
    /// </summary>
    public interface ISeries<T> : IIndexedCollection<T>
    {
        string Name { get; }
        /// <summary>
        /// Hidden series stay in the collection.
        /// </summary>
        bool IsHidden { get; }
    }
}
