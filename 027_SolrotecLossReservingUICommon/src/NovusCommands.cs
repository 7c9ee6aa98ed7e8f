namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// The application-wide commands. Modules add their targets and handlers through each
    /// command's QueryTargets and QueryHandlers events.
    /// </summary>
    public static class NovusCommands
    {
        /// <summary>Shows a dialog; the parameter is the window type.</summary>
        public static NovusCommand ShowDialog { get; } = new NovusCommand();

        /// <summary>Ends the program, when its project controller agrees.</summary>
        public static NovusCommand Exit { get; } = new NovusCommand();

        /// <summary>Brings the window of a navigation node to the front.</summary>
        public static NovusCommand ActivateNode { get; } = new NovusCommand();
    }
}
