using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// The status line of the shell, which shows the status of the task manager's current task.
    /// </summary>
    public static class StatusBarHandler
    {
        /// <summary>
        /// Clears the status text of the current task. Automation runs have no status line.
        /// </summary>
        public static void ResetStatus()
        {
            if (ObjectManager.isFromAutomation)
            {
                return;
            }

            var task = Global.TaskManager.CurrentTask;
            if (task != null)
            {
                task.Status = string.Empty;
            }
        }
    }
}
