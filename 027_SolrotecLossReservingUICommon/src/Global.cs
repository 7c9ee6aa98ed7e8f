using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using CommonServiceLocator;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.Common
{
    public static class Global
    {
        private static HashSet<IDirtyObject> _dirtyLaundry = new HashSet<IDirtyObject>();
        private static Lazy<ITaskManager> _taskMan;
        private static bool _allowUpdates = true;

        /// <summary>
        /// Resolved from the service locator on first use, so the locator must be configured before
        /// this is read.
        /// </summary>
        public static ITaskManager TaskManager { get { return _taskMan.Value; } }

        public static event EventHandler HideStageRequested;

        public static bool AllowUpdates 
        {
            get
            {
                return _allowUpdates;
            }
            set
            {
                // Queued actions run on every change of the flag, in either direction, and then
                // the queue is emptied. Setting it to its current value runs nothing.
                if (_allowUpdates != value)
                {
                    _allowUpdates = value;

                    // perform queued changes
                    UpdateMap.ToList().ForEach(kvp => kvp.Value());
                    UpdateMap.Clear();
                }
            }
        }

        /// <summary>
        /// Update Actions will be performed when AllowUpdates changes value, and will persist if AllowUpdates never changes
        /// 
        /// Key should be a unique identifier (typically class name or 'this' reference if multiple instances of the class are possible).
        /// When the Action is stored, any previous Action registered with this key it will be replaced.  If you need two keys, include
        /// some sort of unique ID in it.  Consider the event source 'sender' as an example.
        /// </summary>
        public static Dictionary<object, Action> UpdateMap { get; private set; }

        static Global()
        {
            _taskMan = GetLazyInstance<ITaskManager>();
            SystemRefreshNotificationObject = new SystemRefreshNotificationObject();
            UpdateMap = new Dictionary<object, Action>();
        }

        public static void HideStage()
        {
            if (HideStageRequested != null)
                HideStageRequested(null, new EventArgs());
        }

        public static SystemRefreshNotificationObject SystemRefreshNotificationObject { get; private set; }
        public static bool ExportInProgress { get; set; }

        /// <summary>
        /// Notifies all system users that the system tables have been refreshed.
        /// </summary>
        public static void RefreshSystem()
        {
            SystemRefreshNotificationObject.NotifyAll();
        }

        /// <summary>
        /// Allow edits to Super Script, Lookup Table, Judgement Table, Rule Table, and Category Effect
        /// </summary>
        public static bool AllowEditSystemTables { get; set; }

        public static void AddToLaundry(IDirtyObject obj)
        {
            // Only the first object added to an empty set schedules a clean-up pass. Later
            // additions join that pass, and a duplicate add is ignored by the set.
            if (_dirtyLaundry.Count == 0)
            {
                // The pass is queued on the UI dispatcher, as a worker thread's own dispatcher
                // never runs; until the shell has composed it, on the calling thread's.
                Dispatcher uiDispatcher = null;
                try
                {
                    uiDispatcher = ServiceLocator.Current.GetInstance<Dispatcher>("UIDispatcher");
                }
                catch (ActivationException)
                {
                }

                (uiDispatcher ?? Dispatcher.CurrentDispatcher).BeginInvoke(new Action(() =>
                {
                    
                    // grab a reference to the dispatcher
                    Dispatcher dispatcher = ServiceLocator.Current.GetInstance<Dispatcher>("UIDispatcher");

                    // ensure that the dispatcher is not null; the clean-up is skipped
                    // when the service locator cannot provide an instance of the Dispatcher.
                    if (dispatcher != null)
                    {
                        // invoke the action to clean all dirty objects
                        dispatcher.Invoke(new Action(() =>
                        {
                            // The set is copied and emptied before cleaning, so objects marked
                            // dirty during Clean start a new pass.
                            List<IDirtyObject> todo = _dirtyLaundry.ToList();
                            _dirtyLaundry.Clear();

                            todo.ForEach(o => o.Clean());
                        }));
                    }
                }));
            }

            _dirtyLaundry.Add(obj);
        }

        public static Lazy<T> GetLazyInstance<T>(string key)
        {
            return new Lazy<T>(() => ServiceLocator.Current.GetInstance<T>(key));
        }

        public static Lazy<T> GetLazyInstance<T>()
        {
            return new Lazy<T>(() => ServiceLocator.Current.GetInstance<T>());
        }

        /// <summary>
        /// Display a message in the status bar.
        /// </summary>
        /// <param name="message">What the message should say</param>
        public static void NotificationMessage(string message)
        {
            // Failures are swallowed, so a missing task manager or a failing task never interrupts
            // the caller.
            try
            {
                ITask task = TaskManager.CreateNewTask(false);
                task.Status = message;
                task.Close(null);
            }
            catch { }

        }
    }
}
