// Stand-in for Prism 6's Prism.Commands.DelegateCommandBase (Prism is not served): an ICommand
// whose CanExecuteChanged is raised only when the owner calls RaiseCanExecuteChanged.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Whether the command's view is active; composite commands read it, the command itself
        /// runs either way.
        /// </summary>
        public bool IsActive { get; set; }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter);
        }

        // A subclass overrides either CanExecute/Execute(object) (as the project's own commands
        // do) or the Core pair that these hand on to.
        protected virtual bool CanExecute(object parameter)
        {
            return CanExecuteCore(parameter);
        }

        protected virtual void Execute(object parameter)
        {
            ExecuteCore(parameter);
        }

        protected virtual bool CanExecuteCore(object parameter)
        {
            return true;
        }

        protected virtual void ExecuteCore(object parameter)
        {
        }
    }
}
