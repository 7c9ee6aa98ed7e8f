/*
 * An ObservableCollection of INotifyPropertyChanged items that also reports changes inside its
 * items. It subscribes to PropertyChanged on each item that enters and unsubscribes from each item
 * that leaves. Every item change is re-raised as a Reset CollectionChanged whose
 * NotifyCollectionItemChangedEventArgs carry the item and its property event. BulkUpdate returns a
 * keeper; while any keeper is undisposed, notifications are held back and only the subscription
 * bookkeeping runs. Disposing the last keeper raises a single Reset if anything happened in the
 * meantime. Notifications raised off the WPF dispatcher thread are posted to that thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Threading;
using Syncfusion.Linq;
using Application = System.Windows.Application;

namespace Solrotec.LossReserving.UI.Graphs.Classes
{
    /// <summary>
    /// по сути та же коллекция Observable, но в добавок уведомляет об измненении свойств элементов
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public sealed class NotifyCollection<T> : ObservableCollection<T>, IDisposable
        where T : INotifyPropertyChanged
    {
        /// <summary>
        /// Undisposed BulkKeeper instances; a non-empty list means bulk mode is on, and keepers may
        /// nest.
        /// </summary>
        private readonly List<IDisposable> _bulkUpdates = new List<IDisposable>();
        /// <summary>
        /// The last change seen in bulk mode; only whether it is null is used, to decide whether a
        /// closing Reset is due.
        /// </summary>
        private NotifyCollectionChangedEventArgs _lastUpdate;

        public NotifyCollection()
        {
            CollectionChanged += NotifyCollectionCollectionChanged;
        }
        
        public NotifyCollection(IEnumerable<T> range)
        {
            // The handler is attached before AddRange, so the initial items are subscribed to.
            CollectionChanged += NotifyCollectionCollectionChanged;
            this.AddRange(range);
        }
        
        /// <summary>
        /// позволяет делать bulk-обновления. коллекция на одно уведомление для всех обновлений 
        /// </summary>
        /// <returns></returns>
        public IDisposable BulkUpdate()
        {
            // Each call adds a new keeper, so notifications stay held back until every keeper
            // returned so far has been disposed.
            var result = new BulkKeeper<T>(this);
            _bulkUpdates.Add(result);

            return result;
        }

        /// <summary>
        /// Runs as a CollectionChanged subscriber and is also called directly from
        /// OnCollectionChanged in bulk mode, where the event is not raised and item subscriptions
        /// would otherwise be missed. Reset args carry no item lists, so item-change notifications
        /// pass through here without effect.
        /// </summary>
        private void NotifyCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && sender != null)
            {
                foreach (INotifyPropertyChanged item in e.NewItems)
                {
                    //Add listener for each item on PropertyChanged event

                    if (item == null) continue;

                    item.PropertyChanged += ItemPropertyChanged;
                }
            }

            if (e.OldItems != null && sender != null)
            {
                foreach (INotifyPropertyChanged item in e.OldItems)
                {
                    //Remove listener for each item on PropertyChanged event

                    if (item == null) continue;

                    item.PropertyChanged -= ItemPropertyChanged;
                }
            }
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every item property change becomes a Reset-type notification, so CollectionChanged
            // listeners see both structural and item changes and can tell them apart by
            // ChangedItem and ItemEventArgs.
            var evt = new NotifyCollectionItemChangedEventArgs(sender, e);
            OnCollectionChanged(evt);
        }

        public void RaiseCollectionChanged()
        {
            // A null ChangedItem marks a refresh of the whole collection rather than a change in
            // one item.
            var arg = new NotifyCollectionItemChangedEventArgs(null);
            OnCollectionChanged(arg);
        }

        protected override void ClearItems()
        {
            // The base ClearItems raises a Reset with no OldItems, so the change handler could not
            // unsubscribe the removed items; that is done here while they are still present.
            foreach (var item in this)
            {
                if (item == null) continue;

                item.PropertyChanged -= ItemPropertyChanged;
            }

            base.ClearItems();
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // In bulk mode the event is swallowed: subscriptions are still kept current, and the
            // event is remembered only so the last keeper knows a refresh is due.
            if (_bulkUpdates.Count > 0)
            {
                NotifyCollectionCollectionChanged(this, e);
                _lastUpdate = e;
                return;
            }

            // Without a WPF Application there is no dispatcher, and the event is raised on the
            // current thread. From another thread it is posted asynchronously, so handlers run
            // later on the UI thread and the caller does not wait for them.
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke((Action) (() => base.OnCollectionChanged(e)));
                return;
            }

            base.OnCollectionChanged(e);
        }

        public void Dispose()
        {
            // Detaches all handlers but keeps the items; after this, item changes are no longer
            // reported and items added later are not subscribed.
            CollectionChanged -= NotifyCollectionCollectionChanged;
            this.ForEach(x => x.PropertyChanged -= ItemPropertyChanged);
        }


        /// <summary>
        /// коллекция-наблюдатель для NotifyCollection
        /// <remarks>
        /// оболочка позволяет вложенно делать `BulkUpdate`
        /// </remarks>
        /// </summary>
        /// <typeparam name="TType"></typeparam>
        private class BulkKeeper<TType> : IDisposable where TType : INotifyPropertyChanged
        {
            private readonly NotifyCollection<TType> _collection;

            public BulkKeeper(NotifyCollection<TType> collection)
            {
                _collection = collection;
            }

            public void Dispose()
            {
                // Only the disposal that empties the list raises, and only if a change arrived
                // during bulk mode. A repeated Dispose removes nothing, and because _lastUpdate
                // has already been cleared, it raises nothing.
                Action action = () =>
                {
                    _collection._bulkUpdates.Remove(this);
                    if (_collection._bulkUpdates.Count == 0)
                    {
                        var arg = _collection._lastUpdate;
                        _collection._lastUpdate = null;
                        if (arg != null)
                        {
                            _collection.RaiseCollectionChanged();
                        }
                    }
                };

                // When called off the UI thread, removing the keeper and raising the closing Reset
                // are posted to the dispatcher, so bulk mode lasts until that posted action runs.
                var dispatcher = Application.Current?.Dispatcher;
                if (dispatcher != null && !dispatcher.CheckAccess())
                {
                    dispatcher.BeginInvoke((Action) (() => action()));
                    return;
                }

                action();
            }
        }
    }

    /// <summary>
    /// Helper class for <see cref="NotifyCollection{T}"/>
    /// </summary>
    public class NotifyCollectionItemChangedEventArgs : NotifyCollectionChangedEventArgs
    {
        /// <summary>
        /// The item whose property changed, or null when the whole collection should be treated as
        /// refreshed.
        /// </summary>
        public object ChangedItem { get; }
        public PropertyChangedEventArgs ItemEventArgs { get; }

        /// <summary>
        /// Reset is used as the action because an item-level change fits none of the structural
        /// actions.
        /// </summary>
        public NotifyCollectionItemChangedEventArgs(object changedItem) : base(NotifyCollectionChangedAction.Reset)
        {
            ChangedItem = changedItem;
        }

        public NotifyCollectionItemChangedEventArgs(object changedItem, PropertyChangedEventArgs eventArgs) : base(
            NotifyCollectionChangedAction.Reset)
        {
            ChangedItem = changedItem;
            ItemEventArgs = eventArgs;
        }

        /// <summary>
        /// The remaining constructors forward unchanged to the base ones and leave ChangedItem and
        /// ItemEventArgs null.
        /// </summary>
        public NotifyCollectionItemChangedEventArgs(NotifyCollectionChangedAction action) : base(action)
        {
        }

        public NotifyCollectionItemChangedEventArgs(NotifyCollectionChangedAction action, object changedItem)
            : base(action, changedItem)
        {
        }

        public NotifyCollectionItemChangedEventArgs(NotifyCollectionChangedAction action, object changedItem,
            int index) : base(action, changedItem, index)
        {
        }

        public NotifyCollectionItemChangedEventArgs(NotifyCollectionChangedAction action, IList changedItems)
            : base(action, changedItems)
        {
        }

        public NotifyCollectionItemChangedEventArgs(NotifyCollectionChangedAction action, IList changedItems,
            int startingIndex) : base(action, changedItems, startingIndex)
        {
        }

        public NotifyCollectionItemChangedEventArgs(NotifyCollectionChangedAction action, object newItem, object oldItem)
            : base(action, newItem, oldItem)
        {
        }

        public NotifyCollectionItemChangedEventArgs(NotifyCollectionChangedAction action, object newItem, object oldItem,
            int index) : base(action, newItem, oldItem, index)
        {
        }

        public NotifyCollectionItemChangedEventArgs(NotifyCollectionChangedAction action, IList newItems,
            IList oldItems) : base(action, newItems, oldItems)
        {
        }

        public NotifyCollectionItemChangedEventArgs(NotifyCollectionChangedAction action, IList newItems, IList oldItems,
            int startingIndex) : base(action, newItems, oldItems, startingIndex)
        {
        }

        public NotifyCollectionItemChangedEventArgs(NotifyCollectionChangedAction action, object changedItem, int index,
            int oldIndex) : base(action, changedItem, index, oldIndex)
        {
        }

        public NotifyCollectionItemChangedEventArgs(NotifyCollectionChangedAction action, IList changedItems, int index,
            int oldIndex) : base(action, changedItems, index, oldIndex)
        {
        }
    }
}
