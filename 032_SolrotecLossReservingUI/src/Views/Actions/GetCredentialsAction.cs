/*
 * Shows a modal credentials dialog for a Prism interaction request, hosting a CredentialsDialog
 * inside an AriusDialog whose view model receives the notification's Content as Parameters. If the
 * user accepts and the context is an IConfirmation, it is marked confirmed and its Content is
 * replaced with the entered credentials. Failures while building or showing the dialog are
 * reported through ErrorHandler instead of propagating, and the outer finally invokes the
 * request's callback whenever the arguments were obtained.
 */
using Prism.Interactivity.InteractionRequest;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.Dialogs;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Belnevan.Client.Common;
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace Solrotec.LossReserving.UI.Views.Actions
{
    public class GetCredentialsAction: TriggerAction<FrameworkElement>
    {
        protected override void Invoke(object parameter)
        {
            // Declared outside the inner try so the finally block can reach it; it stays null if
            // the cast fails, and then no callback is made.
            InteractionRequestedEventArgs args = null;
            try
            {
                INotification confirmation;
                IConfirmation confirmationRequest;
                AriusDialog dlg;
                CredentialsDialog credentialsDialog;
                try
                {
                    args = (InteractionRequestedEventArgs)parameter;

                    credentialsDialog = new CredentialsDialog();
                    confirmation = args.Context;
                    // A plain INotification yields null here: the dialog is still shown, but
                    // nothing is written back.
                    confirmationRequest = confirmation as IConfirmation;

                    var datacontext = new ConfirmationDialogViewModel
                    {
                        Parameters = confirmation.Content
                    };

                    dlg = new AriusDialog(true)
                    {
                        Content = credentialsDialog,
                        DataContext = datacontext,
                    };

                    // Fall back on static dialog title if none is specified
                    dlg.Title = string.IsNullOrWhiteSpace(confirmation.Title) ? "Please log in" : confirmation.Title;
                    
                    // An owner is set only when the associated element is itself a Window.
                    System.Windows.Window ownerWindow = this.AssociatedObject as Window;
                    if (ownerWindow != null)
                    {
                        dlg.Owner = ownerWindow;
                    }
                    
                    dlg.ResizeMode = ResizeMode.NoResize;
                }
                catch (Exception e)
                {
                    ErrorHandler.Report("Failed to prepare CredentialsDialog", e);
                    // Returning still runs the outer finally, so the callback fires with the
                    // request unconfirmed.
                    return;
                }

                try
                {
                    // Show the dialog
                    var val = dlg.ShowDialog();
                    // ShowDialog returns a nullable bool, so both false and null count as a cancel
                    // and leave the request untouched.
                    if (val == true && confirmationRequest != null)
                    {
                        confirmationRequest.Confirmed = true;
                        // Content is overwritten with whatever GetCredentials returns, replacing
                        // the parameters passed in.
                        confirmation.Content = credentialsDialog.GetCredentials();
                    }
                }
                catch (Exception e)
                {
                    ErrorHandler.Report("Error while showing CredentialsDialog", e);
                }
            } finally{
                if (args != null)
                    args.Callback();
            }
        }
    }
}
