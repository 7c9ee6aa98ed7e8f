/*
 * Exposes a settable Confirmed flag for confirmation-style interactions.
 */
namespace Belnevan.Client.Common.Interaction
{
    public interface IConfirmation
    {
        bool Confirmed { get; set; }
    }
}
