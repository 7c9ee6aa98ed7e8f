/*
 * Tests NovusTaskManager as MEF exports it. CreateTask gives each task a wait dialog that logs
 * "shown" when it opens and returns an action that logs "ended", so _dialog records when the
 * manager opens and ends a dialog. The tests cover the order of events in a run, a failing async
 * step, sub-tasks, repeated shutdown, and Invoke and BeginInvoke before and after a dispatcher is
 * composed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Belnevan.Client.Common;
using Solrotec.LossReserving.UI.Common.TaskManager;
using Xunit;

/// <summary>
/// The task manager as the program's container gives it (its MEF export), with a wait dialog
/// that records its showing and its end.
/// </summary>
public class TaskManagerTests : IDisposable
{
    /// <summary>
    /// The catalog holds only the task manager type, and disposing the container ends it.
    /// </summary>
    private readonly CompositionContainer _container = new CompositionContainer(new TypeCatalog(typeof(NovusTaskManager)));
    private readonly ITaskManager _manager;
    private readonly List<string> _dialog = new List<string>();

    public TaskManagerTests()
    {
        // xUnit makes a new instance per test, so each test gets a new container and manager.
        _manager = _container.GetExportedValue<ITaskManager>();
    }

    public void Dispose() => _container.Dispose();

    private ITask CreateTask(bool autoStop, bool isSubTask = false)
    {
        var task = _manager.CreateNewTask(isSubTask);
        // The first delegate opens the dialog and returns its end action; the second receives that
        // action and calls it, so "ended" is logged when the manager ends the dialog.
        task.SetAsync(() => { _dialog.Add("shown"); return new Action(() => _dialog.Add("ended")); }, end => end(), autoStop);
        return task;
    }

    [Fact]
    public void A_run_raises_Running_then_Completed_under_its_wait_dialog_and_keeps_its_last_status()
    {
        var task = CreateTask(autoStop: true);
        // A newly created task becomes CurrentTask.
        Assert.Same(task, _manager.CurrentTask);
        // The status set during Running is still the status when Completed runs.
        task.Running += (s, e) => { _dialog.Add("running"); task.Status = "Recalculating segment 'A'"; };
        task.Completed += (s, e) => { _dialog.Add("completed: " + task.Status); task.Status = "Segment A was recalculated"; };

        task.Execute(false);

        // The dialog opens before Running and ends before Completed.
        Assert.Equal(new[] { "shown", "running", "ended", "completed: Recalculating segment 'A'" }, _dialog);
        // The status set in Completed remains after the run.
        Assert.Equal("Segment A was recalculated", _manager.CurrentTask.Status);
    }

    // A failing step (ProjectController's ExecuteTask): the exception reaches the caller, whose
    // Close ends the wait dialog and leaves the failure on the status line; a later message
    // replaces it.
    [Fact]
    public async Task A_failed_async_step_is_closed_with_its_failure()
    {
        // With autoStop false the dialog stays open until Close.
        var task = CreateTask(autoStop: false);
        var completed = false;
        task.Completed += (s, e) => completed = true;

        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => task.ExecuteAsync<bool>(async () =>
        {
            // AsyncStart opens the dialog ("shown") before the first await.
            task.AsyncStart();
            task.Status = "Saving project...";
            await Task.Yield();
            throw new InvalidOperationException("server gone");
        }, false));
        task.Close("Failed to save project");

        Assert.Equal("server gone", error.Message);
        // A step that throws doesn't raise Completed.
        Assert.False(completed);
        // The dialog is shown once and ended once, by Close.
        Assert.Equal(new[] { "shown", "ended" }, _dialog);
        Assert.Equal("Failed to save project", _manager.CurrentTask.Status);
        // After Close the task is still current, so PostMessage replaces its status.
        _manager.PostMessage("Segment B recalculated");
        Assert.Equal("Segment B recalculated", task.Status);
    }

    [Fact]
    public void A_sub_task_is_current_until_it_closes()
    {
        var task = _manager.CreateNewTask(false);
        var sub = _manager.CreateNewTask(true);
        // The most recently created task, here the sub-task, is CurrentTask.
        Assert.Same(sub, _manager.CurrentTask);

        sub.Close("Imported 3 factors");

        // Closing the sub-task makes its parent current again, and the message passed to Close
        // stays as the sub-task's Status.
        Assert.Same(task, _manager.CurrentTask);
        Assert.Equal("Imported 3 factors", sub.Status);
    }

    [Fact]
    public void Shutdown_closes_the_open_tasks_and_ends_their_wait_dialogs()
    {
        var done = CreateTask(autoStop: false);
        done.AsyncStart();
        // This dialog has ended before Shutdown runs.
        done.Close();
        var open = CreateTask(autoStop: false);
        open.AsyncStart();

        _manager.Shutdown();
        // The second Shutdown adds nothing: the final log holds one "shown" and one "ended" per
        // task.
        _manager.Shutdown();

        Assert.Equal(new[] { "shown", "ended", "shown", "ended" }, _dialog);
    }

    // The shell composes its dispatcher after the task manager may have been made; from then on
    // Invoke runs on the UI thread, waits for it and rethrows its exception, and BeginInvoke
    // queues there.
    [Fact]
    public void Invoke_and_BeginInvoke_run_on_the_UI_dispatcher_the_shell_composes()
    {
        Dispatcher ui = null;
        var ready = new ManualResetEventSlim();
        // A separate thread runs its own dispatcher loop; ready is set once ui has been assigned.
        var thread = new Thread(() => { ui = Dispatcher.CurrentDispatcher; ready.Set(); Dispatcher.Run(); });
        thread.Start();
        ready.Wait();
        try
        {
            var here = Thread.CurrentThread;
            Thread ranOn = null;
            _manager.Invoke(() => ranOn = Thread.CurrentThread);
            // With no dispatcher composed, Invoke runs the action on the calling thread.
            Assert.Same(here, ranOn);

            // The dispatcher is added after the manager exists, and later Invoke calls use it.
            _container.ComposeExportedValue("UIDispatcher", ui);

            _manager.Invoke(() => ranOn = Thread.CurrentThread);
            Assert.Same(thread, ranOn);
            // The exception thrown on the UI thread reaches the caller with its message.
            var error = Assert.Throws<InvalidOperationException>(() => _manager.Invoke(() => throw new InvalidOperationException("on the UI thread")));
            Assert.Equal("on the UI thread", error.Message);
            var queued = new ManualResetEventSlim();
            _manager.BeginInvoke(() => { ranOn = Thread.CurrentThread; queued.Set(); });
            // Waits up to five seconds for the queued action to run.
            Assert.True(queued.Wait(5000));
            Assert.Same(thread, ranOn);
        }
        finally
        {
            // The shutdown is queued on the dispatcher's own thread, and Join waits for
            // Dispatcher.Run to return.
            ui.BeginInvoke(DispatcherPriority.Normal, new Action(ui.InvokeShutdown));
            thread.Join();
        }
    }
}
