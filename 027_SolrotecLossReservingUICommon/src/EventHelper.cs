using System;
using System.Windows.Threading;
using System.Threading;
using System.ComponentModel;

namespace Solrotec.LossReserving.UI.Common
{
    public static class EventHelper
    {
        /// <summary>
        /// Null arguments become EventArgs.Empty so that handlers never receive null.
        /// </summary>
        public static void FireEvent(this EventHandler handler, object sender, EventArgs e = null)
        {
            if (handler == null)
                return;

            if(e == null)
                e = EventArgs.Empty;

            FireEvent<EventArgs>(new EventHandler<EventArgs>(handler), sender, e);
        }

        public static void FireEvent<T>(this EventHandler<T> handler, object sender, T e) where T : EventArgs
        {
            if(handler == null)
                return;

            // Raised asynchronously on the calling thread's dispatcher when it has one (otherwise
            // synchronously), not on the UI thread unless called from it, so the arguments must
            // stay valid until it runs.
            var dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            if(dispatcher == null)
            {
                handler(sender, e);
                return;
            }

            dispatcher.BeginInvoke(new Action(() => {
                handler(sender, e);
            }));
        }

        /// <summary>
        /// An empty property name conventionally signals that all properties have changed.
        /// </summary>
        public static void FireEvent(this PropertyChangedEventHandler handler, object sender, string propertyName = "")
        {
            if(handler == null)
                return;

            FireEvent<PropertyChangedEventArgs>(new EventHandler<PropertyChangedEventArgs>(handler), sender, new PropertyChangedEventArgs(propertyName));
        }
    }
}
