/*
 * Shows a message box for a Prism notification, using the notification's content and title ahead
 * of the action's own Content and Caption. When the request is a Confirmation, an OK or Yes answer
 * confirms it. The callback runs after the box closes.
 */
using Prism.Interactivity.InteractionRequest;
using System.Windows;
using System.Windows.Interactivity;

namespace Solrotec.LossReserving.UI.Views.Actions
{
    public class ShowMessageAction : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// These defaults give an OK-only box with no icon and empty texts, so unset text
        /// properties are never null.
        /// </summary>
        public ShowMessageAction()
        {
            MessageBoxButton = MessageBoxButton.OK;
            MessageBoxImage = MessageBoxImage.None;
            Caption = Content = string.Empty;
        }

        public string Content { get; set; }

        public string Caption { get; set; }

        public MessageBoxButton MessageBoxButton { get; set; }

        public MessageBoxImage MessageBoxImage { get; set; }

        protected override void Invoke(object parameter)
        {
            var args = (InteractionRequestedEventArgs)parameter;

            var confirmation = args.Context as Confirmation;

            // The fallbacks apply only on null: a content whose ToString is empty, or an empty
            // title, still wins over the action's Content and Caption.
            var result = MessageBox.Show(args.Context.Content?.ToString() ?? this.Content,
                                         args.Context.Title ?? this.Caption,
                                         this.MessageBoxButton,
                                         this.MessageBoxImage);

            if (confirmation != null)
            {
                // Cancel, No and None leave Confirmed false.
                confirmation.Confirmed = result == MessageBoxResult.OK || result == MessageBoxResult.Yes;
            }

            args.Callback();
        }
    }
}
