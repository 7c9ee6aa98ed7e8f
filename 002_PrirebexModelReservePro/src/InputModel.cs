/*
 * Wraps one input table of a segment so the rest of the model can read and edit it as incremental
 * and cumulative triangles. Storage is delegated to an IInputAdapter and segment-level rules to an
 * ISegmentModel. The constructor uses the adapter's development and exposure counts to decide
 * which triangle views and axes exist. It then wires the observable streams, merging adapter
 * updates, segment shape changes and local notifications into one Updated stream. TriangleAdapter
 * subclasses forward values either raw or cumulative and layer read-only overrides on top of the
 * adapter's cell states. The source-segment rule from the segment's calculated definition decides
 * whether the views are read-only, and it is re-read on each CalculatedSegmentDefinition property
 * change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Prirebex.Model.Interface;
using System.Reactive.Subjects;
using System.Reactive.Linq;

namespace Prirebex.Model.ReservePro
{
    /// <summary>
    /// Holds the state of one table only: cell notes go to a block container, while values,
    /// formulas and footnotes go to the adapter.
    /// </summary>
    public class InputModel : IInputModel, IInputDataModel, ILockable, ITableModel, ICellNoteContainer, IFormatStringProvider, ISupportHistoricalArray, ISupportLiveWeights
    {
        /// <summary>
        /// Carries updates raised by this object itself (note edits, source-segment switches,
        /// Refresh), merged into Updated.
        /// </summary>
        private readonly Subject<TableUpdate> _localSubject = new Subject<TableUpdate>();
        private ISegmentModel _segment;
        /// <summary>
        /// A BehaviorSubject, so a new subscriber to SegmentFormulaChanged immediately receives the
        /// latest formula string published by UpdateSourceSegment.
        /// </summary>
        private BehaviorSubject<string> _segmentFormulaChanged = new BehaviorSubject<string>(string.Empty);
        private IInputAdapter _adapter;

        private readonly TriangleAdapter _incremental;
        private readonly TriangleAdapter _cumulative;

        /// <summary>
        /// A factory rather than a value, so DevelopmentAxis is fetched from the segment on each
        /// read; in the single-column case it returns a lazily built NullAxis instead.
        /// </summary>
        private Func<IRelativeAxis> _devAxis;
        /// <summary>
        /// When set, replaces the segment's exposure axis; only assigned when the adapter has a
        /// single exposure row.
        /// </summary>
        private IAbsoluteAxis _expoAxisOverride;

        private readonly IObservable<TableUpdate> _updated;
        private readonly ICellNoteContainer _cellNoteContainer;
        private SourceSegmentReference _sourceRef;

        public InputModel(ISegmentModel segment, IInputAdapter adapter, ICellNoteContainerProvider cellNoteContainerProvider)
        {
            _segment = segment;
            _adapter = adapter;
            CatalogRef = _adapter.CatalogRef;

            // Notes for this table live in this container, not in the adapter; the adapter's own
            // notes are copied in only by LoadLegacyCellNotes.
            _cellNoteContainer = cellNoteContainerProvider.GetBlockContainer(null);

            // With a single development column, only Cumulative is assigned, and it is backed by
            // an incremental adapter, so values are read raw; Incremental stays null and the
            // development axis is a NullAxis labelled with the catalog name.
            if (adapter.DevelopmentCount == 1)
            {
                var isForcedReadOnly = _segment.IsForcedReadOnly(_adapter.CatalogRef);
                _cumulative = new IncrementalTriangleAdapter(segment, _adapter, isForcedReadOnly);
                // Lazy, so the NullAxis is built once, on the first read of DevelopmentAxis.
                var axis = new Lazy<IRelativeAxis>(() => new NullAxis(() => _adapter.CatalogRef.Name));
                _devAxis = () => axis.Value;
            }
            else
            {
                // Here read-only is forced when the segment reports a formula-driven source for
                // the adapter id, whereas the single-column branch uses the segment's
                // forced-read-only check.
                var isForcedReadOnly = _segment.HasFormulaDrivenSource(adapter.GetId());
                _incremental = new IncrementalTriangleAdapter(segment, _adapter, isForcedReadOnly);
                // Cumulative is created only when IsCumulativeEnabled agrees; otherwise it stays
                // null and callers only get Incremental.
                if (IsCumulativeEnabled(adapter.CatalogRef))
                {
                    _cumulative = new CumulativeTriangleAdapter(segment, _adapter, isForcedReadOnly);
                }
                // Resizable adapters follow the payment-pattern axis, others the segment's
                // development axis.
                _devAxis = adapter.IsResizable
                            ? new Func<IRelativeAxis>(GetExtendedAxis)
                            : new Func<IRelativeAxis>(GetDevelopmentAxis);
            }

            // With a single exposure row, the exposure axis becomes a NullAxis and the adapter is
            // resized to match the chosen development axis. For example, with 10 columns and a
            // 12-entry axis, Resize(1, 12) is called.
            if (adapter.ExposureCount == 1)
            {
                _expoAxisOverride = new NullAxis(() => _adapter.CatalogRef.Name);
                _devAxis = adapter.IsResizable
                            ? new Func<IRelativeAxis>(GetExtendedAxis)
                            : new Func<IRelativeAxis>(GetDevelopmentAxis);
                int n = _devAxis().Count;
                if (_adapter.DevelopmentCount != n)
                    _adapter.Resize(1, n);
            }

            // Each change of the calculated segment definition re-reads this table's
            // source-segment rule; the explicit call that follows sets the initial state.
            _segment.PropertyChanged
                .Where(b => b == "CalculatedSegmentDefinition")
                .Subscribe(_ => UpdateSourceSegment());
            UpdateSourceSegment();

            // Segment shape changes become a TableUpdate(0, 0), so subscribers refresh through the
            // same stream as adapter and local updates.
            _updated = _adapter.Updated.Merge(_segment.ShapeChanged.Select(_ => new TableUpdate(0, 0))).Merge(_localSubject);

            // After each adapter refresh finishes, the segment's formula-driven target entry for
            // this table's RPID is cleared.
            _adapter.Updated.Where(tu => tu.UpdateType == TableUpdate.UpdateBinaryReason.RefreshFinished).Subscribe(tu =>
            {
                _segment.ClearFormulaDrivenTargetTable(CatalogRef.RPID);
            });

            // CatalogRef is re-copied from the adapter at the start of every refresh; otherwise it
            // would only be read at construction.
            _adapter.Updated.Where(tu => tu.UpdateType == TableUpdate.UpdateBinaryReason.RefreshStarted).Subscribe(tu =>
            {
                this.CatalogRef = _adapter.CatalogRef;
            });
        }

        public T Visit<T>(ITableModelVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        public bool IsReadOnly => _adapter.IsReadOnly;

        private IRelativeAxis GetDevelopmentAxis()
        {
            return _segment.DevelopmentAxis;
        }

        private IRelativeAxis GetAdjustedDevelopmentAxis()
        {
            return _segment.AdjustedDevelopmentAxis;
        }

        private IRelativeAxis GetExtendedAxis()
        {
            return _segment.PaymentPatternDevelopmentAxis;
        }

        /// <summary>
        /// Only the last three decimal digits of RPID are checked. For example, RPID 3032 gives 32,
        /// which is in forcedIncremental, so the cumulative view is disabled unless the item is
        /// user defined.
        /// </summary>
        private bool IsCumulativeEnabled(CatalogItemReference catRef)
        {
            var id = catRef.RPID % 1000;
            return catRef.IsUserDefined || !forcedIncremental.Contains(id);
        }

        /// <summary>
        /// Copies the adapter's notes into the note container; how repeated calls treat existing
        /// notes is up to the container's AddRange.
        /// </summary>
        public void LoadLegacyCellNotes()
        {
            LoadLegacyCellNotes(_adapter);
        }
        public void LoadLegacyCellNotes(IInputAdapter adapter)
        {
            _cellNoteContainer.AddRange(adapter.GetCellNotes());
        }

        public IEnumerable<KeyValuePair<CellIndexes, string>> GetCellNotes()
        {
            return _cellNoteContainer.GetCellNotes();
        }

        public void DeleteCellNotes()
        {
            _cellNoteContainer.ClearAll();
        }

        public IRelativeAxis DevelopmentAxis => _devAxis();

        public IAbsoluteAxis ExposureAxis
        {
            get { return _expoAxisOverride ?? _segment.ExposureAxis; }
        }

        /// <summary>
        /// Null when the adapter has a single development column.
        /// </summary>
        public IDataTable Incremental => _incremental;

        /// <summary>
        /// Null when IsCumulativeEnabled rejected the catalog item.
        /// </summary>
        public IDataTable Cumulative => _cumulative;

        public bool IsResizable => _adapter.IsResizable;

        public string NumberFormat => _adapter.NumberFormat;

        public IObservable<TableUpdate> Updated => _updated;

        public ISegmentModel Segment => _segment;

        public CatalogItemReference CatalogRef { get; private set; }

        public IList<FormulaToken> Formula => _adapter.GetFormula();

        /// <summary>
        /// When the segment names a target summary report (a non-zero RPID), that report is the
        /// only source; otherwise sources come from the adapter's formula sources, or there are
        /// none when there is no formula.
        /// </summary>
        public IEnumerable<ITableReference> SourceTables
        {
            get
            {
                var targetRpid = _segment.GetTargetSummaryReport(CatalogRef);
                if (targetRpid != 0)
                {
                    return new[] { _segment.GetReference(targetRpid, DataObjectType.SummaryReport) };
                }
                return Formula == null ? Enumerable.Empty<ITableReference>() : _segment.GetSourceTables(_adapter.GetSources());
            }
        }

        public ITableReference GetReference()
        {
            return _segment.GetReference(CatalogRef.RPID);
        }

        /// <summary>
        /// Falls back to the segment's default footnote when the adapter's own is null, empty or
        /// whitespace; setting always writes to the adapter, so assigning whitespace brings the
        /// default back on read.
        /// </summary>
        public string Footnote
        {
            get
            {
                string fn = _adapter.Footnote;
                if (!String.IsNullOrWhiteSpace(fn))
                    return fn;
                return _segment.GetDefaultFootnote(CatalogRef.RPID);
            }
            set { _adapter.Footnote = value; }
        }

        public void BeginUpdate()
        {
            _adapter.BeginUpdate();
        }

        public void EndUpdate()
        {
            _adapter.EndUpdate();
        }

        public bool NotificationsDelayed => _adapter.NotificationsDelayed;

        /// <summary>
        /// The adapter does not report note edits, so a TableUpdate(0, 0) is pushed through the
        /// local subject to make Updated subscribers redraw.
        /// </summary>
        public void InsertOrUpdateCellNote(int row, int col, string note)
        {
            _cellNoteContainer.InsertOrUpdateCellNote(row, col, note);
            _localSubject.OnNext(new TableUpdate(0, 0));
        }
        public void DeleteCellNote(int row, int col)
        {
            _cellNoteContainer.DeleteCellNote(row, col);
            _localSubject.OnNext(new TableUpdate(0, 0));
        }

        public string GetCellNote(int row, int col)
        {
            return _cellNoteContainer.GetCellNote(row, col);
        }

        public bool HasCellNote(int row, int col)
        {
            return _cellNoteContainer.HasCellNote(row, col);
        }

        /// <summary>
        /// Unlike the single-note methods, bulk adds and ClearAll raise no update notification.
        /// </summary>
        public void AddRange(IEnumerable<KeyValuePair<CellIndexes, string>> notes)
        {
            _cellNoteContainer.AddRange(notes);
        }

        public void ClearAll()
        {
            _cellNoteContainer.ClearAll();
        }

        /// <summary>
        /// Notes are allowed only on cells the adapter itself reports as Editable, without the lock
        /// and read-only overrides the triangle views apply.
        /// </summary>
        public bool CanHaveCellNote(int row, int col)
        {
            return _adapter.GetCellState(row, col) == CellState.Editable;
        }

        public SourceSegmentReference SourceSegment
        {
            get
            {
                return _sourceRef;
            }
            // Throws InvalidOperationException when there is no calculated segment definition.
            // Otherwise the rule is stored there and read back, so the getter returns what the
            // definition gives back.
            set
            {
                if (_segment.CalculatedSegmentDefinition == null) throw new InvalidOperationException();
                _segment.CalculatedSegmentDefinition.SetTableRule(CatalogRef, value);
                UpdateSourceSegment();
            }
        }


        public IObservable<string> SegmentFormulaChanged => _segmentFormulaChanged.AsObservable();

        public bool IsHistoricalArray => _adapter.IsHistoricalArray;

        private void UpdateSourceSegment()
        {
            var reference = _segment.CalculatedSegmentDefinition?.GetTableRule(CatalogRef);
            // reload is true only when the rule switches between unset (default) and set.
            // Replacing one source with another skips the read-only update and refresh, but still
            // republishes the formula string.
            bool reload = (_sourceRef == default(SourceSegmentReference)) != (reference == default(SourceSegmentReference));
            _sourceRef = reference;
            if (reload)
            {
                UpdateReadOnly();
                _localSubject.OnNext(new TableUpdate(0, 0));
            }

            _segmentFormulaChanged.OnNext(_segment.GetSegmentFormulaString(CatalogRef));
        }

        private void UpdateReadOnly()
        {
            // The views become read-only when a source segment is set or the segment forces this
            // catalog item read-only; null views are skipped.
            bool roFlag = _sourceRef != default(SourceSegmentReference) || _segment.IsForcedReadOnly(CatalogRef);
            _cumulative?.SetReadOnly(roFlag);
            _incremental?.SetReadOnly(roFlag);
        }

        /// <summary>
        /// Silently returns when the segment locks this table or reports a formula-driven source
        /// for it.
        /// </summary>
        public void FillBlanks(double value, bool allCells)
        {
            if (_segment.IsLocked(_adapter.CatalogRef)) return;
            if (_segment.HasFormulaDrivenSource(_adapter.GetId())) return;
            _adapter.FillBlanks(value, allCells);
        }

        /// <summary>
        /// Fills the caller's jagged array in place; the array's shape decides which cells are
        /// read, so rows may differ in length.
        /// </summary>
        public void CopyTo(double[][] data, bool cumulative)
        {
            for (int i = 0; i < data.Length; i++)
            {
                var row = data[i];
                for (int j = 0; j < row.Length; j++)
                {
                    row[j] = cumulative ? _adapter.GetCumulativeValue(i, j) : _adapter.GetValue(i, j);
                }
            }
        }

        public int TranslateColumn(int row, int column)
        {
            return _adapter.TranslateColumn(row, column);
        }

        /// <summary>
        /// Sets both views' read-only flag directly, without the source-segment rule, until
        /// UpdateReadOnly next runs; then raises a refresh.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "enable")]
        /// <summary>
        /// Enables/disables the formulaDriven editing mode. currently related to summaryReport only
        /// </summary>
        public void SetFormulaDriven(bool enable)
        {
            _cumulative?.SetReadOnly(enable);
            _incremental?.SetReadOnly(enable);
            Refresh();
        }

        public void UpdateWeight(int id1, int id2, int row, double value)
        {
            _segment.UpdateWeight(id1, id2, row, value);
        }

        public void Refresh()
        {
            _localSubject.OnNext(new TableUpdate(0, 0));
        }

        /// <summary>
        /// Checked against RPID modulo 1000 in IsCumulativeEnabled; a match turns off the
        /// cumulative view.
        /// </summary>
        static HashSet<int> forcedIncremental = new HashSet<int> { 802, 32, 145, 150, 478, 450, 451 };
    }

    /// <summary>
    /// Shared base for the two views over one adapter. Counts come from the adapter, cell states
    /// are adjusted for locks and forced read-only, and subclasses decide whether values are raw or
    /// cumulative.
    /// </summary>
    internal abstract class TriangleAdapter : IDataTable
    {
        protected readonly IInputAdapter _adapter;
        private readonly ISegmentModel _segmentModel;
        private bool _forceReadOnly;
        private bool _locked;

        public abstract double GetValue(int expoIndex, int devIndex);

        protected abstract void InternalSetValue(int expoIndex, int devIndex, double val);

        protected abstract void InternalCopyFrom(IDataTable src);

        internal void SetReadOnly(bool readOnly)
        {
            _forceReadOnly = readOnly;
        }

        internal TriangleAdapter(ISegmentModel segmentModel, IInputAdapter adapter, bool forceReadOnly)
        {
            _adapter = adapter;
            _forceReadOnly = forceReadOnly;
            _segmentModel = segmentModel;
        }

        /// <summary>
        /// Dimension 0 is exposure and 1 is development; any other value throws ArgumentException.
        /// </summary>
        public int GetCount(int n)
        {
            switch (n)
            {
                case 0:
                    return _adapter.ExposureCount;
                case 1:
                    return _adapter.DevelopmentCount;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Undefined cells stay Undefined, and a locked catalog item makes every other cell
        /// ReadOnly. Otherwise forced read-only turns only Editable into ReadOnly and leaves other
        /// states unchanged.
        /// </summary>
        public CellState GetCellState(int expoIndex, int devIndex)
        {
            var baseState = _adapter.GetCellState(expoIndex, devIndex);
            if (baseState == CellState.Undefined)
            {
                return baseState;
            }
            return _segmentModel.IsLocked(_adapter.CatalogRef) ? CellState.ReadOnly : ForceReadOnly(baseState);
        }

        public bool IsReadOnly => _adapter.IsReadOnly;

        private CellState ForceReadOnly(CellState actual)
        {
            return (_forceReadOnly && actual == CellState.Editable) ? CellState.ReadOnly : actual;
        }

        public void SetValue(int expoIndex, int devIndex, double val)
        {
            InternalSetValue(expoIndex, devIndex, val);
        }

        public void CopyFrom(IDataTable src)
        {
            InternalCopyFrom(src);
        }

        public void SetLocked(bool value)
        {
            _locked = value;
        }
    }

    internal class IncrementalTriangleAdapter : TriangleAdapter
    {
        public IncrementalTriangleAdapter(ISegmentModel segmentModel, IInputAdapter adapter, bool forceReadOnly) : base(segmentModel, adapter, forceReadOnly) { }

        public override double GetValue(int expoIndex, int devIndex)
        {
            return _adapter.GetValue(expoIndex, devIndex);
        }

        protected override void InternalSetValue(int expoIndex, int devIndex, double val)
        {
            _adapter.SetValue(expoIndex, devIndex, val);
        }

        /// <summary>
        /// A null source is ignored; otherwise each cell within the adapter's current bounds is
        /// read from the source at the same indices.
        /// </summary>
        protected override void InternalCopyFrom(IDataTable source)
        {
            if (source != null)
            {
                for (int i = 0; i < _adapter.ExposureCount; i++)
                    for (int j = 0; j < _adapter.DevelopmentCount; j++)
                        _adapter.SetValue(i, j, source.GetValue(i, j));
            }
        }
    }

    internal class CumulativeTriangleAdapter : TriangleAdapter
    {
        public CumulativeTriangleAdapter(ISegmentModel segmentModel, IInputAdapter adapter, bool forceReadOnly) : base(segmentModel, adapter, forceReadOnly) { }

        public override double GetValue(int expoIndex, int devIndex)
        {
            return _adapter.GetCumulativeValue(expoIndex, devIndex);
        }

        protected override void InternalSetValue(int expoIndex, int devIndex, double val)
        {
            _adapter.SetCumulativeValue(expoIndex, devIndex, val);
        }

        /// <summary>
        /// The whole source table is handed to the adapter, which does the cumulative bulk copy.
        /// </summary>
        protected override void InternalCopyFrom(IDataTable src)
        {
            _adapter.SetCumulativeValues(src);
        }
    }
}
