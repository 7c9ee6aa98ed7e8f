using System.Windows;

namespace Solrotec.LossReserving.UI.Views.Actions
{
    using System.Windows.Interactivity;

    /// <summary>
    /// This action closes a dialog window.
    /// </summary>
    public class CloseDialogAction : TargetedTriggerAction<Window>
    {
        /// <summary>
        /// Closes the dialog window.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            // Target must resolve to a Window, otherwise Close throws on null.
            this.Target.Close();
        }
    }
}
