using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interaction;
using CommonServiceLocator;
using Xunit;

// ErrorHandler, Utilities and the service locator are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Belnevan.Client.Common.Tests
{
    /// <summary>
    /// What the program's bootstrapper hands 010: a service locator with the interaction service
    /// and the task manager, and a configuration folder (here a temporary one, through
    /// XDG_CONFIG_HOME, before anything reads Utilities.ConfigurationDir).
    /// </summary>
    internal static class TestEnvironment
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "belnevan-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly InteractionService Interaction = new InteractionService();
        public static readonly TaskManager Tasks = new TaskManager();

        static TestEnvironment()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
            Environment.SetEnvironmentVariable("APPDATA", Root);
            var locator = new Locator(new Dictionary<Type, object>
            {
                { typeof(IInteractionService), Interaction },
                { typeof(ITaskManager), Tasks },
            });
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        public static void Init()
        {
            ErrorHandler.AutomationMode = ErrorAutomationMode.Interactive;
            ErrorHandler.RunQuit = false;
            Interaction.Raised.Clear();
            Interaction.OnRaised = null;
            Tasks.Task.Status = null;
        }

        public static string NewDir()
        {
            var dir = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private class Locator : ServiceLocatorImplBase
        {
            private readonly Dictionary<Type, object> _services;
            public Locator(Dictionary<Type, object> services) { _services = services; }
            protected override object DoGetInstance(Type serviceType, string key) => _services[serviceType];
            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => new[] { _services[serviceType] };
        }
    }

    /// <summary>
    /// The tests that use the environment share it, and its folder goes when they are done.
    /// </summary>
    [CollectionDefinition(Name)]
    public class EnvironmentCollection : ICollectionFixture<EnvironmentCollection.CleanUp>
    {
        public const string Name = "Belnevan environment";

        public class CleanUp : IDisposable
        {
            public void Dispose()
            {
                if (Directory.Exists(TestEnvironment.Root))
                    Directory.Delete(TestEnvironment.Root, true);
            }
        }
    }

    /// <summary>
    /// Stands where the shell's view listens: records what is raised. A request raises on the
    /// dispatcher of the thread that made it, so each caller gets one made on its own thread.
    /// </summary>
    internal class InteractionService : IInteractionService
    {
        public readonly List<object> Raised = new List<object>();
        public Action<object> OnRaised;

        public NovusInteractionRequest<object> NovusInteractionRequest
        {
            get
            {
                var request = new NovusInteractionRequest<object>();
                request.Raised += (s, e) => { Raised.Add(e.Context); OnRaised?.Invoke(e.Context); };
                return request;
            }
        }
    }

    internal class TaskManager : ITaskManager
    {
        public FakeTask Task = new FakeTask();
        public ITask CurrentTask => Task;
        public ITask CreateNewTask(bool isSubTask = false) => throw new NotSupportedException();
        public void Shutdown() => throw new NotSupportedException();
        public void BeginInvoke(Action action) => throw new NotSupportedException();
        public void Invoke(Action action) => throw new NotSupportedException();
        public void PostMessage(string msg) => throw new NotSupportedException();
        public event SystemMessagesWindowVisibilityChanged SystemMessagesWindowVisibilityChangedEvent;
    }

    internal class FakeTask : ITask
    {
        public event EventHandler Running;
        public event EventHandler Completed;
        public string Status { get; set; }
        public bool RemoveMessageOnCompletion { get; set; }
        public bool StayOpen { get; set; }
        public void Execute(bool enableThreading = true) => throw new NotSupportedException();
        public Task<T> ExecuteAsync<T>(Func<Task<T>> task, bool enableThreading = true) => throw new NotSupportedException();
        public void BeginExecuteAsync(Func<Task> task) => throw new NotSupportedException();
        public void Close(string finalStatus = null) => throw new NotSupportedException();
        public void SetAsync<T>(Func<T> startAction, Action<T> endAction, bool autoStop = false) => throw new NotSupportedException();
        public void AsyncStart() => throw new NotSupportedException();
        public void AsyncStop() => throw new NotSupportedException();
    }
}
