// Stand-in for Prism 6's views collection (Prism is not served): an ordered, observable list of
// the views of a region, changed only by the region that owns it.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Prism.Regions
{
    public class ViewsCollection : IViewsCollection
    {
        private readonly ObservableCollection<object> _items = new ObservableCollection<object>();

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { _items.CollectionChanged += value; }
            remove { _items.CollectionChanged -= value; }
        }

        public bool Contains(object value)
        {
            return _items.Contains(value);
        }

        internal void Add(object view)
        {
            _items.Add(view);
        }

        internal bool Remove(object view)
        {
            return _items.Remove(view);
        }

        public IEnumerator<object> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
