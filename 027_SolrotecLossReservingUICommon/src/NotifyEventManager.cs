using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Calls an action on a listener whenever a source raises PropertyChanged. The source keeps
    /// the listener alive only when it is attached strongly; a weakly attached listener that has
    /// been collected is dropped. The subscriptions of a source are kept beside it, so they do
    /// not keep the source alive either.
    /// </summary>
    public static class NotifyEventManager
    {
        private static readonly ConditionalWeakTable<INotifyPropertyChanged, Subscriptions> _table =
            new ConditionalWeakTable<INotifyPropertyChanged, Subscriptions>();

        /// <summary>
        /// A null source is ignored. With <paramref name="weak"/> the source holds the listener by
        /// a weak reference, otherwise until Detach or DetachAll.
        /// </summary>
        public static void Attach<TListener>(INotifyPropertyChanged source, TListener listener, Action<TListener> action, bool weak)
            where TListener : class
        {
            if (source == null)
                return;
            if (listener == null)
                throw new ArgumentNullException(nameof(listener));
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            var subscriptions = _table.GetValue(source, s =>
            {
                var created = new Subscriptions();
                s.PropertyChanged += created.OnPropertyChanged;
                return created;
            });
            subscriptions.Add(new Subscription(listener, o => action((TListener)o), weak));
        }

        /// <summary>
        /// Removes every action attached to <paramref name="source"/> for <paramref name="listener"/>.
        /// </summary>
        public static void Detach(INotifyPropertyChanged source, object listener)
        {
            Subscriptions subscriptions;
            if (source != null && _table.TryGetValue(source, out subscriptions))
                subscriptions.Remove(listener);
        }

        /// <summary>
        /// Removes every action attached to <paramref name="source"/>.
        /// </summary>
        public static void DetachAll(INotifyPropertyChanged source)
        {
            Subscriptions subscriptions;
            if (source != null && _table.TryGetValue(source, out subscriptions))
                subscriptions.Remove(null);
        }

        /// <summary>
        /// Keeps each weakly attached action alive exactly as long as its listener, so an action
        /// that captures the listener does not keep it alive from the source.
        /// </summary>
        private static readonly ConditionalWeakTable<object, List<Action<object>>> _weakActions =
            new ConditionalWeakTable<object, List<Action<object>>>();

        private class Subscription
        {
            private readonly WeakReference _weakListener;
            private readonly WeakReference _weakAction;
            private readonly object _strongListener;
            private readonly Action<object> _strongAction;

            public Subscription(object listener, Action<object> action, bool weak)
            {
                if (weak)
                {
                    _weakListener = new WeakReference(listener);
                    _weakAction = new WeakReference(action);
                    var actions = _weakActions.GetOrCreateValue(listener);
                    lock (actions)
                        actions.Add(action);
                }
                else
                {
                    _strongListener = listener;
                    _strongAction = action;
                }
            }

            public Action<object> Action
            {
                get { return _weakAction != null ? (Action<object>)_weakAction.Target : _strongAction; }
            }

            public object Listener
            {
                get { return _weakListener != null ? _weakListener.Target : _strongListener; }
            }

            /// <summary>
            /// Lets a weakly attached action go once it is detached.
            /// </summary>
            public void Release()
            {
                List<Action<object>> actions;
                object listener = Listener;
                var action = Action;
                if (_weakListener != null && listener != null && _weakActions.TryGetValue(listener, out actions))
                {
                    lock (actions)
                        actions.Remove(action);
                }
            }
        }

        private class Subscriptions
        {
            private readonly List<Subscription> _items = new List<Subscription>();

            public void Add(Subscription subscription)
            {
                lock (_items)
                    _items.Add(subscription);
            }

            /// <summary>
            /// Removes the subscriptions of <paramref name="listener"/>, or all of them for null,
            /// together with those whose listener was collected.
            /// </summary>
            public void Remove(object listener)
            {
                lock (_items)
                {
                    foreach (var removed in _items.Where(s => listener == null || ReferenceEquals(s.Listener, listener)))
                        removed.Release();
                    _items.RemoveAll(s => listener == null || s.Listener == null || ReferenceEquals(s.Listener, listener));
                }
            }

            public void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                List<KeyValuePair<object, Action<object>>> calls;
                lock (_items)
                {
                    _items.RemoveAll(s => s.Listener == null);
                    calls = _items.Select(s => new KeyValuePair<object, Action<object>>(s.Listener, s.Action)).ToList();
                }
                foreach (var call in calls)
                {
                    if (call.Key != null && call.Value != null)
                        call.Value(call.Key);
                }
            }
        }
    }
}
