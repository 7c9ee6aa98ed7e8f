/*
 * Exposes the settable name of a custom child window.
 */
namespace Belnevan.Client.Common.Interaction
{
    public interface ICustomNotification
    {
        string CustomChildWindow { get; set; }
    }
}
