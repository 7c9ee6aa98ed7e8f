/*
 * Asks for a limit value in a modal dialog and returns it through a Confirmation request. Content
 * is overwritten with the dialog's limit even when the user cancels, so callers must check
 * Confirmed before using it.
 */
using Prism.Interactivity.InteractionRequest;
using CommonServiceLocator;
using Microsoft.Win32;
using Solrotec.LossReserving.UI.ViewModel.Interactions;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.Views.Dialogs;
using System.Windows;
using System.Windows.Interactivity;
using Solrotec.LossReserving.UI.Controls;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.Views.Actions
{
    public class GetLimitInputAction : TriggerAction<FrameworkElement>
    {
        protected override void Invoke(object parameter)
        {
            InteractionRequestedEventArgs interaction = (InteractionRequestedEventArgs)parameter;

            var confirmation = (Confirmation)interaction.Context;
            LimitInputDialog dialog = new LimitInputDialog();
            confirmation.Confirmed = dialog.ShowDialog().GetValueOrDefault();
            confirmation.Content = dialog.GetLimitValue();
            // Runs whatever the dialog result was.
            interaction.Callback();
        }


    }
}
