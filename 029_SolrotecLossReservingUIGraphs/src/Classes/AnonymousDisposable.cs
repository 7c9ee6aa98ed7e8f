using System;
using System.Threading;

namespace Solrotec.LossReserving.UI.Graphs.Classes
{
    /// <summary>
    /// Provides a set of static methods for creating <see cref="AnonymousDisposable"/>.
    /// </summary>
    public static class Disposable
    {
        /// <summary>
        /// Shared instance with an empty action; disposing it swaps in null, so IsDisposed on it
        /// reports true from then on.
        /// </summary>
        private static readonly AnonymousDisposable DefaultDisposable = new AnonymousDisposable(() => { }, null);

        /// <summary>
        /// Gets the disposable that does nothing when disposed.
        /// </summary>
        public static IDisposable Empty => DefaultDisposable;

        /// <summary>
        /// Creates a disposable object that invokes the specified action when disposed.
        /// </summary>
        /// <param name="dispose">
        /// Action to run during the first call to <see cref="IDisposable.Dispose"/>.
        /// The action is guaranteed to be run at most once.
        /// </param>
        /// <param name="owner">
        /// Object owning the disposable.
        /// Useful for later searching of this <see cref="IDisposable"/> (see <see cref="NotifiableBase.DisposeByOwner"/>).
        /// Optional parameter, may be null.
        /// </param>
        /// <returns>
        /// The disposable object that runs the given action upon disposal.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="dispose"/> is null.
        /// </exception>
        public static AnonymousDisposable Create(Action dispose, object owner = null)
        {
            if (dispose == null)
                throw new ArgumentNullException(nameof(dispose));

            return new AnonymousDisposable(dispose, owner);
        }
    }

    /// <summary>
    /// Object that executes an action when disposed.
    /// </summary>
    public sealed class AnonymousDisposable : IOwnedDisposable
    {
        /// <summary>
        /// The owner of the disposable.
        /// </summary>
        public object Owner { get; }

        /// <summary>
        /// Volatile so that IsDisposed on another thread sees the null written by Dispose.
        /// </summary>
        private volatile Action _dispose;


        /// <summary>
        /// Indicates whether this instance has been disposed.
        /// </summary>
        public bool IsDisposed
        {
            get { return _dispose == null; }
        }

        /// <summary>
        /// Constructs a new disposable with the given action used for disposal.
        /// </summary>
        /// <param name="dispose">
        /// Disposal action which will be run upon calling Dispose.
        /// </param>
        /// <param name="owner">
        /// Owner of the disposable.
        /// Useful for later searching. Optional parameter, may be null.
        /// </param>
        public AnonymousDisposable(Action dispose, object owner)
        {
            _dispose = dispose;
            Owner = owner;
        }

        /// <summary>
        /// Calls the disposal action if and only if the current instance hasn't been disposed yet.
        /// </summary>
        public void Dispose()
        {
            // The atomic swap lets only the first of several concurrent Dispose calls get the
            // action, so it runs at most once.
            var action = Interlocked.Exchange(ref _dispose, null);
            action?.Invoke();
        }
    }
}
