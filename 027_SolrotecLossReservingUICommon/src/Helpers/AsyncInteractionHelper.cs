/*
 * Turns Prism's callback-based InteractionRequest into an awaitable call by running Raise on the
 * caller's synchronization context and returning what the callback produced.
 */
using System.Threading;
using System.Threading.Tasks;

using Prism.Interactivity.InteractionRequest;

namespace Solrotec.LossReserving.UI.Common.Helpers
{
    public static class AsyncInteractionHelper
    {
        public static async Task<T> RaiseAsync<T>(this InteractionRequest<T> request, T context) where T : Notification
        {
            // If the callback never runs, the caller gets its own context back.
            T result = context;

            // FromCurrentSynchronizationContext needs a current context, such as the UI thread's.
            // The task ends when Raise returns, so only a callback that runs before then changes
            // the result.
            await Task.Factory.StartNew(() =>
            {
                request.Raise(context, r => { result = r; });
            }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.FromCurrentSynchronizationContext());

            return result;
        }
    }
}
