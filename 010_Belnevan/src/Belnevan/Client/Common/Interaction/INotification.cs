/*
 * Exposes a settable ICustomNotification attached to a notification.
 */
namespace Belnevan.Client.Common.Interaction
{
    public interface INotification
    {
        ICustomNotification CustomNotification { get; set; }
    }
}
