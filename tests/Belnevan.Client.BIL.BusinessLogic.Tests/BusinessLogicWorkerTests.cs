using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Belnevan.Client.BIL.BusinessLogic.Tests
{
    /// <summary>The request workers a BusinessLogic starts in its constructor.</summary>
    public class BusinessLogicWorkerTests
    {
        [Fact]
        public void EveryWorkerKeepsRunningWhenIdlePoolThreadsStartItAtOnce()
        {
            // A worker reports to the context it was started on, and the test's context would
            // wait for the singleton's workers, which never end.
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            // With threads enough in the pool, idle ones pick a worker up as soon as it is started.
            ThreadPool.GetMinThreads(out var minWorkers, out var minPorts);
            ThreadPool.SetMinThreads(200, minPorts);
            try
            {
                var threadList = typeof(BusinessLogic).GetField("ThreadList", BindingFlags.NonPublic | BindingFlags.Instance);
                var stopped = 0;
                for (int n = 0; n < 10; n++)
                {
                    var warm = new CountdownEvent(64);
                    for (int k = 0; k < 64; k++)
                        ThreadPool.QueueUserWorkItem(_ => { Thread.Sleep(20); warm.Signal(); });
                    warm.Wait();

                    var workers = (List<BackgroundWorker>)threadList.GetValue(new BusinessLogic());
                    Thread.Sleep(30);
                    stopped += workers.Count(w => !w.IsBusy);

                    workers.ForEach(w => w.CancelAsync());
                    SpinWait.SpinUntil(() => workers.All(w => !w.IsBusy), 3000);
                }
                Assert.Equal(0, stopped);
            }
            finally
            {
                ThreadPool.SetMinThreads(minWorkers, minPorts);
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }
    }
}
