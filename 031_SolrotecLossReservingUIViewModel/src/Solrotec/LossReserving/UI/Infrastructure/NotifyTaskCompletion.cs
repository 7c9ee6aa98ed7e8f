using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Solrotec.LossReserving.UI.Infrastructure
{
    /// <summary>
    /// Watches a task for a view model and tells it, through PropertyChanged, how the task ended:
    /// first the outcome (IsSuccessfullyCompleted with Result, or IsFaulted with ErrorMessage;
    /// nothing for a cancelled task), then IsCompleted. The notices come after the constructor has returned, so a listener
    /// attached right after construction sees them even for a task that has already ended.
    /// </summary>
    public sealed class NotifyTaskCompletion<TResult> : INotifyPropertyChanged
    {
        public NotifyTaskCompletion(Task<TResult> task)
        {
            Task = task;
            _ = WatchTaskAsync(task);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private Task<TResult> Task { get; }

        public TResult Result => Task.Status == TaskStatus.RanToCompletion ? Task.Result : default(TResult);

        public bool IsCompleted => Task.IsCompleted;

        public bool IsSuccessfullyCompleted => Task.Status == TaskStatus.RanToCompletion;

        public bool IsFaulted => Task.IsFaulted;

        public string ErrorMessage => Task.Exception?.InnerException?.Message ?? Task.Exception?.Message;

        private async Task WatchTaskAsync(Task task)
        {
            await System.Threading.Tasks.Task.Yield();
            try
            {
                await task;
            }
            catch
            {
                // The outcome is reported through the properties below.
            }

            if (task.IsFaulted)
            {
                Raise(nameof(ErrorMessage));
                Raise(nameof(IsFaulted));
            }
            else if (!task.IsCanceled)
            {
                Raise(nameof(Result));
                Raise(nameof(IsSuccessfullyCompleted));
            }

            Raise(nameof(IsCompleted));
        }

        private void Raise(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
