/*
 * Opens the payment pattern settings window modally for the notification's segment and the bound
 * RPID, then marks the notification handled. No callback is invoked.
 */
using Prirebex.ViewModel.Interactions;
using Prism.Interactivity.InteractionRequest;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using System.Windows;
using System.Windows.Interactivity;

namespace Solrotec.LossReserving.UI.Views.Actions
{
    public class OpenPaymentPatternTableAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty RPIDProperty = DependencyProperty.Register(
        nameof(RPID), typeof(int), typeof(OpenPaymentPatternTableAction), new PropertyMetadata(default(int)));

        public int RPID
        {
            get { return (int)GetValue(RPIDProperty); }
            set { SetValue(RPIDProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            SegmentNotification args = (SegmentNotification)((InteractionRequestedEventArgs)parameter).Context;

            // Skips a notification another handler has already marked handled, so the window opens
            // at most once per notification.
            if (args.Handled)
                return;

            var view = new PaymentPatternSettingsWindow(new PaymentPatternSettingsVM(args.Segment, RPID));
            view.ShowDialog();
            args.Handled = true;
        }
    }
}
