/*
 * An ICommand that finds its work by raising two query events, one gathering targets and one
 * gathering handler objects. Execute pairs each target with each INovusCommandHandler, passing a
 * fresh NovusCommandInfo, and stops at the first pairing marked handled. DelegateHandlerForTarget
 * runs an action only for targets of a given type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Solrotec.LossReserving.UI.Common
{
    public class NovusCommand : ICommand
    {
        /// <summary>
        /// Always true, and this class never raises CanExecuteChanged, so bound controls stay
        /// enabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
        public event EventHandler<QueryEventArgs<object>> QueryTargets;
        public event EventHandler<QueryEventArgs<object>> QueryHandlers;
        
        public void Execute(object parameter)
        {
            var targets = Execute(QueryTargets);
            var handlers = Execute(QueryHandlers);

            // Targets form the outer loop, so every handler is tried for one target before the
            // next; objects not implementing INovusCommandHandler are skipped. IsHandled ends the
            // whole execution, not just the current target.
            foreach (var target in targets)
            {
                foreach (var handler in handlers.OfType<INovusCommandHandler>())
                {
                    var info = new NovusCommandInfo(target, parameter, this);
                    handler.Handle(info);
                    if (info.IsHandled)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// With no subscribers the list stays empty, so Execute does nothing.
        /// </summary>
        private List<T> Execute<T>(EventHandler<QueryEventArgs<T>> handler)
        {
            var e = new QueryEventArgs<T>();

            if (handler != null)
                handler(this, e);

            return e.Results;
        }

        /// <summary>
        /// Queues Execute on the calling thread's dispatcher, so it runs later rather than within
        /// this call.
        /// </summary>
        public void Fire(object parameter)
        {
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(()=>{
                Execute(parameter);
            }));
        }

        /// <summary>
        /// Targets and handlers are pooled separately, so a handler added with one target is also
        /// offered every other target. Subscriptions are never removed, and adding the same pair
        /// twice makes it appear twice.
        /// </summary>
        public void AddTargetHandler(object target, object handler)
        {
            this.QueryTargets += (s, e) => e.Results.Add(target);
            this.QueryHandlers += (s, e) => e.Results.Add(handler);
        }

        public void AddTargetHandler(object target)
        {
            AddTargetHandler(target, target);
        }
    }

    public class QueryEventArgs<T> : EventArgs
    {
        public QueryEventArgs()
        {
            this.Results = new List<T>();
        }

        public List<T> Results { get; private set; }
    }

    /// <summary>
    /// Information about a novus command to be executed.
    /// </summary>
    public class NovusCommandInfo
    {
        public NovusCommandInfo(object target, object parameter, NovusCommand command)
        {
            this.Target = target;
            this.Parameter = parameter;
            this.Command = command;
        }

        public bool TryGetTarget<T>(out T target)
        {
            return TryGet(out target, this.Target);
        }

        public bool TryGetParameter<T>(out T parameter)
        {
            return TryGet(out parameter, this.Parameter);
        }

        /// <summary>
        /// Succeeds only when obj is a T; null never matches, so result stays at its default.
        /// </summary>
        private static bool TryGet<T>(out T result, object obj)
        {
            result = default(T);
            if (obj is T)
            {
                result = (T)obj;
                return true;
            }
            return false;
        }

        public object Target { get; private set; }
        public object Parameter { get; private set; }
        public NovusCommand Command { get; private set; }
        public bool IsHandled { get; set; }
    }

    /// <summary>
    /// A command handler that always applies an action to a target.
    /// </summary>
    public class DelegateHandlerForTarget<T> : INovusCommandHandler
    {
        private Action<T, NovusCommandInfo> _action;

        public DelegateHandlerForTarget(Action<T> action)
        {
            this._action = (x, y) => action(x);
        }

        public DelegateHandlerForTarget(Action<T, NovusCommandInfo> action)
        {
            this._action = action;
        }

        /// <summary>
        /// Targets not of type T are ignored and IsHandled is left alone; the action can set it
        /// through info.
        /// </summary>
        public void Handle(NovusCommandInfo info)
        {
            T target;
            if (info.TryGetTarget(out target))
            {
                this._action(target, info);
            }
        }
    }
}
