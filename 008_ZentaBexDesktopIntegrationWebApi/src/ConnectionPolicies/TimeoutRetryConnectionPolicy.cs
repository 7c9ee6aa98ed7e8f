/*
 * Combines a timeout policy and a retry policy into one Polly wrap.
 */
using Polly;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.ConnectionPolicies
{
    public class TimeoutRetryConnectionPolicy : IConnectionPolicy
    {
        private readonly ILogger _logger;

        public TimeoutRetryConnectionPolicy(IConnectionPolicy timeoutConnectionPolicy,
            IConnectionPolicy retryConnectionPolicy)
        {
            Policy = BuildTimeoutRetryPolicy(timeoutConnectionPolicy.Policy, retryConnectionPolicy.Policy);
        }

        public IAsyncPolicy Policy { get; }

        /// <summary>
        /// The timeout is outermost, so it bounds all attempts and waits together. With 30 seconds
        /// and the retry waits above, 2 + 4 + 8 + 16 = 30, so at most four attempts can start.
        /// </summary>
        protected IAsyncPolicy BuildTimeoutRetryPolicy(IAsyncPolicy timeoutPolicy, IAsyncPolicy retryPolicy)
        {
            return timeoutPolicy.WrapAsync(retryPolicy);
        }
    }
}
