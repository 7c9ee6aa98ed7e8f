using System;
using Syncfusion.Windows.Controls.Grid;

namespace Solrotec.LossReserving.UI.Controls.Grid
{
    /// <summary>
    /// The grid the table views and editors show their cells in: a grid control whose own
    /// SelectionChanged passes on its model's selection changes.
    /// </summary>
    public class AriusGrid : GridControl
    {
        public AriusGrid()
        {
            Model.SelectionChanged += OnModelSelectionChanged;
        }

        /// <summary>
        /// Raised when the selection of the grid's model changes.
        /// </summary>
        public event EventHandler<GridSelectionChangedEventArgs> SelectionChanged;

        private void OnModelSelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            SelectionChanged?.Invoke(this, e);
        }
    }
}
