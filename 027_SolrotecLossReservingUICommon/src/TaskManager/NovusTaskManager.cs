using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Threading;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.Common.TaskManager
{
    /// <summary>
    /// The program's task manager (Global.TaskManager): the current task's status is the status
    /// line's text. A new task becomes the current one; a sub-task is current until it closes.
    /// UI work goes to the shell's "UIDispatcher" once the shell has composed it, before that
    /// (and without a shell) it runs on the calling thread.
    /// </summary>
    [Export(typeof(ITaskManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class NovusTaskManager : ITaskManager
    {
        private readonly List<NovusTask> _open = new List<NovusTask>();
        private NovusTask _current;

        public NovusTaskManager()
        {
            _current = new NovusTask(this, null);
        }

        [Import("UIDispatcher", AllowDefault = true, AllowRecomposition = true)]
        public Dispatcher UIDispatcher { get; set; }

        public event SystemMessagesWindowVisibilityChanged SystemMessagesWindowVisibilityChangedEvent;

        public ITask CurrentTask { get { lock (_open) return _current; } }

        public ITask CreateNewTask(bool isSubTask = false)
        {
            lock (_open)
            {
                var task = new NovusTask(this, isSubTask ? _current : null);
                _open.Add(task);
                return _current = task;
            }
        }

        internal void Closed(NovusTask task)
        {
            lock (_open)
            {
                _open.Remove(task);
                if (_current == task && task.Parent != null)
                    _current = task.Parent;
            }
        }

        /// <summary>
        /// Closes every open task, which also ends their wait dialogs.
        /// </summary>
        public void Shutdown()
        {
            NovusTask[] open;
            lock (_open)
                open = _open.ToArray();
            foreach (var task in open)
                task.Close();
        }

        public void BeginInvoke(Action action)
        {
            var dispatcher = UIDispatcher;
            if (dispatcher == null)
                action();
            else
                dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }

        /// <summary>
        /// Runs the action on the UI thread and waits for it; its exception is rethrown here.
        /// </summary>
        public void Invoke(Action action)
        {
            var dispatcher = UIDispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }));
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Shows the message as the current task's status.
        /// </summary>
        public void PostMessage(string msg)
        {
            CurrentTask.Status = msg;
        }
    }
}
