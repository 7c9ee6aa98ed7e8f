/*
 * Extension helpers that let plain lambdas run on a WPF Dispatcher, either queued or
 * synchronously, with Retrieve handing back a function's result.
 */
using System;
using System.Windows.Threading;

namespace Solrotec.LossReserving.UI.Common
{
    public static class DispatcherExtension
    {
        public static DispatcherOperation BeginInvoke(this Dispatcher dispatcher, Action action)
        {
            // The cast to Delegate makes the call resolve to the dispatcher's own Delegate-taking
            // overload.
            return dispatcher.BeginInvoke((Delegate)action);
        }

        public static void Invoke(this Dispatcher dispatcher, Action action)
        {
            dispatcher.Invoke(action);
        }

        public static T Retrieve<T>(this Dispatcher dispatcher, Func<T> func)
        {
            T retval = default(T);

            // Invoke blocks until the lambda has run on the dispatcher's thread, so the captured
            // retval holds func's result by the time it is returned.
            dispatcher.Invoke(new Action(() =>{
                retval = func();
            }));

            return retval;
        }
    }
}
