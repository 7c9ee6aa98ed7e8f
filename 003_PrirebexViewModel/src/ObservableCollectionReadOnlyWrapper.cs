/*
 * Gives a read-only list view over an ObservableCollection. Indexing, Count and enumeration read
 * the wrapped collection directly, and both change events are forwarded. Handlers therefore attach
 * to the wrapped collection itself and see its edits as they happen. Holders of the wrapper cannot
 * add or remove items, while the collection's owner still can.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Prirebex.ViewModel
{
    public class ObservableCollectionReadOnlyWrapper<T> : IObservableReadOnlyList<T>
    {
        private readonly ObservableCollection<T> _target;

        public ObservableCollectionReadOnlyWrapper(ObservableCollection<T> target)
        {
            _target = target;
        }

        public T this[int index] => _target[index];

        public int Count => _target.Count;

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add => _target.CollectionChanged += value;
            remove => _target.CollectionChanged -= value;
        }

        /// <summary>
        /// ObservableCollection implements PropertyChanged explicitly, hence the cast to
        /// INotifyPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add => ((INotifyPropertyChanged) _target).PropertyChanged += value;
            remove => ((INotifyPropertyChanged) _target).PropertyChanged -= value;
        }

        public IEnumerator<T> GetEnumerator() => _target.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
