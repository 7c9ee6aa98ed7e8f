namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Describes one column. Used for determining column visibilities and for grids
    /// that do not provide table metadata.
    /// </summary>
    public interface IColumnDescription
    {
        /// <summary>
        /// Column header.
        /// </summary>
        string Header { get; }

        /// <summary>
        /// Displays whether the column can be hidden.
        /// </summary>
        bool CanHide { get; }
    }
}
