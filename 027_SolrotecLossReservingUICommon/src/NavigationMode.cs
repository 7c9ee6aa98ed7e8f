namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Switched at run time through NavigationSwitchEvent.
    /// </summary>
    public enum NavigationMode
    {
        /// <summary>
        /// New navigation controls.
        /// </summary>
        NewNav,

        /// <summary>
        /// Classic window navigation.
        /// </summary>
        Classic
    }
}
