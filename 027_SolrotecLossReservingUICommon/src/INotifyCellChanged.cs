using System;

namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Defines an interface that allows the sender to notify the data grid that a cell was changed.
    /// </summary>
    public interface INotifyCellChanged
    {
        /// <summary>
        /// Defines an event that can be raised for a specific grid cell.
        /// </summary>
        event EventHandler<CellChangedEventArgs> CellChanged;
    }
}
