using System;
using System.Windows.Input;
using Solrotec.LossReserving.UI.Infrastructure;

namespace Prirebex.ViewModel
{
    public interface ITableViewModel
    {
        int RowCount { get; }
        int ColumnCount { get; }

        /// <summary>
        /// Fills a caller-supplied CellData by reference. This lets a grid reuse one instance for
        /// every cell it renders.
        /// </summary>
        void GetCellInfo(int row, int column, ref CellData cell);

        /// <summary>
        /// BeginUpdate and EndUpdate bracket a batch of edits and are expected to be called in
        /// pairs.
        /// </summary>
        void BeginUpdate();
        void EndUpdate();

        void UpdateValue(int row, int column, bool val);
        void UpdateValue(int row, int column, string val);
        void UpdateValue(int row, int column, double val);

        /// <summary>
        /// Moves cellPos to the next writable cell, going down first when preferDown is set. The
        /// return value reports whether a cell was found.
        /// </summary>
        bool GetNextWritable(ref CellPosition cellPos, bool preferDown);

        /// <summary>
        /// Emits the region of cells whose data changed, so views redraw only that region.
        /// </summary>
        IObservable<CellRegion> DataChanged { get; }

        /// <summary>
        /// Whether the specified cell has a Formula associated with it
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        bool HasFormula(int row, int column);

        /// <summary>
        /// Get the formula that is associated with the cell specifed (if any)
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="columnIndex"></param>
        /// <returns></returns>
        string GetFormula(int rowIndex, int columnIndex);

        string Footnote { get; }
        IDisplaySettingsProvider DisplaySettings { get; }

        ITableHeaderModel Header { get; }
        string Title { get; }
        string TitleWithId { get; }
        string CompositeTitle { get; }
        string CompositeTitleWithId { get; }
        /// <summary>
        /// Lets the view model know which cell the grid has made current.
        /// </summary>
        void NotifyCurrentCellChanged(int rowIndex, int columnIndex);

        ICommand EditCellNoteCommand { get; }
        ICommand DeleteCellNoteCommand { get;  }

        bool HasCellNote(int rowIndex, int columnIndex);
    }
}
