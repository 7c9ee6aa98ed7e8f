namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    /// <summary>
    /// Mode enum for controlling whether input graphs are drawn
    /// with time steps on the X axis, or time steps running on the
    /// Y axis
    /// </summary>
    public enum InputGraphMode
    {
        /// <summary>
        /// Rows is the default for input graphs.
        /// </summary>
        Rows,
        Column,

        // The names 029's graph factory and providers use: by origin row (one line per row, the
        // development periods along the axis) and by development (the last diagonal as columns).
        Values = Rows,
        ByOrigin = Rows,
        Historical = Rows,
        DataGraph = Rows,
        ByDevelopment = Column,
        // The name 032's print helper uses.
        Columns = Column
    }
}
