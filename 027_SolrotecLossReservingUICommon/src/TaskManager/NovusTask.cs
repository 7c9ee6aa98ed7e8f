using System;
using System.Threading.Tasks;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.Common.TaskManager
{
    /// <summary>
    /// A task of NovusTaskManager. A run raises Running, then Completed, then closes the task
    /// unless StayOpen is set. SetAsync gives it a start and an end action (a wait dialog):
    /// AsyncStart runs the start once, AsyncStop or Close the end with its result; with
    /// autoStop a run starts and stops them itself.
    /// </summary>
    public class NovusTask : ITask
    {
        private readonly NovusTaskManager _manager;
        private Action _start;
        private Action _stop;
        private bool _autoStop;

        internal NovusTask(NovusTaskManager manager, NovusTask parent)
        {
            _manager = manager;
            Parent = parent;
        }

        internal NovusTask Parent { get; }

        public event EventHandler Running;
        public event EventHandler Completed;

        public string Status { get; set; }
        public bool RemoveMessageOnCompletion { get; set; }
        public bool StayOpen { get; set; }

        /// <summary>
        /// Without threading the run happens on the calling thread, with it on the thread pool.
        /// </summary>
        public void Execute(bool enableThreading = true)
        {
            Func<Task<bool>> nothing = () => Task.FromResult(true);
            if (enableThreading)
                Task.Run(() => ExecuteAsync(nothing, false));
            else
                ExecuteAsync(nothing, false).GetAwaiter().GetResult();
        }

        public async Task<T> ExecuteAsync<T>(Func<Task<T>> task, bool enableThreading = true)
        {
            T result;
            if (_autoStop) AsyncStart();
            try
            {
                Running?.Invoke(this, EventArgs.Empty);
                result = enableThreading ? await Task.Run(task) : await task();
            }
            finally
            {
                if (_autoStop) AsyncStop();
            }
            Completed?.Invoke(this, EventArgs.Empty);
            if (RemoveMessageOnCompletion)
                Status = string.Empty;
            if (!StayOpen)
                Close();
            return result;
        }

        public void BeginExecuteAsync(Func<Task> task)
        {
            ExecuteAsync(async () => { await task(); return true; })
                .ContinueWith(t => Close("Failed: " + t.Exception.GetBaseException().Message), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Ends the wait dialog and leaves the open tasks; the final status, if given, stays on
        /// the status line.
        /// </summary>
        public void Close(string finalStatus = null)
        {
            if (finalStatus != null)
                Status = finalStatus;
            AsyncStop();
            _manager.Closed(this);
        }

        public void SetAsync<T>(Func<T> startAction, Action<T> endAction, bool autoStop = false)
        {
            _autoStop = autoStop;
            _start = () =>
            {
                var started = startAction();
                _stop = () => endAction(started);
            };
        }

        public void AsyncStart()
        {
            var start = _start;
            _start = null;
            start?.Invoke();
        }

        public void AsyncStop()
        {
            var stop = _stop;
            _stop = null;
            stop?.Invoke();
        }
    }
}
