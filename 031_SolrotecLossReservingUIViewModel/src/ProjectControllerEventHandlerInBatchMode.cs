/*
 * Answers a ProjectController's interaction requests without a user, so batch runs never block:
 * notifications are dropped, and confirmations are accepted automatically.
 */
using Prism.Interactivity.InteractionRequest;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class ProjectControllerEventHandlerInBatchMode
    {
        public ProjectControllerEventHandlerInBatchMode(ProjectController controller)
        {
            controller.ReportImportErrorRequest.Raised += Notify;
            controller.ProjectCannotBeSavedNotificationRequest.Raised += Notify;
            controller.DeleteInterimProjectFailedNotificationRequest.Raised += Notify;

            controller.LossOfDataWarningRequest.Raised += ConfirmOk;
            controller.CompressColumnsConfirmationRequest.Raised += ConfirmOk;
            controller.CompressRowsConfirmationRequest.Raised += ConfirmOk;
        }

        private void ConfirmOk(object sender, InteractionRequestedEventArgs e)
        {
            ((Confirmation)e.Context).Confirmed = true;
            // Invoking the callback hands control back to the requester as though OK had been
            // pressed.
            e.Callback();
        }

        /// <summary>
        /// Returns without invoking the callback.
        /// </summary>
        private void Notify(object sender, InteractionRequestedEventArgs e)
        {
        }
    }
}
