/*
 * Base for the Web API commands. It keeps the logger and client from the constructor and exposes
 * them to subclasses, which implement Execute. ExecuteWithPolicy runs that same Execute inside the
 * Polly policy of an IConnectionPolicy.
 */
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.WebApi.Sdk.ConnectionPolicies;
using Polly;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public abstract class ZentaBexWebApiCommand<TResult> : IZentaBexWebApiCommand<TResult>
    {
        private readonly ILogger _logger;
        private readonly IZentaBexWebApiClient _zentaBexWebApiClient;

        protected ZentaBexWebApiCommand(ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            _logger = logger;
            _zentaBexWebApiClient = zentaBexWebApiClient;
        }

        protected IZentaBexWebApiClient ZentaBexWebApiClient => _zentaBexWebApiClient;
        protected ILogger Logger => _logger;

        public abstract Task<TResult> Execute(CancellationToken cts = default);

        /// <summary>
        /// Execute is passed as a delegate, so the policy calls it once per attempt with its own
        /// cancellation token, which lets a timeout cancel the client call.
        /// </summary>
        public async Task<TResult> ExecuteWithPolicy(IConnectionPolicy policy,
            CancellationToken cts = default)
        {
            return await policy.Policy.ExecuteAsync(Execute, cts);
        }
    }
}
