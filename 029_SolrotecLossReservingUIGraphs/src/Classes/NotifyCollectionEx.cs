using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Solrotec.LossReserving.UI.Graphs.Classes
{
  /// <summary>
  /// Provides a set of static methods for subscribing to <see cref="INotifyCollectionChanged"/> objects.
  /// </summary>
  public static class NotifyCollectionEx
  {
    public static void AddChecked<T>(this ObservableCollection<T> self, T item)
    {
      if (item != null)
        self.Add(item);
    }

    /// <summary>
    /// Adds the items one by one, in order; a NotifyCollection in a bulk update reports them once.
    /// </summary>
    public static void AddRange<T>(this ObservableCollection<T> self, IEnumerable<T> items)
    {
      foreach (var item in items)
        self.Add(item);
    }

    /// <summary>
    /// Returns an observable sequence that notifies of <see cref="INotifyCollectionChanged"/> subscribers.
    /// </summary>
    public static IObservable<EventPattern<NotifyCollectionChangedEventArgs>> CollectionChangedObservable<T>(this T self)
      where T : INotifyCollectionChanged
    {
      // Each subscription attaches its own handler and detaches it when disposed.
      return Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
        handler => self.CollectionChanged += handler,
        handler => self.CollectionChanged -= handler);
    }

    /// <summary>
    /// Call subscriber when collection elements are added.
    /// </summary>
    public static IDisposable WhenItemsAdded<T>(this ObservableCollection<T> self, Action<ObservableCollection<T>, IList> subscriber)
    {
      return self
          .CollectionChangedObservable()
          .Where(a => a.EventArgs.Action == NotifyCollectionChangedAction.Add)
          .Subscribe(e => subscriber(self, e.EventArgs.NewItems));
    }

    /// <summary>
    /// Call subscriber when collection elements are removed.
    /// </summary>
    public static IDisposable WhenItemsRemoved<T>(this ObservableCollection<T> self, Action<ObservableCollection<T>, IList> subscriber)
    {
      return self
          .CollectionChangedObservable()
          .Where(a => a.EventArgs.Action == NotifyCollectionChangedAction.Remove)
          .Subscribe(e => subscriber(self, e.EventArgs.OldItems));
    }

    /// <summary>
    /// Call subscriber when collection is flushed.
    /// </summary>
    public static IDisposable WhenReset<T>(this ObservableCollection<T> self, Action<ObservableCollection<T>> subscriber)
    {
      return self
          .CollectionChangedObservable()
          .Where(a => a.EventArgs.Action == NotifyCollectionChangedAction.Reset)
          .Subscribe(e => subscriber(self));
    }

    /// <summary>
    /// Call subscriber when collection has changed.
    /// </summary>
    public static IDisposable WhenCollectionChanged<T>(this T self, Action<T> subscriber)
      where T : INotifyCollectionChanged
    {
      return self
          .CollectionChangedObservable()
          .Subscribe(_ => subscriber(self));
    }

    /// <summary>
    /// Call subscriber when collection elements are replaced.
    /// </summary>
    public static IDisposable WhenReplace<T>(this ObservableCollection<T> self, Action<ObservableCollection<T>, IList, IList> subscriber)
    {
      return self
          .CollectionChangedObservable()
          .Where(a => a.EventArgs.Action == NotifyCollectionChangedAction.Replace)
          .Subscribe(e => subscriber(self, e.EventArgs.OldItems, e.EventArgs.NewItems));
    }
  }
}
