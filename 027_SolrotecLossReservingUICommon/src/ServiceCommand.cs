/*
 * A WPF command that passes a located service to its delegates; Execute and CanExecute ignore the
 * command parameter.
 */
using System;
using System.Windows.Input;

using CommonServiceLocator;

namespace Solrotec.LossReserving.UI.Common
{
    public class ServiceCommand<TService> : ICommand
    {
        public ServiceCommand(Action<TService> executeMethod)
            :this(executeMethod,(_)=>{return true;})
        {
        }

        /// <summary>
        /// The service is resolved on the first CanExecute or Execute, not at construction, and
        /// later calls reuse that instance.
        /// </summary>
        private Lazy<TService> LazyService = new Lazy<TService>(()=>ServiceLocator.Current.GetInstance<TService>());

        public ServiceCommand(Action<TService> executeMethod,Func<TService,bool> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        Action<TService> _executeMethod = null;
        Func<TService,bool> _canExecuteMethod = null;

        public bool CanExecute(object parameter)
        {
            return _canExecuteMethod(LazyService.Value);
        }

        /// <summary>
        /// Tied to CommandManager.RequerySuggested, so WPF re-evaluates CanExecute on its own
        /// requery cycle.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        
        public void Execute(object parameter)
        {
            _executeMethod(LazyService.Value);
        }
    }
}
