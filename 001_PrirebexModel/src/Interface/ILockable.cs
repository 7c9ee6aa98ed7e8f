/*
 * Update bracket shared by tables and adapters: BeginUpdate, EndUpdate and NotificationsDelayed.
 */
namespace Prirebex.Model.Interface
{
    public interface ILockable
    {
        void BeginUpdate();
        void EndUpdate();
        bool NotificationsDelayed { get; }
    }
}
