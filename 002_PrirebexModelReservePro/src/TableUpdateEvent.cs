namespace Prirebex.Model.ReservePro
{
    /// <summary>
    /// Update kinds a table raises about itself rather than about its values.
    /// </summary>
    public static class TableUpdateEvent
    {
        /// <summary>
        /// The table asks to be built again: caches holding it drop it.
        /// </summary>
        public const RpUpdateType ReloadRequested = RpUpdateType.ReloadRequested;
    }
}
