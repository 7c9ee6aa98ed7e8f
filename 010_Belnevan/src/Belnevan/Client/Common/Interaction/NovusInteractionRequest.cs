/*
 * Raises an interaction request on the dispatcher thread of the thread that created the object,
 * blocking callers on other threads until the handlers have run.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace Belnevan.Client.Common.Interaction
{
    public class NovusInteractionRequest<T> : INovusInteractionRequest where T : class
    {
        public event EventHandler<NovusInteractionRequestedEventArgs> Raised;

        Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        object _synch = new object();

        void Raise(T context)
        {
            if (this.Raised != null)
                this.Raised(this, new NovusInteractionRequestedEventArgs(context));
        }

        public void NovusRaise(T notification)
        {
            // On the owning thread the handlers run directly, because queuing and waiting here
            // would deadlock the dispatcher.
            if (Thread.CurrentThread == _dispatcher.Thread)
            {
                Raise(notification);
                return;
            }

            lock (_synch)
            {
                bool done = false;
                _dispatcher.BeginInvoke(new Action(() =>
                {
                    lock (_synch)
                    {
                        try
                        {
                            Raise(notification);
                        }
                        finally
                        {
                            // Set in finally so the waiting caller wakes even if a handler throws.
                            done = true;
                            Monitor.PulseAll(_synch);
                        }
                    }
                }));

                // Monitor.Wait releases _synch, which lets the queued action take the lock, run
                // Raise and pulse.
                while (!done)
                    Monitor.Wait(_synch);
            }
        }

        /// <summary>
        /// The callback runs on the calling thread, only after the handlers have finished.
        /// </summary>
        public void NovusRaise(T notification, Action<T> callback)
        {
            NovusRaise(notification);

            if (callback != null)
                callback(notification);
        }
    }
}
