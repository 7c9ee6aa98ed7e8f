/*
 * Exposes a NovusInteractionRequest whose raised contexts are typed as object.
 */
namespace Belnevan.Client.Common.Interaction
{
    public interface IInteractionService
    {
        NovusInteractionRequest<object> NovusInteractionRequest { get; }
    }
}
