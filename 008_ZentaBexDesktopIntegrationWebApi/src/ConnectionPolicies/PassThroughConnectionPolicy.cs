/*
 * Supplies a Polly no-op policy, so ExecuteWithPolicy runs the command once with no retry or
 * timeout handling.
 */
using Polly;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.ConnectionPolicies
{
    public class PassThroughConnectionPolicy : IConnectionPolicy
    {
        public PassThroughConnectionPolicy()
        {
            Policy = BuildNoPolicy();
        }

        public IAsyncPolicy Policy { get; }

        protected IAsyncPolicy BuildNoPolicy()
        {
            return Polly.Policy.NoOpAsync();
        }
    }
}
