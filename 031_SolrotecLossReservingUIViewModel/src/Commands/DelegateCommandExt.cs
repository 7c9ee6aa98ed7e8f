/*
 * Adapts parameterless async handlers to a Prism command. The handler runs either through the
 * command interface, where its task is not awaited, or through Execute<T>, which awaits it and
 * returns its result.
 */
using System;
using System.Threading.Tasks;
using Prism.Commands;

namespace Solrotec.LossReserving.UI.ViewModel.Commands
{
    public class DelegateCommandExt : DelegateCommandBase
    {
        protected readonly Func<object, Task> _executeMethod;
        protected Func<object, bool> _canExecuteMethod;

        /// <summary>
        /// Both delegates are wrapped to ignore the command parameter, so a parameter bound in the
        /// view never reaches the handler.
        /// </summary>
        protected DelegateCommandExt(Func<Task> executeMethod, Func<bool> canExecuteMethod)
        {
            _executeMethod = (o) => executeMethod();
            _canExecuteMethod = (o) => canExecuteMethod();
        }

        /// <summary>
        /// A Func&lt;Task&lt;T&gt;&gt; converts to Func&lt;Task&gt; through delegate variance, so
        /// the typed result is still available later by casting the returned task.
        /// </summary>
        public static DelegateCommandExt FromAsyncHandler<T>(Func<Task<T>> executeMethod, Func<bool> canExecuteMethod)
        {
            return new DelegateCommandExt(executeMethod, canExecuteMethod);
        }

        /// <summary>
        /// If the handler's task is a Task&lt;T&gt;, its result is returned; otherwise the task is
        /// awaited and default(T) comes back, for example 0 when T is int.
        /// </summary>
        public async Task<T> Execute<T>()
        {
            var task = _executeMethod(null);
            var genericTask = task as Task<T>;

            if (genericTask != null)
            {
                return await genericTask;
            }
            
            await task;
            return default(T);
        }


        protected override bool CanExecute(object parameter)
        {
            if (_canExecuteMethod == null)
                return false;
            return _canExecuteMethod(parameter);
        }

        /// <summary>
        /// The returned task is discarded, so this returns once the handler first yields, and any
        /// later exception stays on that task.
        /// </summary>
        protected override void Execute(object parameter)
        {
            if (_executeMethod == null)
                return;
            _executeMethod(parameter);
        }
    }
}
