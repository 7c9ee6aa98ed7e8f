/*
 * Drives the dialog shown when an enterprise project is closed. It offers four choices: don't
 * save, cancel, save locally, or save and check in. Rather than running anything itself, the
 * dialog leaves in Result the command that matches the user's choice. The two save buttons take
 * their enabled state from the commands passed in.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.ViewModel.Commands;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels
{
    /// <summary>
    /// Provides functionality that allows you to close an enterprise project.
    /// </summary>
    public class CloseEnterpriseProjectViewModel : DialogViewModel
    {
        private readonly DelegateCommandExt saveAndCheckInProjectToDatabaseCommand;
        private readonly DelegateCommandExt saveInterimProjectCommand;

        /// <summary>
        /// Until one of the methods below replaces it, Result holds a command whose handler yields
        /// false.
        /// </summary>
        public DelegateCommandExt Result { get; private set; } = DelegateCommandExt.FromAsyncHandler<bool>(() => Task.FromResult(false), () => true);

        public CloseEnterpriseProjectViewModel(DelegateCommandExt saveAndCheckInProjectToDatabaseCommand, DelegateCommandExt saveInterimProjectCommand)
        {
            this.saveAndCheckInProjectToDatabaseCommand = saveAndCheckInProjectToDatabaseCommand;
            this.saveInterimProjectCommand = saveInterimProjectCommand;
        }

        public string OkButtonContent => "Don't Save";
        public string CancelButtonContent => "Cancel";
        public override object ExtensionCommandContent => "Save Locally";
        public override object ExtensionCommandContent2 => "Save & Check-in";
        public override bool HasExtensionCommand => true;
        public override bool HasExtensionCommand2 => true;

        /// <summary>
        /// The Save Locally button is enabled only when the wrapped command can execute with a null
        /// parameter.
        /// </summary>
        protected override bool CanExecuteExtension()
        {
            return ((ICommand)saveInterimProjectCommand).CanExecute(null);
        }

        protected override bool CanExecuteExtension2()
        {
            return ((ICommand)saveAndCheckInProjectToDatabaseCommand).CanExecute(null);
        }

        protected override void Extension2(Window window)
        {
            // The check-in command is stored, not run, before the window closes.
            Result = saveAndCheckInProjectToDatabaseCommand;

            window.Close();
        }

        protected override void Extension(Window window)
        {
            Result = saveInterimProjectCommand;

            window.Close();
        }

        public override void SaveChanges()
        {
            // Result becomes a command yielding true, which sets this outcome apart from the
            // default false.
            Result = DelegateCommandExt.FromAsyncHandler<bool>(() => Task.FromResult(true), () => true);
        }
    }
}
