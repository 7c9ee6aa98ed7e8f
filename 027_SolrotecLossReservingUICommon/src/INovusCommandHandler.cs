namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Used by Novus NavigationbBarItems to call Commands.
    /// </summary>
    public interface INovusCommandHandler
    {
        /// <summary>
        /// Handles a command invoked from a navigation bar item.
        /// </summary>
        void Handle(NovusCommandInfo info);
    }
}
