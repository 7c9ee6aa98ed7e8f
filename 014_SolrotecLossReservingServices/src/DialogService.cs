using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CommonServiceLocator;
using Solrotec.LossReserving.Services.Structure;
using Solrotec.LossReserving.UI.Dialogs;

namespace Solrotec.LossReserving.Services
{
    /// <summary>
    /// The dialog service 031 asks the service locator for and 032's windows import: dialogs are
    /// hosted in the generic DialogWindow, the wait dialogs and spinners are 028's WaitDialog.
    /// </summary>
    [Export(typeof(IDialogService))]
    public class DialogService : IDialogService
    {
        // The view-models whose views 028 exports by contract name; any other view-model is hosted
        // as the dialog's content itself.
        private static readonly Dictionary<Type, string> ViewContracts = new Dictionary<Type, string>
        {
            [typeof(IAppendNewEvaluationDialogVM)] = "AppendNewEvalDialog",
            [typeof(IRemovePeriodsVM)] = "RemovePeriodsDialog",
        };

        public bool? ShowDialog(IDialogVM dialogVM)
        {
            object content = dialogVM;
            string contract = ViewContracts.FirstOrDefault(v => v.Key.IsInstanceOfType(dialogVM)).Value;
            if (contract != null)
            {
                var view = ServiceLocator.Current.GetInstance<UserControl>(contract);
                view.DataContext = dialogVM;
                content = view;
            }

            var window = new DialogWindow { Title = dialogVM.Caption, DialogContent = content, Owner = Application.Current?.MainWindow };
            return window.ShowDialog();
        }

        /// <summary>
        /// A wait dialog shown on the calling thread; disposing it closes it.
        /// </summary>
        public IDisposable WaitDialog()
        {
            var dialog = new WaitDialog();
            dialog.Show();
            return dialog;
        }

        /// <summary>
        /// A wait dialog on its own thread, so it stays alive while the calling (UI) thread works;
        /// returns once it is on screen, and disposing it closes it and ends its thread.
        /// </summary>
        public IDisposable ThreadedWaitDialog()
        {
            var shown = new TaskCompletionSource<IDisposable>();
            var thread = new Thread(() =>
            {
                var dialog = new WaitDialog();
                dialog.RunTask = Shown(shown, dialog);
                dialog.Closed += EndDialogThread;
                dialog.Show();
                Dispatcher.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return shown.Task.Result;
        }

        private static void EndDialogThread(object sender, EventArgs e)
        {
            Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
        }

        public MessageBoxResult ShowMessage(string message)
        {
            return (MessageBoxResult)MessageBox.Show(message);
        }

        public Task<IDisposable> StartSpinning()
        {
            return StartSpinning(null);
        }

        /// <summary>
        /// Shows the wait dialog modally on the UI thread, which locks the windows while the caller
        /// awaits its work (its continuations run inside the dialog's loop). The task completes
        /// with the dialog (an IProgress&lt;string&gt; too) once it is on screen; disposing it
        /// closes it. A token source shows the Cancel button, which cancels it.
        /// </summary>
        public Task<IDisposable> StartSpinning(CancellationTokenSource tokenSource)
        {
            var shown = new TaskCompletionSource<IDisposable>();
            var dialog = new WaitDialog { TokenSource = tokenSource, Owner = Application.Current?.MainWindow };
            dialog.RunTask = Shown(shown, dialog);
            dialog.Dispatcher.BeginInvoke(new Func<bool?>(dialog.ShowDialog));
            return shown.Task;
        }

        public void RunWithSpinner(Action action)
        {
            using (ThreadedWaitDialog())
                action();
        }

        public void RunTaskWithSpinner(Func<Task> action)
        {
            RunTaskWithSpinner<object>(async () => { await action(); return null; });
        }

        /// <summary>
        /// Runs the task on the UI dispatcher under a modal wait dialog and blocks until it ends;
        /// a faulted task surfaces as an AggregateException.
        /// </summary>
        public T RunTaskWithSpinner<T>(Func<Task<T>> action)
        {
            var dialog = new WaitDialog();
            IDisposable closing = dialog;
            Task<T> task = null;
            dialog.RunTask = () => task = RunThenClose(action, closing);
            dialog.ShowDialog();
            return task.Result;
        }

        private static async Task<T> RunThenClose<T>(Func<Task<T>> action, IDisposable dialog)
        {
            try { return await action(); }
            finally { dialog.Dispose(); }
        }

        // The wait dialog runs its RunTask once it is on screen: here that hands the dialog on.
        // Handlers and closures in this class name the dialogs only as IDisposable: MEF's catalog
        // of this assembly reflects over every type and method, compiler-made ones included, and
        // under Mono (no PresentationFramework) a WPF type in a field or signature fails that.
        private static Func<Task> Shown(TaskCompletionSource<IDisposable> shown, IDisposable dialog)
        {
            return () =>
            {
                shown.TrySetResult(dialog);
                return Task.CompletedTask;
            };
        }
    }
}
