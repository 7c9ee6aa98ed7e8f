/*
 * Opens the totals window modally when the trigger fires. The interaction request is neither
 * confirmed nor called back.
 */
using Prism.Interactivity.InteractionRequest;
using Solrotec.LossReserving.UI.ViewModel.Interactions;
using System.Windows;
using System.Windows.Interactivity;

namespace Solrotec.LossReserving.UI.Views.Actions
{
    public class ShowPowerPivotForTotals : TriggerAction<FrameworkElement>
    {
        protected override void Invoke(object parameter)
        {
            InteractionRequestedEventArgs interaction = (InteractionRequestedEventArgs)parameter;

            PowerPivotTotals totals = new PowerPivotTotals();
            totals.ShowDialog();
        }
    }
}
