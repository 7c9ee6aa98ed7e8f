/*
 * Exposes a Polly async policy, which commands' ExecuteWithPolicy receives.
 */
namespace ZentaBex.DesktopIntegration.WebApi.Sdk.ConnectionPolicies
{
    using Polly;

    public interface IConnectionPolicy
    {
        IAsyncPolicy Policy { get; }
    }
}
