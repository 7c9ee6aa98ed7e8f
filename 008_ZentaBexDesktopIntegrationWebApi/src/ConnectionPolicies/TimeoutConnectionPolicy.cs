/*
 * Wraps a command in a Polly timeout policy whose limit is given in seconds and defaults to 30.
 */
using System;
using System.Threading.Tasks;
using Polly;
using Polly.Timeout;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.ConnectionPolicies
{
    public class TimeoutConnectionPolicy : IConnectionPolicy
    {
        private readonly ILogger _logger;

        public TimeoutConnectionPolicy(int timeout = 30, Func<Context, TimeSpan, Task, Task> onTimeoutAsync = null)
        {
            Timeout = timeout;
            OnTimeoutAsync = onTimeoutAsync;
            Policy = BuildTimeoutPolicy();
        }

        public int Timeout { get; }

        public IAsyncPolicy Policy { get; }

        protected Func<Context, TimeSpan, Task, Task> OnTimeoutAsync;

        protected IAsyncPolicy BuildTimeoutPolicy()
        {
            // The optimistic strategy only cancels the token passed to the command, so the client
            // call must honour that token. When OnTimeoutAsync is null, a completed task is used
            // instead.
            return Polly.Policy
                .TimeoutAsync(TimeSpan.FromSeconds(Timeout), TimeoutStrategy.Optimistic,
                    (context, timespan, task) => OnTimeoutAsync?.Invoke(context, timespan, task) ?? Task.CompletedTask);
        }
    }
}
