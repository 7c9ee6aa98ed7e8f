/*
 * Contract for an input table. It joins the input-data, lock, table, cell-note and format
 * contracts, and adds a relative development axis, an absolute exposure axis, formula tokens,
 * source tables and a settable source segment. Segment formula changes arrive as strings on
 * SegmentFormulaChanged.
 */
using System;
using System.Collections.Generic;
using Prirebex.Model.ReservePro;

namespace Prirebex.Model.Interface
{
    public interface IInputModel : IInputDataModel, ILockable, ITableModel, ICellNoteContainer, IFormatStringProvider
    {
        IRelativeAxis DevelopmentAxis { get; }
        IAbsoluteAxis ExposureAxis { get; }

        bool IsResizable { get; }
        bool IsReadOnly { get; }
        IList<FormulaToken> Formula { get; }
        IEnumerable<ITableReference> SourceTables { get; }
        void DeleteCellNotes();
        /// <summary>
        /// Takes the adapter as an argument, unlike the parameterless LoadLegacyCellNotes inherited
        /// through ITableModel.
        /// </summary>
        void LoadLegacyCellNotes(IInputAdapter adapter);
        void FillBlanks(double value, bool allCells);
        void CopyTo(double[][] data, bool cumulative);
        int TranslateColumn(int row, int column);
        void Refresh();

        SourceSegmentReference SourceSegment { get; set; }
        IObservable<string> SegmentFormulaChanged { get; }
    }
}
