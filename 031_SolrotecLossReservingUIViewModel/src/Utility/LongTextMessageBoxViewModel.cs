using Solrotec.LossReserving.UI.Infrastructure;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel.Utility
{
    /// <summary>
    /// View model for a dialog showing a message with potentially long text.
    /// The view to the dialog will generally use vertical scrollbar to show the text.
    /// </summary>
    internal class LongTextMessageBoxViewModel : DialogViewModel
    {
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// Registered under the name "MessageProperty" and not "Message", so anything that looks
        /// this property up by name has to use "MessageProperty".
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
            "MessageProperty",
            typeof(string),
            typeof(LongTextMessageBoxViewModel),
            new PropertyMetadata(null));
    }
}
