namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Represents a Novus Loss Reserving software license.
    /// </summary>
    public interface INovusCertificate
    {
        /// <summary>
        /// One licence flag per reserving method the user may run.
        /// </summary>
        bool HayneMLE { get; }
        bool Mack { get; }
        bool Deterministic { get; }
        bool OdpBootstrap { get; }
    }
}
