/*
 * Creates tasks and exposes the current one, runs actions through Invoke or BeginInvoke, posts
 * text messages, and signals system-messages window visibility changes.
 */
namespace Belnevan.Client.Common
{
    public delegate void SystemMessagesWindowVisibilityChanged(bool visible);

    public interface ITaskManager
    {
        ITask CurrentTask { get; }

        ITask CreateNewTask(bool isSubTask = false);
        void Shutdown();
        void BeginInvoke(System.Action action);
        void Invoke(System.Action action);
        void PostMessage(string msg);

        event SystemMessagesWindowVisibilityChanged SystemMessagesWindowVisibilityChangedEvent;
    }
}
