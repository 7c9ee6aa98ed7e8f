/*
 * Brackets edits to a lockable model between BeginUpdate and EndUpdate through disposable handles
 * meant for a using block. Lock calls BeginUpdate at once and ends the update on the first
 * Dispose. LazyLock postpones creating and locking the model until Model is first read. On
 * disposal it calls EndUpdate only if the model was created.
 */
using Prirebex.Model.Interface;
using System;

namespace Prirebex.Model
{
  /// <summary>
  /// Uses a 'using' block to lock / unlock a table.
  /// </summary>
  public static class TableUpdateLock
  {
    private sealed class TableUpdateLockImpl : IDisposable
    {
      ILockable _model;

      internal TableUpdateLockImpl(ILockable model)
      {
        _model = model;
      }

      /// <summary>
      /// The flag makes Dispose idempotent, so EndUpdate runs at most once per lock.
      /// </summary>
      bool disposedValue = false;

      public void Dispose()
      {
        if (!disposedValue)
        {
          _model.EndUpdate();
          _model = null;

          disposedValue = true;
        }
      }
    }

    public static IDisposable Lock(this ILockable model)
    {
      if (model == null)
      {
        throw new ArgumentNullException(nameof(model));
      }
      // BeginUpdate runs before the handle exists, so an exception here leaves nothing to dispose.
      model.BeginUpdate();
      return new TableUpdateLockImpl(model);
    }

    private sealed class LazyTableUpdateLockImpl<T> : ILazyLock<T>, IDisposable where T : ILockable
    {
      Lazy<T> _model;

      internal LazyTableUpdateLockImpl(Func<T> createModel)
      {
        // The factory runs and the model locks only on the first read of Model; Lazy's default
        // mode makes that happen once across threads.
        _model = new Lazy<T>(() => CreateAndLock(createModel));
      }

      private T CreateAndLock(Func<T> func)
      {
        var model = func.Invoke();
        // A factory that returns null throws on first access instead of yielding a model that
        // cannot be locked.
        if (model == null)
        {
          throw new InvalidOperationException();
        }
        model.BeginUpdate();
        return model;
      }

      #region ILazyLock<T>

      public T Model => _model.Value;

      #endregion

      #region IDisposable Support

      bool disposedValue = false;

      public void Dispose()
      {
        if (!disposedValue)
        {
          // If Model was never read, nothing was locked, so nothing is ended and the factory never
          // runs.
          if (_model.IsValueCreated)
          {
            _model.Value.EndUpdate();
          }
          _model = null;

          disposedValue = true;
        }
      }

      #endregion
    }

    /// <summary>
    /// Creating the lock does no work beyond checking that the factory is not null.
    /// </summary>
    public static ILazyLock<T> LazyLock<T>(Func<T> createModel) where T:ILockable
    {
      if(createModel == null)
      {
        throw new ArgumentNullException(nameof(createModel));
      }
      return new LazyTableUpdateLockImpl<T>(createModel);
    }
  }
}
