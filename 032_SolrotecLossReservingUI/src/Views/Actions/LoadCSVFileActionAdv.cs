/*
 * Opens the import-from-file window without blocking. The interaction request is neither confirmed
 * nor called back, so the requester gets no result from it.
 */
using System.Windows;
using System.Windows.Interactivity;
using Prism.Interactivity.InteractionRequest;

namespace Solrotec.LossReserving.UI.Views.Actions
{
    public class LoadCSVFileActionAdv : TriggerAction<FrameworkElement>
    {
        protected override void Invoke(object parameter)
        {
            var interaction = (InteractionRequestedEventArgs) parameter;

            var importWindow = new ImportDataFromFileView();
            importWindow.Show();
        }
    }
}
