/*
 * Runs the worker's main loop: pull a request, resolve its handler, run it on the thread pool, and
 * keep the source informed until it finishes. The loop ends only when the source returns null and
 * reports Completed; otherwise a null request just leads to another poll.
 */
using Solrotec.LossReserving.ML.Interface;
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.MIL.Services;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Solrotec.LossReserving.ML.Worker
{
    internal class Processor
    {
        private readonly IOperationRequestSource _channel;
        private readonly IOperationRouter _router;
        private readonly TimeSpan timeout = TimeSpan.FromSeconds(30);

        public Processor(IOperationRequestSource channel, IOperationRouter router)
        {
            _channel = channel;
            _router = router;
        }

        public async Task Run()
        {
            while (true)
            {
                var req = _channel.GetNextRequest();
                if (req == null)
                {
                    if (_channel.Completed) return;
                    continue;
                }

                var handler = _router.GetHandler(req);
                if (handler == null)
                {
                    // An unresolved operation is failed after a 4-second pause, and the loop moves
                    // on to the next request.
                    await Task.Delay(TimeSpan.FromSeconds(4));
                    req.Fail("Unknown operation");
                    continue;
                }

                var progress = new OperationProgress<int>();

                var task = Task.Run(() => handler(req.Parameters, req.Response, req.Progress));
                var tasks = new[] { task };
                var tick = 0;

                // Every 30 seconds send a message on to the channel to let the scheduler know we are still working
                while (!task.IsCompleted)
                {
                    try
                    {
                        // Each wait ends after at most 30 seconds or on completion, and a tick is
                        // sent if it ended without an exception. A 75-second job therefore sends
                        // ticks 0, 1 and 2. A faulted task makes WaitAll throw; that is swallowed,
                        // no tick is sent, and the loop exits on IsCompleted.
                        Task.WaitAll(tasks, timeout);
                        req.ReportProgress(tick++, "Working");
                    }
                    catch { }
                }

                if (task.IsFaulted)
                {
                    req.Fail(CreateErrorResult(task.Exception));
                }

                req.Complete();
            }
        }

        private string CreateErrorResult(AggregateException ex)
        {
            // Only the first inner exception's message is sent; the aggregate itself is used when
            // there are none.
            var exception = ex.InnerExceptions.FirstOrDefault() ?? ex;
            return exception.Message;
        }
    }
}
