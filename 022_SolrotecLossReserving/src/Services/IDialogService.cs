/*
 * Declares the UI services that view models call. These cover modal dialogs driven by an
 * IDialogVM, message prompts answered with a MessageBoxResult, wait dialogs and spinners handed
 * back as IDisposable handles, and helpers that run work alongside a spinner.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Solrotec.LossReserving.Services
{
    public interface IDialogService
    {
        bool? ShowDialog(IDialogVM dialogVM);
        IDisposable WaitDialog();
        IDisposable ThreadedWaitDialog();
        MessageBoxResult ShowMessage(string message);
        Task<IDisposable> StartSpinning();
        Task<IDisposable> StartSpinning(CancellationTokenSource tokenSource);
        void RunWithSpinner(Action action);
        void RunTaskWithSpinner(Func<Task> action);
        T RunTaskWithSpinner<T>(Func<Task<T>> action);
    }

    /// <summary>
    /// Yes and No skip values 3 to 5, so compare by name rather than assuming the values are
    /// consecutive.
    /// </summary>
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }
}
