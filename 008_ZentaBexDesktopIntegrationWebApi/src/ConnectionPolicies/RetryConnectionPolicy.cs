/*
 * Builds a Polly retry policy that reruns a command when the Web API answers with a transient HTTP
 * status. Only an ApiException whose status is in the list is retried. Any other exception passes
 * straight through on the first failure.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Polly;
using Refit;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.ConnectionPolicies
{
    public class RetryConnectionPolicy : IConnectionPolicy
    {
        private readonly ILogger _logger;

        private readonly HttpStatusCode[] _httpStatusCodesWorthRetrying =
        {
            HttpStatusCode.RequestTimeout, // 408
            (HttpStatusCode) TooManyRequests, // 429
            HttpStatusCode.InternalServerError, // 500
            HttpStatusCode.BadGateway, // 502
            HttpStatusCode.ServiceUnavailable, // 503
            HttpStatusCode.GatewayTimeout // 504
        };

        protected Func<Exception, TimeSpan, int, Context, Task> OnRetryAsync;

        /// <summary>
        /// As a const, this value can be used by the array initializer above even though it is
        /// declared after it.
        /// </summary>
        private const int TooManyRequests = 429;

        public RetryConnectionPolicy(
            Func<Exception, TimeSpan, int, Context, Task> onRetryAsync = null)
        {
            OnRetryAsync = onRetryAsync;
            Policy = BuildRetryPolicy();
        }

        public IAsyncPolicy Policy { get; }

        /// <summary>
        /// Retries up to 5 times after the first attempt and waits 2^n seconds before retry n, that
        /// is 2, 4, 8, 16 and 32 seconds. That adds up to 62 seconds of waiting if every attempt
        /// fails, after which the last exception is thrown.
        /// </summary>
        protected IAsyncPolicy BuildRetryPolicy()
        {
            // set up the retry policy to handle some common web cases and those determined above
            // (i.e. TooManyRequests, ServiceUnavailable etc.)
            return Polly.Policy
                .Handle<ApiException>(e => _httpStatusCodesWorthRetrying.Contains(e.StatusCode))
                .WaitAndRetryAsync(
                    5,
                    retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)),
                    (exception, timespan, retryCount, context) =>
                    {
                    });
        }
    }
}
