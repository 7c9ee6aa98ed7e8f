using Solrotec.LossReserving.Services;
using CommonServiceLocator;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel.Helper
{
    public static class TaskHelper
    {
        /// <summary>
        /// Sets up an ITask to be run on a non-UI thread, and optionally pop up an indefinite progress bar while doing so.
        /// </summary>
        /// <param name="taskManager">the taskManager to create a new task off off</param>
        /// <returns>the prepared task</returns>
        public static ITask CreateNewTask(ITaskManager taskManager)
        {
            // create the thread on which the dialog shall run:
            var newTask = taskManager.CreateNewTask(false);

            // toggle display of the dialog box
            if (!ObjectManager.isFromAutomation)
            {
                // The wait dialog is shown only outside automation, so scripted runs never wait on
                // a UI. The first delegate creates the dialog and the second disposes it.
                newTask.SetAsync(
                       () =>
                       {
                           // The dialog service is resolved inside the delegate, so the lookup
                           // happens when the delegate runs, not when the task is created.
                           IDialogService dialogService = ServiceLocator.Current.GetInstance<IDialogService>();
                           return dialogService.ThreadedWaitDialog();
                       },
                       d => d.Dispose(),
                       false);
            }
            return newTask;
        }
    }
}
