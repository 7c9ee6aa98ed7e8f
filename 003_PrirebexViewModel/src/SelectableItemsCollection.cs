/*
 * Mirrors an ObservableCollection of T as a list of SelectableItem wrappers and tracks whether any
 * wrapper is selected. The constructor wraps the current items, then listens to the source through
 * CollectionChangedEventManager, whose weak subscription does not keep this collection alive. Each
 * source change is replayed at the same indices, so wrapper positions match the source. Selection
 * changes on wrappers, and structural changes that can drop a selected item, recompute the flag
 * and raise IsSelectedChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;

namespace Prirebex.ViewModel
{
    public class SelectableItemsCollection<T> : ObservableCollection<SelectableItem<T>>, IWeakEventListener where T : class
    {
        private readonly ObservableCollection<T> _source;
        private bool _hasOneItemSelected;

        /// <summary>
        /// Starting with an empty delegate lets the event be raised without a null check.
        /// </summary>
        public event PropertyChangedEventHandler IsSelectedChanged = delegate { };

        public SelectableItemsCollection(ObservableCollection<T> source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            _source = source;
            Populate();
            CollectionChangedEventManager.AddListener(source, this);
        }

        /// <summary>
        /// Events from other managers are ignored but still reported as handled.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(CollectionChangedEventManager))
            {
                OnSourceCollectionChanged(sender, (NotifyCollectionChangedEventArgs)e);
            }

            return true;
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // New items go in at consecutive indices, starting at the source's starting
                    // index.
                    var index = args.NewStartingIndex;
                    foreach (T item in args.NewItems)
                    {
                        InsertItem(index++, Wrap(item));
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Removing at the same index each time works because later items shift down.
                    // Removing two items at index 3 calls RemoveAt(3) twice.
                    index = args.OldStartingIndex;
                    foreach (T _ in args.OldItems)
                    {
                        RemoveAt(index);
                    }
                    // A removed wrapper may have been the only selected one, so the flag is
                    // recomputed.
                    SelectableItem_PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                    break;
                // Replace and Move update the wrappers so they keep matching the source's items
                // and positions.
                case NotifyCollectionChangedAction.Replace:
                    index = args.NewStartingIndex;
                    foreach (T item in args.NewItems)
                    {
                        SetItem(index++, Wrap(item));
                    }
                    SelectableItem_PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                    break;
                case NotifyCollectionChangedAction.Move:
                    // Only the starting indices are used, which moves one item.
                    MoveItem(args.OldStartingIndex, args.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A reset rebuilds all wrappers from the source's current contents.
                    ClearItems();
                    Populate();
                    SelectableItem_PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                    break;
                default:
                    return;
            }
        }

        private void Populate()
        {
            foreach (var item in _source)
            {
                Add(Wrap(item));
            }
        }

        /// <summary>
        /// Each wrapper's PropertyChanged feeds the shared selection check below.
        /// </summary>
        private SelectableItem<T> Wrap(T item)
        {
            var selectableItem = new SelectableItem<T>(item);
            selectableItem.PropertyChanged += SelectableItem_PropertyChanged;
            return selectableItem;
        }

        /// <summary>
        /// Scans until the first selected wrapper. An empty collection yields false. The event is
        /// raised with the name "IsSelect" on every recompute, even when the flag did not change.
        /// </summary>
        private void SelectableItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName != "IsSelected") return;

            bool newSelectionValue = false;
            foreach (SelectableItem<T> item in this)
            {
                if (item.IsSelected)
                {
                    newSelectionValue = true;
                    break;
                }
            }

            _hasOneItemSelected = newSelectionValue;
            IsSelectedChanged(this, new PropertyChangedEventArgs("IsSelect"));
        }

        public bool IsSelected => _hasOneItemSelected;
    }
}
