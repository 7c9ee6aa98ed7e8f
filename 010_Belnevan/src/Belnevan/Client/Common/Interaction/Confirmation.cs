/*
 * Notification variants that record a Confirmed answer; YesNoConfirmation only presets the button
 * captions to Yes and No.
 */
using Belnevan.Client.Common;

namespace Belnevan.Client.Common.Interaction
{
    public class Confirmation : Notification
    {
        public bool Confirmed { get; set; }
        public string CancelButtonText { get; set; }
    }
    public class YesNoConfirmation : Confirmation
    {
        public YesNoConfirmation()
        {
            this.OkButtonText = "Yes";
            this.CancelButtonText = "No";
        }
    }
}
