using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Prirebex.ViewModel
{
    /// <summary>
    /// A read-only list that reports changes to its items and to its Count.
    /// </summary>
    public interface IObservableReadOnlyList<T> : IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
    }
}
