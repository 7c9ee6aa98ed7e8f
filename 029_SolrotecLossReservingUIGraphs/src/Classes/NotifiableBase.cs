using System;
using System.Collections.Generic;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.Graphs.Classes
{
  /// <summary>
  /// Provides a base for <see cref="IDisposable"/> objects with <see cref="INotifyPropertyChanged"/> facilities.
  /// </summary>
  /// <remarks>
  /// All remaining subscriptions are disposed when this object is disposed.
  /// </remarks>
  public class NotifiableBase : BindableBase, IDisposable
  {
    private const int DisposablesCount = 4;

    /// <summary>
    /// Subscriptions added here are disposed together when the object is disposed.
    /// </summary>
    protected List<IDisposable> Anchors { get; } = new List<IDisposable>(capacity: DisposablesCount);

    private bool _disposing;

    /// <summary>
    /// Indicates whether Dispose() has been called on this object.
    /// </summary>
    protected bool IsDisposing => _disposing;

    /// <summary>
    /// Disposes passed disposables and removes them from collection.
    /// </summary>
    public void DisposeWhen(IList<IDisposable> disposing)
    {
      // Each item is disposed even when Anchors does not contain it.
      DisposeAll(disposing);
    }

    /// <summary>
    /// Disposes disposables if they are chosen by predicate.
    /// </summary>
    public void DisposeWhen(Func<IDisposable, bool> predicate)
    {
        // Walking backwards keeps the remaining indices valid as items are removed; the bounds
        // check covers a dispose action that itself removed anchors.
        for (var i = Anchors.Count - 1; i >= 0; --i)
        {
            if (i >= Anchors.Count) continue;

            var anchor = Anchors[i];
            if (predicate(anchor))
            {
                anchor.Dispose();
                // Disposal happens before removal, so a throwing dispose leaves the anchor in the
                // list.
                Anchors.Remove(anchor);
            }
        }
    }

    /// <summary>
    /// Disposes owned disposables and removes them from collection.
    /// </summary>
    public void DisposeByOwner(object owner)
    {
      // Only IOwnedDisposable entries can match; the owner is compared by reference, and a null
      // owner matches every anchor created without an owner.
      for (var i = Anchors.Count - 1; i >= 0; --i)
      {
        if (i >= Anchors.Count) continue;

        var anchor = Anchors[i] as IOwnedDisposable;
        if (anchor != null && anchor.Owner == owner)
        {
          anchor.Dispose();
          Anchors.Remove(anchor);
        }
      }
    }

    private void DisposeAll(IList<IDisposable> disposing)
    {
      for (int i = 0, count = disposing.Count; i < count; ++i)
      {
        var toDispose = disposing[i];
        toDispose.Dispose();
        Anchors.Remove(toDispose);
      }
    }

    public void Dispose()
    {
      // Set before the anchors are disposed, so dispose actions can detect teardown through
      // IsDisposing.
      _disposing = true;
      DisposeWhen(_ => true);
    }

  }
}
