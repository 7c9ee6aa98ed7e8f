/*
 * Holds the custom child window name given at construction; the property stays settable afterward.
 */
namespace Belnevan.Client.Common.Interaction
{
    public class CustomNotification : ICustomNotification
    {
        public CustomNotification(string customChildWindow)
        {
            this.CustomChildWindow = customChildWindow;
        }
		
        public string CustomChildWindow { get; set; }
    }
}
