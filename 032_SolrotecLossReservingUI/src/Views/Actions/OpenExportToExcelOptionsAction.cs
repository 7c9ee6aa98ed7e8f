/*
 * Shows the export-to-Excel options window modally over the view model carried in the
 * Confirmation's content, then sets Confirmed from the dialog result before calling back.
 */
using Prism.Interactivity.InteractionRequest;
using Solrotec.LossReserving.UI.ViewModel.Export;
using System.Windows;
using System.Windows.Interactivity;

namespace Solrotec.LossReserving.UI.Views.Actions
{
    public class OpenExportToExcelOptionsAction : TriggerAction<FrameworkElement>
    {
        protected override void Invoke(object parameter)
        {
            var args = (InteractionRequestedEventArgs)parameter;
            var confirmation = (Confirmation)args.Context;
            ExportToExcelOptionsWindow options = new ExportToExcelOptionsWindow((ExportToExcelOptionsViewModel)confirmation.Content);
            // A dialog closed without a result (null) counts as not confirmed.
            confirmation.Confirmed = options.ShowDialog().GetValueOrDefault();
            args.Callback();
        }
    }
}
