/*
 * Implements IDialogService without any user interface. The task-running methods run the work on
 * the calling thread and block until it ends. The StartSpinning overload that takes a token
 * returns a disposable that does nothing, and the other dialog, message and spinner members throw
 * NotSupportedException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Solrotec.LossReserving.Services
{
    public class DummyDialogService : IDialogService
    {
        public void RunTaskWithSpinner(Func<Task> action)
        {
            // Wait blocks the caller, and a faulted task surfaces as an AggregateException
            // wrapping the original error.
            action().Wait();
        }

        public T RunTaskWithSpinner<T>(Func<Task<T>> action)
        {
            return action().Result;
        }

        public void RunWithSpinner(Action action)
        {
            action();
        }

        public bool? ShowDialog(IDialogVM dialogVM)
        {
            throw new NotSupportedException();
        }

        public MessageBoxResult ShowMessage(string message)
        {
            throw new NotSupportedException();
        }

        public Task<IDisposable> StartSpinning()
        {
            throw new NotSupportedException();
        }

        public Task<IDisposable> StartSpinning(CancellationTokenSource tokenSource)
        {
            // The token source is ignored and no spinner exists, so disposing the result has no
            // effect.
            return Task.FromResult<IDisposable>(new DummyDisposable());
        }

        public IDisposable ThreadedWaitDialog()
        {
            throw new NotSupportedException();
        }

        public IDisposable WaitDialog()
        {
            throw new NotSupportedException();
        }

        class DummyDisposable : IDisposable
        {
            public void Dispose() { }
        }
    }
}
