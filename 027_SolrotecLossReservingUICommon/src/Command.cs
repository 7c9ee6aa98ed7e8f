/*
 * Wraps delegates as WPF commands that can always execute and never raise CanExecuteChanged.
 * Before each action runs, Global.TaskManager.CreateNewTask(false) is called; the generic form can
 * switch this off with startNewTask.
 */
using System;
using System.Windows.Data;
using System.Windows.Input;

namespace Solrotec.LossReserving.UI.Common
{
    public class Command<T> : ICommand where T:class
    {
		private Action<T> _commandAction;

		public Command()
		{
		}

		public Command(Action<T> action, bool startNewTask=true)
		{
			_commandAction = p =>
				{
					if (startNewTask)
					{
						Global.TaskManager.CreateNewTask(false);
					}

					action(p);										
				};
		}

		public bool CanExecute(object parameter)
		{
			return true;
		}

		public event EventHandler CanExecuteChanged;

		public void Execute(object parameter)
		{
		    // A parameter that is not a T is unwrapped from an ObjectDataProvider's Data when
		    // possible. Otherwise the action receives null.
		    var commandParam = parameter as T;
            
            if (commandParam == null && parameter != null )
            {
                ObjectDataProvider odp = parameter as ObjectDataProvider;
                 
                if (odp != null)
                    commandParam = odp.Data as T;
            }

            _commandAction(commandParam);
		}
	}

	public class Command : ICommand
	{
		private Action _commandAction;

		public Command()
		{
		}

		public Command(Action action)
		{
			_commandAction = () =>
			{
				Global.TaskManager.CreateNewTask(false);

			    action();
			};
		}

		public bool CanExecute(object parameter)
		{
			return true;
		}

		public event EventHandler CanExecuteChanged;

		public void Execute(object parameter)
		{
			// The command parameter is ignored.
			_commandAction();
		}
	}
}
