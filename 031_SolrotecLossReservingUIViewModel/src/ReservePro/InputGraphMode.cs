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
        Column
    }
}
