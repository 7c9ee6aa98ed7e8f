/*
 * Contract for a tracked unit of work that raises Running and Completed, runs directly or through
 * async delegates with optional threading, carries a settable status text, and can be closed with
 * a final status.
 */
using System;
using System.Threading.Tasks;

namespace Belnevan.Client.Common
{
    public interface ITask
    {
        event EventHandler Running;
        event EventHandler Completed;

        void Execute(bool enableThreading = true);
        Task<T> ExecuteAsync<T>(Func<Task<T>> task, bool enableThreading = true);
        void BeginExecuteAsync(Func<Task> task);

        void Close(string finalStatus = null);

        string Status { get; set; }
        bool RemoveMessageOnCompletion { get; set; }
        bool StayOpen { get; set; }

        void SetAsync<T>(Func<T> startAction, Action<T> endAction, bool autoStop = false);
        void AsyncStart();
        void AsyncStop();
    }
}
