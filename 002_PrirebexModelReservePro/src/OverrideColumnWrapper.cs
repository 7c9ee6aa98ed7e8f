/*
 * Presents one manually editable column of values, seeded from the first cumulative column of the
 * target input table and kept in memory afterwards. Reads and writes go to a lazily built list.
 * Notes are kept in a separate container at column 0, and each edit or note change is announced
 * through the wrapper's own Updated subject. Period inserts and removals shift the list. Reset
 * either blanks the list or drops it so it is reseeded on next access, then may fill the target's
 * blanks with NaN, depending on the source method's catalog item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model.Interface;
using System.Reactive.Subjects;
using Prirebex.Model;

namespace Prirebex.Model.ReservePro
{
    internal class OverrideColumnWrapper : ISeriesModel, IFormatStringProvider
    {
        private readonly IInputModel _target;
        private readonly IMethodModel _source;
        private List<double> _data;
        private Subject<TableUpdate> _updated;
        private readonly ICellNoteContainer _manualOverrideCellNoteContainer;

        public OverrideColumnWrapper(IInputModel target, ICellNoteContainer cellNoteContainer, IMethodModel source)
        {
            _target = target;
            _manualOverrideCellNoteContainer = cellNoteContainer;
            _source = source;

            _updated = new Subject<TableUpdate>();
        }

        /// <summary>
        /// Built on first access as a copy of column 0 of the target's cumulative view; later
        /// target changes are not seen until Reset sets it back to null.
        /// </summary>
        private List<double> Data => _data ?? (_data = _target.Cumulative.GetColumn(0).ToList());

        public bool IsReferenceSource => false;

        public int GetCount()
        {
            return _target.Cumulative.GetCount(0);
        }

        /// <summary>
        /// The number of values the column holds, which can differ from the exposure count until
        /// the column is reseeded.
        /// </summary>
        public int GetCurrentCount()
        {
            return Data.Count;
        }

        public CellState GetCellState(int x)
        {
            if (_target.Segment.IsLocked(_target.CatalogRef))
            {
                return CellState.ReadOnly;
            }
            if (x < 0)
            {
                return CellState.Undefined;
            }
            // A lock yields ReadOnly even for negative indices; otherwise a set source segment
            // makes the column read-only.
            return _target.SourceSegment != default(SourceSegmentReference) ? CellState.ReadOnly : CellState.Editable;
        }

        public DoubleValue GetValue(int x)
        {
            // Indices outside the held values read as NaN instead of throwing.
            return x >= 0 && x < Data.Count ? Data[x] : Double.NaN;
        }

        public void SetValue(int x, double val)
        {
            // Accepts x from 0 up to the exposure count plus one. For example, with 10 exposures x
            // may be 0 to 11, and writing 11 to a 10-value list first pads index 10 with NaN.
            int max = _target.Cumulative.GetCount(0) + 1;
            if (x < 0 || x > max)
                throw new IndexOutOfRangeException();

            while (x >= Data.Count)
                Data.Add(Double.NaN);

            Data[x] = val;

            _updated.OnNext(new TableUpdate(RpUpdateType.ColumnValuesChanged, x, 0));
        }

        public void Compress(Compression compression) { }
        public IObservable<TableUpdate> Updated => _updated;

        public string Title => "Manual Selected";
        public void InsertOrUpdateCellNote(int x, string note)
        {
            _manualOverrideCellNoteContainer.InsertOrUpdateCellNote(x, 0, note);
            _updated.OnNext(new TableUpdate(0, 0));
        }
        public void DeleteCellNote(int x)
        {
            _manualOverrideCellNoteContainer.DeleteCellNote(x, 0);
            _updated.OnNext(new TableUpdate(0, 0));
        }

        public string GetCellNote(int x)
        {
            return _manualOverrideCellNoteContainer.GetCellNote(x, 0);
        }

        public bool HasCellNote(int x)
        {
            return _manualOverrideCellNoteContainer.HasCellNote(x, 0);
        }

        public string NumberFormat => _target.NumberFormat;
        public IList<FormulaToken> Formula => new FormulaToken[0];
        public IEnumerable<ITableReference> SourceTables => Enumerable.Empty<ITableReference>();
        public bool IsHidden => false;
        public SeriesType Type => SeriesType.Regular;
        /// <summary>
        /// Only Sum is computed, over this column via AggregateCalculator; every other function
        /// gives NaN.
        /// </summary>
        public double GetAggregate(AggregateFunctions agFunc, int subIndex)
        {

            if (agFunc != AggregateFunctions.Sum)
            {
                return Double.NaN; //no point in averaging this, and it doesn't have multiple subIndexes
            }
            return AggregateCalculator.Sum(this);

        }

        /// <summary>
        /// Positions at or past the end of the held values are ignored, and no update is raised.
        /// </summary>
        internal void InsertPeriod(int pos)
        {
            if (pos < Data.Count)
                Data.Insert(pos, Double.NaN);
        }

        internal void RemovePeriod(int pos)
        {
            if (pos < Data.Count)
                Data.RemoveAt(pos);
        }

        /// <summary>
        /// With clearManual, the list becomes NaN values sized to the exposure count; without it,
        /// the list is dropped so the next access reseeds it from the target.
        /// </summary>
        internal void Reset(bool clearManual)
        {
            _data = clearManual ? Enumerable.Range(0, _target.Cumulative.GetCount(0))
                .Select(_ => Double.NaN).ToList() : null;

            FillBlanksIfNeeded();
        }

        /// <summary>
        /// Item numbers are compared modulo 1000 against fixed lists per object type. A match, or a
        /// user-defined Rsvpro item, leaves the target untouched; any other case fills all the
        /// target's blanks with NaN.
        /// </summary>
        private void FillBlanksIfNeeded()
        {
            int id = _source.CatalogRef.RPID % 1000;
            if (_source.CatalogRef.ObjectType == DataObjectType.Rsvpro)
            {
                if (new List<int>() { 7, 61, 62, 63, 64 }.IndexOf(id) != -1) return;
                if (_source.CatalogRef.IsUserDefined) return;
            }
            else if (_source.CatalogRef.ObjectType == DataObjectType.SummaryReport)
            {
                if (new List<int>() { 3, 12, 21, 28, 56 }.IndexOf(id) != -1) return;
            }
            _target.FillBlanks(Double.NaN, true);
        }
        internal void ClearAllNotes()
        {
            _manualOverrideCellNoteContainer.ClearAll();
        }

        /// <summary>
        /// Notes are stored at column 0, so only the row is kept as the key.
        /// </summary>
        internal IEnumerable<KeyValuePair<int, string>> GetCellNotes()
        {
            return _manualOverrideCellNoteContainer.GetCellNotes().Select(i => new KeyValuePair<int, string>(i.Key.Row, i.Value));
        }
    }
}
