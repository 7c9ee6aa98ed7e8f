/*
 * Passes an error raised through a Prism interaction request to the shared error handler, using
 * the notification's title and its content as the exception.
 */
using Prism.Interactivity.InteractionRequest;
using Belnevan.Client.Common;
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace Solrotec.LossReserving.UI.Views.Actions
{
    public class ErrorHandlerAction : TriggerAction<FrameworkElement>
    {
        protected override void Invoke(object parameter)
        {
            var args = (InteractionRequestedEventArgs)parameter;
            // Content that is not an Exception reaches Report as null; the cast above throws if
            // the parameter is not interaction-request arguments.
            ErrorHandler.Report(args.Context.Title, args.Context.Content as Exception);
        }
    }
}
