/*
 * Plain data holder for a notice: title text, an arbitrary content object and an OK-button
 * caption.
 */
namespace Belnevan.Client.Common.Interaction
{
    public class Notification
    {
        public string Title
        {
            get;
            set;
        }

        public object Content
        {
            get;
            set;
        }

        public string OkButtonText { get; set; }
    }
}
