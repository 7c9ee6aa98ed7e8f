/*
 * Custom-window notification that also records a Confirmed answer through IConfirmation; the
 * window name passes to the base.
 */
using Belnevan.Client.Common;

namespace Belnevan.Client.Common.Interaction
{
    public class CustomConfirmation : CustomNotification, IConfirmation
    {
        public bool Confirmed { get; set; }
        public CustomConfirmation(string customChildWindow) : base(customChildWindow)
        {
        }
    }
}
