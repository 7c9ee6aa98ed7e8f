/*
 * Presents a factor exhibit as a vertical stack of row blocks placed around the loss triangle,
 * which the adapter serves directly. The blocks hold statistics, statistic factors, external and
 * historical factors, tail-factor curves, selected and interpolated selections, interpolation rows
 * and interpolated ages, all read through one IExhibitAdapter and the owning segment. Every
 * adapter notification goes through OnAdapterUpdated. That method either queues it while a
 * BeginUpdate/EndUpdate bracket is open, or switches optional blocks on or off, re-applies factor
 * references, schedules payment-pattern recalculation and republishes on Updated. The selected and
 * interpolated blocks fill each column from a manual override, or else from a default reference
 * into another block, clamped by floor and ceiling and optionally smoothed over smoothing ranges.
 * Smoothing ranges and historical factors are kept here, and triangle ranges are mirrored into the
 * adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Prirebex.Model.Interface;

namespace Prirebex.Model.ReservePro
{
    /// <summary>
    /// Offers two addressing schemes: plain (row, column) accessors for the triangle, and (block
    /// type, relative index, column) accessors for the stacked blocks. In every block-level
    /// accessor that tests for it, the Triangle block type is sent straight to the adapter instead
    /// of through the block manager.
    /// </summary>
    public class ExhibitModel : IExhibitModel
    {
        /// <summary>
        /// Source of the axes, the shape notifications, the payment-pattern plumbing and the
        /// formula-driven table lookups used throughout.
        /// </summary>
        private readonly ISegmentModel _segment;
        private readonly IExhibitAdapter _adapter;
        /// <summary>
        /// Holds one provider per ExhibitBlockType. Code here treats a null from a block lookup as
        /// a block the exhibit currently lacks, so the Selected and Interpolated accessors can be
        /// null.
        /// </summary>
        private readonly BlockManager<ExhibitModel, ExhibitBlockType> _block;
        /// <summary>
        /// Stays null until InitializeHistory or the first SaveCurrentFactors. It is ordered by
        /// HistoricalFactorComparer, so an entry the comparer considers equal is replaced by a
        /// Remove followed by an Add.
        /// </summary>
        private SortedSet<HistoricalFactor> _history;
        /// <summary>
        /// The only stream exposed as Updated. It completes when the adapter's update stream
        /// completes, and it also carries the model's own notifications such as cell-note and
        /// source-segment changes.
        /// </summary>
        private Subject<TableUpdate> _localSubject = new Subject<TableUpdate>();
        /// <summary>
        /// Depth of nested BeginUpdate calls. While it is above zero, OnAdapterUpdated queues
        /// notifications in _pending instead of acting on them.
        /// </summary>
        private int _updating;
        private readonly ICellNoteContainer _triangleCellNoteContainer;
        private readonly ICellNoteContainer _selectedCellNoteContainer;
        private readonly ICellNoteContainer _interpolatedCellNoteContainer;
        private SourceSegmentReference _sourceRef;
        /// <summary>
        /// Seeded with an empty string, so a new subscriber gets the latest segment formula string
        /// at once.
        /// </summary>
        private BehaviorSubject<string> _segmentFormulaChanged = new BehaviorSubject<string>(String.Empty);
        /// <summary>
        /// Row whose values feed the tail-factor analysis. When it is null, the adapter is told not
        /// to keep a tail analysis, and neither refresh path recomputes one.
        /// </summary>
        private ExhibitReference _tfaSource;
        /// <summary>
        /// Re-entry guard for RefreshFactorReferences. It is raised only when a tail-analysis
        /// circular reference is found, and it is reset in that method's finally block.
        /// </summary>
        private int _updateCount;
        /// <summary>
        /// Lazily built list behind ExternalFactors. It is cleared on every adapter notification
        /// and on options updates, so it is rebuilt on the next read.
        /// </summary>
        private List<ISeriesModel> _cachedExternalFactors;
        /// <summary>
        /// Notifications held back during an update bracket. EndUpdate collapses them into at most
        /// one replay of a shape or any-change update, or else replays each remaining kind.
        /// </summary>
        private HashSet<TableUpdate> _pending;

        /// <summary>
        /// The order of steps matters. The block manager must exist and be configured before the
        /// first OnAdapterUpdated, because that call sets block activity and reads the Selected and
        /// Interpolated blocks.
        /// </summary>
        public ExhibitModel(ISegmentModel segment, IExhibitAdapter adapter, ICellNoteContainerProvider cellNoteContainerProvider)
        {
            _pending = new HashSet<TableUpdate>();
            // Triangle notes are wrapped so that every edit made through the container also raises
            // a model notification. The selected and interpolated containers below are handed to
            // their blocks instead.
            _triangleCellNoteContainer = new TriangleNoteWrapper(this, cellNoteContainerProvider.GetBlockContainer(String.Empty));
            _selectedCellNoteContainer = cellNoteContainerProvider.GetBlockContainer(nameof(ExhibitBlockType.Selected));
            _interpolatedCellNoteContainer = cellNoteContainerProvider.GetBlockContainer(nameof(ExhibitBlockType.SelectedInterpolated));
            
            // Must come before ConfigureBlocks and before anything reads _block, because this call
            // assigns _block through its out parameter.
            BlockManager.BuildItWith(this, out _block);

            _segment = segment;
            // A segment shape change triggers a tail-analysis recompute (if it auto-refreshes), a
            // rebuild of the historical rows and an RpAnyChanged notification.
            _segment.ShapeChanged.Subscribe(OnShapeChanged);
            _adapter = adapter;
            CatalogRef = _adapter.CatalogRef;
            // Selected-factor-changed and interpolation-updated notifications are filtered out of
            // this subscription. They therefore neither reach OnAdapterUpdated nor clear the
            // external-factor cache by this path.
            _adapter.Updated
                .Where(tu => tu.UpdateType != RpUpdateType.RpSelectedFactorChanged && tu.UpdateType != RpUpdateType.InterpolationUpdated)
                .Subscribe(OnAdapterUpdated, OnAdapterCompleted);

            // Keeps CatalogRef in step with the adapter after a definition update; many calls
            // below key on CatalogRef.RPID.
            _adapter.Updated
                .Where(tu => tu.UpdateType == RpUpdateType.DefinitionUpdated)
                .Subscribe(tu => CatalogRef = _adapter.CatalogRef);

            // Registers the block types first, so the forced RpAnyChanged on the next line can set
            // the activity of the optional blocks through OnShapeUpdated.
            ConfigureBlocks();
            // RpAnyChanged counts as a shape update, so this initial call activates the optional
            // blocks, re-applies references, schedules payment-pattern work and publishes the
            // update.
            OnAdapterUpdated(new TableUpdate(RpUpdateType.RpAnyChanged));

            // The table rule behind SourceSegment comes from the calculated segment definition, so
            // the rule is reloaded whenever that definition changes.
            _segment.PropertyChanged.Where(b => b == nameof(ISegmentModel.CalculatedSegmentDefinition))
                .Subscribe(_ => UpdateSourceSegment());

            // Starts empty here; InitializeSmoothingRanges later replaces the list wholesale.
            SmoothingRanges = new List<ExhibitSmoothingRange>();
            UpdateSourceSegment();
        }

        /// <summary>
        /// Double dispatch: the visitor receives the concrete ExhibitModel and picks its own
        /// overload.
        /// </summary>
        public T Visit<T>(ITableModelVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        public IList<ExhibitSmoothingRange> SmoothingRanges { get; private set; }

        /// <summary>
        /// Reads NaN when there is no Selected block, and a write is dropped in that case. A write
        /// re-clamps and rewrites every selected column, then raises a Selections notification
        /// inside a TableUpdateLock scope.
        /// </summary>
        public double DefaultFactor
        {
            get => Selected?.DefaultFactor ?? Double.NaN;
            set
            {
                if (Selected == null) return;
                using (TableUpdateLock.Lock(this))
                {
                    Selected.DefaultFactor = value;
                    NotifySelectedBlockChanged();
                }
            }
        }

        /// <summary>
        /// Same pattern as DefaultFactor. A new floor re-clamps the ceiling and the default in the
        /// Selected block, then rewrites all its columns.
        /// </summary>
        public double Floor
        {
            get => Selected?.Floor ?? Double.NaN;
            set
            {
                if (Selected == null) return;

                using (TableUpdateLock.Lock(this))
                {
                    Selected.Floor = value;
                    NotifySelectedBlockChanged();
                }
            }
        }

        /// <summary>
        /// Same pattern as Floor. The Selected block keeps the ceiling it was given but clamps with
        /// an adjusted ceiling that never drops below the floor.
        /// </summary>
        public double Ceiling
        {
            get => Selected?.Ceiling ?? Double.NaN;
            set
            {
                if (Selected == null) return;

                using (TableUpdateLock.Lock(this))
                {
                    Selected.Ceiling = value;
                    NotifySelectedBlockChanged();
                }
            }
        }

        /// <summary>
        /// The block types configured with false are exactly those whose IsActive OnShapeUpdated
        /// sets from the adapter. Selected and Interpolated also receive factories that return
        /// their cell-note containers.
        /// </summary>
        private void ConfigureBlocks()
        {
            _block.Configure(ExhibitBlockType.Statistics).ToUse<StatisticsBlock>(true);
            _block.Configure(ExhibitBlockType.StatisticsFactors).ToUse<StatisticFactorsBlock>(true);
            _block.Configure(ExhibitBlockType.ExternalFactors).ToUse<ExternalFactorsBlock>(true);
            _block.Configure(ExhibitBlockType.HistoricalFactors).ToUse<HistoricalFactorsBlock>(true);
            _block.Configure(ExhibitBlockType.TailAnalysis).ToUse<TailFactorBlock>(false);
            _block.Configure(ExhibitBlockType.Selected).ToUse<SelectedBlock>(false, () => _selectedCellNoteContainer);
            _block.Configure(ExhibitBlockType.Interpolated).ToUse<InterpolatedBlock>(false, () => _interpolatedCellNoteContainer);
            _block.Configure(ExhibitBlockType.Interpolation).ToUse<InterpolationBlock>(false);
            _block.Configure(ExhibitBlockType.InterpolationAges).ToUse<InterpolationAgesBlock>(false);
        }

        /// <summary>
        /// Reacts to a segment-level shape change. Historical rows are rebuilt because
        /// GetVisibleHistory filters and maps them against the segment.
        /// </summary>
        private void OnShapeChanged(RpShape shape)
        {
            if (_tfaSource != null && _tfaSource.AutoRefresh)
            {
                InternalRefreshTailFactorAnalysis();
            }

            _block.IfActiveThenDo<HistoricalFactorsBlock>(b => b.Update());
            _localSubject.OnNext(new TableUpdate(RpUpdateType.RpAnyChanged));
        }

        /// <summary>
        /// Central handler for adapter and model notifications. The external-factor cache is
        /// cleared even when the notification is only queued, so a read during a bracket still
        /// rebuilds it.
        /// </summary>
        private void OnAdapterUpdated(TableUpdate tu)
        {
            ClearCachedExternalFactors();
            if (_updating > 0)
            {
                _pending.Add(tu);
            }
            else
            {
                // Shape updates re-evaluate which optional blocks exist and re-apply factor
                // references. Selection-only updates skip this, which keeps
                // NotifySelectedBlockChanged from re-entering the reference refresh.
                if (IsShapeUpdate(tu))
                {
                    OnShapeUpdated();
                }
                // A deleted definition detaches this table as a formula-driven source. Any other
                // notification schedules the payment-pattern rebuild keyed by this table's id and
                // the method name, with IsPaymentPatternSource passed as the condition argument.
                if (tu.UpdateType == RpUpdateType.DefinitionDeleted)
                {
                    _segment.ClearFormulaDrivenSource(CatalogRef.RPID, true);
                }
                else
                {
                    _segment.ScheduleDelayedExecution(
                        Tuple.Create(CatalogRef.RPID, nameof(UpdatePaymentPatternArrays)),
                        UpdatePaymentPatternArrays, IsPaymentPatternSource);
                }
                // Published last, after block activity and references already reflect the change.
                _localSubject.OnNext(tu);
            }
        }

        /// <summary>
        /// Condition handed to the segment's delayed scheduler together with
        /// UpdatePaymentPatternArrays.
        /// </summary>
        private bool IsPaymentPatternSource()
        {
            return _segment.IsPaymentPatternSource(CatalogRef.RPID);
        }

        /// <summary>
        /// Every update type other than the four listed counts as a shape update. For example,
        /// RpAnyChanged and DefinitionUpdated return true, while Selections and
        /// InterpolatedFactorUpdated return false.
        /// </summary>
        private bool IsShapeUpdate(TableUpdate tu)
        {
            return tu.UpdateType != RpUpdateType.DefinitionDeleted &&
                   tu.UpdateType != RpUpdateType.InterpolationUpdated &&
                   tu.UpdateType != RpUpdateType.InterpolatedFactorUpdated &&
                   tu.UpdateType != RpUpdateType.Selections;
        }

        /// <summary>
        /// Block activity follows the adapter. Tail analysis is active only when the adapter has
        /// one, and the three interpolation blocks go on or off together with the selected
        /// interpolated series.
        /// </summary>
        private void OnShapeUpdated()
        {
            _block[ExhibitBlockType.TailAnalysis].IsActive = _adapter.HasTailAnalysis;
            _block[ExhibitBlockType.Selected].IsActive = _adapter.Selected != null;

            bool hasInterpolated = _adapter.SelectedInterpolated != null;
            _block[ExhibitBlockType.Interpolated].IsActive = hasInterpolated;
            _block[ExhibitBlockType.Interpolation].IsActive = hasInterpolated;
            _block[ExhibitBlockType.InterpolationAges].IsActive = hasInterpolated;
            // Runs after the activity flags are set, so only blocks that are now active are
            // refreshed.
            RefreshFactorReferences();
        }

        /// <summary>
        /// Cell-note edits change no values; they are announced with the same two-argument update
        /// used by the other non-data notifications here.
        /// </summary>
        private void OnCellNoteUpdated()
        {
            _localSubject.OnNext(new TableUpdate(0, 0));
        }

        /// <summary>
        /// Completing the adapter stream completes Updated for all subscribers.
        /// </summary>
        private void OnAdapterCompleted()
        {
            _localSubject.OnCompleted();
        }

        /// <summary>
        /// Recomputes an auto-refreshing tail analysis, then rewrites every column of the active
        /// Selected and Interpolated blocks from their overrides and defaults.
        /// </summary>
        private void RefreshFactorReferences()
        {
            // Returns at once when the guard is raised, which happens only while a circular tail
            // reference is being recomputed below. A nested call reached from the tail recompute
            // therefore does nothing.
            if (_updateCount >= 1) return;

            try
            {
                if (_tfaSource != null && _tfaSource.AutoRefresh)
                {
                    // The circular case raises the guard before the recompute, so re-entry during
                    // InternalRefreshTailFactorAnalysis is cut off.
                    if (CheckIfTfaCircularReference())
                    {
                        ++_updateCount;
                    }
                    InternalRefreshTailFactorAnalysis();
                }

                _block.IfActiveThenDo<SelectedBlock>(b => b.Refresh());
                _block.IfActiveThenDo<InterpolatedBlock>(b => b.Refresh());
            }
            finally
            {
                // Always cleared, so the guard never outlives one outer call.
                _updateCount = 0;
            }
        }

        /// <summary>
        /// Reports a loop when the tail source is the Selected or Default row and some selected
        /// column both defaults to the tail-analysis block and lies in a Selected-block smoothing
        /// range. Such ranges are stored with row -1 (RemoveSmoothingRangesOutOfValidTriangle
        /// shifts that to row 0, the Default row). Columns 0 to DevelopmentCount-2 are checked.
        /// </summary>
        public bool CheckIfTfaCircularReference()
        {
            if (_tfaSource != null)
            {
                for (int col = 0; col < _adapter.DevelopmentCount - 1; col++)
                {
                    if ((IsSelectedRow(_tfaSource) || IsDefaultRow(_tfaSource)) && Selected.GetReference(col)?.Block == ExhibitBlockType.TailAnalysis && IsInASmoothingRange(ExhibitBlockType.Selected, -1, col))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Feeds the adapter the current points of the tail source row; GetPointsForTfa zeroes
        /// columns that would read back tail-derived values.
        /// </summary>
        private void InternalRefreshTailFactorAnalysis()
        {
            if (_tfaSource != null)
            {
                _adapter.UpdateTailFactorAnalysis(GetPointsForTfa(_tfaSource));
            }
        }

        /// <summary>
        /// A source without auto-refresh is recomputed here explicitly. An auto-refreshing one is
        /// recomputed inside RefreshFactorReferences, so neither kind is computed twice by this
        /// call.
        /// </summary>
        public void RefreshTailFactorAnalysis()
        {
            using (TableUpdateLock.Lock(this))
            {
                // The lock scope wraps the recompute, the reference refresh and the Selections
                // notification together.
                if (_tfaSource != null && !_tfaSource.AutoRefresh)
                {
                    InternalRefreshTailFactorAnalysis();
                }
                RefreshFactorReferences();
                NotifySelectedBlockChanged();
            }
        }

        /// <summary>
        /// Applies the same override reset to the selected and interpolated blocks; an absent block
        /// is skipped by the null-conditional call.
        /// </summary>
        internal void ResetFactors(bool clearFactors)
        {
            ResetFactors(_block.GetBlock<SelectedBlock>(), clearFactors);
            ResetFactors(_block.GetBlock<InterpolatedBlock>(), clearFactors);
        }

        /// <summary>
        /// For each present block, gives the last column the default reference of the column before
        /// it.
        /// </summary>
        internal void ExtendDefaults()
        {
            _block.GetBlock<SelectedBlock>()?.ExtendDefaults();
            _block.GetBlock<InterpolatedBlock>()?.ExtendDefaults();
        }
        
        private void ResetFactors(IFactorSeries factors, bool clearFactors)
        {
            factors?.ResetOverrides(clearFactors);
        }

        public void LoadLegacyCellNotes()
        {
            LoadLegacyCellNotes(_adapter);
        }

        /// <summary>
        /// Triangle notes are copied unchanged. Factor-row notes are moved down one row, so a note
        /// stored at row 0 lands on row 1, the Manual row, which is the only row where
        /// SelectedBlock allows notes.
        /// </summary>
        public void LoadLegacyCellNotes(IExhibitAdapter adapter)
        {
            _triangleCellNoteContainer.AddRange(adapter.GetCellNotes());
            if (adapter.Selected != null)
            {
                // Adding through the SelectedBlock's own container does not notify; only the
                // triangle wrapper raises OnCellNoteUpdated.
                _selectedCellNoteContainer.AddRange(adapter.Selected.GetCellNotes().Select(AdjustFactorsRowIndex));
            }
            if (adapter.SelectedInterpolated != null)
            {
                _interpolatedCellNoteContainer.AddRange(adapter.SelectedInterpolated.GetCellNotes().Select(AdjustFactorsRowIndex));
            }
        }

        /// <summary>
        /// Keeps the column and the note text and only adds one to the row.
        /// </summary>
        private KeyValuePair<CellIndexes, string> AdjustFactorsRowIndex(KeyValuePair<CellIndexes, string> arg)
        {
            var indexes = new CellIndexes {Row = arg.Key.Row + 1, Col = arg.Key.Col};

            return new KeyValuePair<CellIndexes, string>(indexes, arg.Value);
        }

        public ISegmentModel Segment => _segment;

        /// <summary>
        /// For the Selected block, every column up to DevelopmentAxis.Count-1 counts as valid. For
        /// other blocks, the scan starts one past the last column and steps left while the cell is
        /// Unavailable.
        /// </summary>
        int LastValidColumnIndexPerRow(ExhibitBlockType blockType, int row)
        {
            if (blockType == ExhibitBlockType.Selected)
            {
                //default row values are per column so 
                //last valid column index per row is same as DevelopmentAxis.Count - 1
                return DevelopmentAxis.Count - 1;
            }
            else
            {
                // Example: with 10 columns, where columns 10, 9, 8 and 7 are Unavailable and
                // column 6 is not, the result is 6. A partial-period triangle lowers it to 5.
                int column = DevelopmentAxis.Count;
                var state = GetCellState(blockType, row, column);
                // If every cell is unavailable, the loop ends after probing column -1 and returns
                // -1, or -2 for a partial-period triangle.
                while (state == CellState.Unavailable && column >= 0)
                {
                    column--;
                    state = GetCellState(blockType, row, column);
                }

                // A partial period makes the last available triangle column invalid as well, so
                // the limit moves one further left.
                if (blockType == ExhibitBlockType.Triangle && _segment.IsPartialPeriod())
                {
                    column--;
                }

                return column;
            }
        }

        /// <summary>
        /// Collects first and removes afterwards because the list cannot change during its own
        /// foreach. One RpAnyChanged notification follows the removal.
        /// </summary>
        public void RemoveSmoothingRangesOutOfValidTriangle()
        {
            List<ExhibitSmoothingRange> smoothingRangesList = new List<ExhibitSmoothingRange>();

            foreach (ExhibitSmoothingRange sr in SmoothingRanges)
            {
                int smoothingRangeRow = sr.Row;
                //default row values are per column so the start row index maps to Selected block LTP Selected row
                if (sr.BlockType == ExhibitBlockType.Selected)
                {
                    smoothingRangeRow++;
                }

                // Selected-block ranges are stored one row above the row they are checked against,
                // hence the increment before the lookup.
                int maxEndingColumn_perRow = LastValidColumnIndexPerRow(sr.BlockType, smoothingRangeRow);

                //need to delete cell only if ending column is greater than or equal to the valid triangle cells on that particular row
                if (sr.EndingColumn >= maxEndingColumn_perRow)
                {
                    smoothingRangesList.Add(sr);
                }
            }

            RemoveSmoothingRanges(smoothingRangesList);
        }

        /// <summary>
        /// Only Selected-block ranges are considered. With 10 development columns the limit is 9;
        /// deleting 2 columns gives a cutoff of 7, so ranges ending at 8 or 9 are removed and one
        /// ending at 7 stays.
        /// </summary>
        public void RemoveSmoothingRangesFromDefaultRowByNumberOfColumnsDeleted(int numberOfColumnsToBeDeleted)
        {
            List<ExhibitSmoothingRange> smoothingRangesList = new List<ExhibitSmoothingRange>();
            foreach (ExhibitSmoothingRange sr in SmoothingRanges)
            {
                int smoothingRangeRow = sr.Row;
                //default row values are per column so the start row index maps to Selected block LTP Selected row
                if (sr.BlockType == ExhibitBlockType.Selected)
                {
                    smoothingRangeRow++;
                    int numberOfDevelopmentPeriods = DevelopmentAxis.Count;
                    int maxEndingColumn_perRow = LastValidColumnIndexPerRow(sr.BlockType, smoothingRangeRow);
                    //if the last diagonal has valid factors, it becomes an invalid cell similar to triangle table
                    if (maxEndingColumn_perRow == numberOfDevelopmentPeriods)
                    {
                        maxEndingColumn_perRow = maxEndingColumn_perRow - 1;
                    }
                    // The cutoff is the last valid column minus the number of columns about to
                    // disappear.
                    int endingColumn = maxEndingColumn_perRow - numberOfColumnsToBeDeleted;
                    //ending column of the smoothing range needs to be greater than the deleting column total
                    if (sr.EndingColumn > endingColumn)
                    {
                        smoothingRangesList.Add(sr);
                    }
                }
            }
            RemoveSmoothingRanges(smoothingRangesList);
        }

        /// <summary>
        /// Both ends are inclusive: a range from 2 to 4 contains columns 2, 3 and 4.
        /// </summary>
        public bool IsInASmoothingRange(ExhibitBlockType blockType, int row, int col)
        {
            foreach (ExhibitSmoothingRange sr in SmoothingRanges)
            {
                if (sr.BlockType == blockType && sr.Row == row && sr.StartingColumn <= col && sr.EndingColumn >= col)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The first matching range decides. A one-column range (start equal to end) reports Left,
        /// because the start test comes first.
        /// </summary>
        public SmoothingRangePosition GetSmoothingRangePosition(ExhibitBlockType blockType, int row, int col)
        {
            foreach (ExhibitSmoothingRange sr in SmoothingRanges)
            {
                if (sr.BlockType == blockType && sr.Row == row && sr.StartingColumn == col)
                {
                    return SmoothingRangePosition.Left;
                }
                else if (sr.BlockType == blockType && sr.Row == row && sr.EndingColumn == col)
                {
                    return SmoothingRangePosition.Right;
                }
                else if (sr.BlockType == blockType && sr.Row == row && (sr.StartingColumn < col && sr.EndingColumn > col))
                {
                    return SmoothingRangePosition.Middle;
                }
            }

            return SmoothingRangePosition.None;
        }

        /// <summary>
        /// A Triangle lookup matches ranges by row whatever their block type. Any other block type
        /// matches any Selected-block range, whatever the row. The first range covering the column
        /// is returned, or null.
        /// </summary>
        public ExhibitSmoothingRange GetSmoothingRange(int row, int col, ExhibitBlockType blockType)
        {
            foreach (ExhibitSmoothingRange sr in SmoothingRanges)
            {
                if ((blockType == ExhibitBlockType.Triangle ? sr.Row == row : sr.BlockType == ExhibitBlockType.Selected) && (sr.StartingColumn <= col && sr.EndingColumn >= col))
                {
                    return sr;
                }
            }

            return null;
        }

        /// <summary>
        /// Triangle ranges are also pushed to the adapter with the final flag true. Selected-block
        /// ranges live only in this list, because SelectedBlock computes their smoothing itself.
        /// </summary>
        public void AddSmoothingRanges(ExhibitSmoothingRange smoothingRange)
        {
            SmoothingRanges.Add(smoothingRange);

            // The final notification goes through OnAdapterUpdated, so inside an update bracket it
            // is queued instead of published.
            if (smoothingRange.BlockType == ExhibitBlockType.Triangle)
            {
                _adapter.AddSmoothingRange(smoothingRange.Row, smoothingRange.StartingColumn, smoothingRange.EndingColumn, smoothingRange.SmoothingType, true);
            }

            OnAdapterUpdated(new TableUpdate(RpUpdateType.RpAnyChanged));
        }

        /// <summary>
        /// Batch form: every range is added before a single RpAnyChanged notification is raised.
        /// </summary>
        public void AddSmoothingRanges(IEnumerable<ExhibitSmoothingRange> smoothingRanges)
        {
            foreach (ExhibitSmoothingRange smoothingRange in smoothingRanges)
            {
                SmoothingRanges.Add(smoothingRange);
                if (smoothingRange.BlockType == ExhibitBlockType.Triangle)
                {
                    _adapter.AddSmoothingRange(smoothingRange.Row, smoothingRange.StartingColumn, smoothingRange.EndingColumn, smoothingRange.SmoothingType, true);
                }
            }
            OnAdapterUpdated(new TableUpdate(RpUpdateType.RpAnyChanged));
        }

        /// <summary>
        /// List.Remove drops the first item equal to each argument. Triangle ranges are also
        /// removed from the adapter by row and column span, followed by one RpAnyChanged
        /// notification.
        /// </summary>
        public void RemoveSmoothingRanges(IEnumerable<ExhibitSmoothingRange> smoothingRanges)
        {
            foreach (ExhibitSmoothingRange smoothingRange in smoothingRanges)
            {
                SmoothingRanges.Remove(smoothingRange);
                if (smoothingRange.BlockType == ExhibitBlockType.Triangle)
                {
                    _adapter.RemoveSmoothingRange(smoothingRange.Row, smoothingRange.StartingColumn, smoothingRange.EndingColumn);
                }
            }

            OnAdapterUpdated(new TableUpdate(RpUpdateType.RpAnyChanged));
        }

        /// <summary>
        /// Removes every range (and its adapter copy), shifts triangle ranges by one row, then
        /// re-adds the survivors with a single notification. The range objects are changed in
        /// place, so any other holder of them sees the new rows.
        /// </summary>
        public void AdjustSmoothingRangesRows(AdjustSmoothingRangesDirection direction, bool hasAllPrior = false)
        {
            var tempSmoothingRanges = new List<ExhibitSmoothingRange>(this.SmoothingRanges);
            var smoothingRangesToRemove = new List<ExhibitSmoothingRange>(SmoothingRanges);

            // First, remove all smoothing ranges.
            foreach (var smoothingRange in smoothingRangesToRemove)
            {
                SmoothingRanges.Remove(smoothingRange);
                if (smoothingRange.BlockType == ExhibitBlockType.Triangle)
                {
                    _adapter.RemoveSmoothingRange(smoothingRange.Row, smoothingRange.StartingColumn, smoothingRange.EndingColumn);
                }
            }

            // Then, add adjusted smoothing ranges based on the direction.
            var adjustedSmoothingRanges = new List<ExhibitSmoothingRange>();
            // Up moves every triangle range one row down the table; Selected-block ranges are
            // re-added unchanged.
            if (direction == AdjustSmoothingRangesDirection.Up)
            {
                foreach (var smoothingRange in new List<ExhibitSmoothingRange>(tempSmoothingRanges))
                {
                    adjustedSmoothingRanges.Add(smoothingRange);
                    // Only adjust triangle smoothing ranges.
                    if (smoothingRange.BlockType == ExhibitBlockType.Triangle)
                    {
                        smoothingRange.Row++;
                    }
                }
            }
            else
            {
                // Down moves triangle rows up by one and drops those at or above the first movable
                // row. Without hasAllPrior, row 0 is dropped and row 3 becomes 2. With
                // hasAllPrior, row 0 is kept, row 1 is dropped and row 2 becomes 1.
                var firstRow = hasAllPrior ? 1 : 0;
                foreach (var smoothingRange in tempSmoothingRanges)
                {
                    if (smoothingRange.BlockType == ExhibitBlockType.Triangle)
                    {
                        if (smoothingRange.Row == 0 && hasAllPrior)
                        {
                            adjustedSmoothingRanges.Add(smoothingRange);
                        }
                        else if (smoothingRange.Row > firstRow)
                        {
                            smoothingRange.Row--;
                            adjustedSmoothingRanges.Add(smoothingRange);
                        }
                    }
                    else
                    {
                        adjustedSmoothingRanges.Add(smoothingRange);
                    }
                }
            }
            // Re-adding pushes triangle ranges back to the adapter with their new rows and raises
            // the only notification of the whole adjustment.
            this.AddSmoothingRanges(adjustedSmoothingRanges);
        }

        /// <summary>
        /// Gathers the triangle ranges of one row, then removes them through RemoveSmoothingRanges
        /// so the adapter copies are removed too.
        /// </summary>
        public void RemoveSmoothingRangesFromTriangleByRow(int row)
        {
            List<ExhibitSmoothingRange> smoothingRangesList = new List<ExhibitSmoothingRange>();

            foreach (ExhibitSmoothingRange sr in SmoothingRanges)
            {
                if (sr.BlockType == ExhibitBlockType.Triangle && sr.Row == row)
                {
                    smoothingRangesList.Add(sr);
                }
            }

            RemoveSmoothingRanges(smoothingRangesList);
        }

        public void AdjustSmoothingRangesForPartialPeriod()
        {
            RemoveSmoothingRangesOutOfValidTriangle();
        }

        /// <summary>
        /// Asked of the segment by this table's adapter id on each read.
        /// </summary>
        public bool SuppressStatistics
        {
            get
            {
                return _segment.ShouldSuppressStatistics(_adapter.GetId());
            }
        }

        public IObservable<TableUpdate> Updated => _localSubject;

        public CatalogItemReference CatalogRef { get; private set; }

        /// <summary>
        /// A null, empty or whitespace footnote from the adapter falls back to the segment's
        /// default for this table; setting writes straight to the adapter.
        /// </summary>
        public string Footnote
        {
            get
            {
                var footnote = _adapter.Footnote;
                return !string.IsNullOrWhiteSpace(footnote) ? footnote : _segment.GetDefaultFootnote(CatalogRef.RPID);
            }
            set => _adapter.Footnote = value;
        }

        public IList<FormulaToken> Formula => _adapter.GetFormula();

        public IEnumerable<ITableReference> SourceTables => _segment.GetSourceTables(_adapter.GetSources());

        public ITableReference GetReference()
        {
            return _segment.GetReference(CatalogRef.RPID);
        }

        public IAbsoluteAxis ExposureAxis => _segment.ExposureAxis;

        public ExhibitType ExhibitType => _adapter.GetExhibitType();

        public IRelativeAxis DevelopmentAxis => _segment.DevelopmentAxis;

        public string NumberFormat => _adapter.NumberFormat;

        public double GetValue(int row, int column)
        {
            return _adapter.GetTriangleValue(row, column);
        }

        public bool GetExcluded(int row, int column)
        {
            return _adapter.IsExcluded(row, column);
        }

        public void SetExcluded(int row, int column, bool val)
        {
            _adapter.SetExcluded(row, column, val);
        }

        /// <summary>
        /// Age-to-age exhibits label columns as spans between ages; other exhibits use the plain
        /// axis label.
        /// </summary>
        public string GetColumnLabel(int column)
        {
            var axis = _segment.DevelopmentAxis;
            return _adapter.GetExhibitType() == ExhibitType.AgeToAge ? axis.GetAgeToAgeLabel(column) : axis.GetLabel(column);
        }

        /// <summary>
        /// Uses the segment's adjusted axis, the same one that interpolated ages and interpolated
        /// historical factors are measured on.
        /// </summary>
        public string GetInterpolatedColumnLabel(int column)
        {
            var axis = _segment.AdjustedDevelopmentAxis;
            return _adapter.GetExhibitType() == ExhibitType.AgeToAge ? axis.GetAgeToAgeLabel(column) : axis.GetLabel(column);
        }

        /// <summary>
        /// After the adapter drops its curves, references are re-applied so that selected columns
        /// pointing at tail analysis read fresh values, and an update is published.
        /// </summary>
        public void DeleteTailFactorAnalysys()
        {
            _adapter.DeleteTailFactorAnalysys();
            RefreshFactorReferences();
            _localSubject.OnNext(new TableUpdate(0, 0));
        }

        public IList<TFACurveData> GetTailFactorAnalysis()
        {
            return _adapter.GetTailFactorAnalysis();
        }

        public ExhibitReference GetTailFactorReference()
        {
            return _tfaSource;
        }

        private static bool IsSelectedRow(ExhibitReference r)
        {
            return r != null && r.Block == ExhibitBlockType.Selected && r.Index == (int) SelectedBlock.BlockRow.Selected;
        }

        private static bool IsDefaultRow(ExhibitReference r)
        {
            return r != null && r.Block == ExhibitBlockType.Selected && r.Index == (int) SelectedBlock.BlockRow.Default;
        }

        /// <summary>
        /// Returns DevelopmentCount-1 points (for example, 7 for 8 ages). A null reference leaves
        /// them all at 0.0.
        /// </summary>
        public double[] GetPointsForTfa(ExhibitReference exhibitReference)
        {
            var actualPoints = new double[_adapter.DevelopmentCount - 1];
            if (exhibitReference != null)
            {
                for (var i = 0; i < actualPoints.Length; i++)
                {
                    // When the source is the Selected or Default row, a column whose default
                    // refers to tail analysis is written as 0.0 instead of the row value, which
                    // would otherwise include values derived from the tail analysis itself.
                    actualPoints[i] = (IsSelectedRow(exhibitReference) || IsDefaultRow(exhibitReference)) && Selected.GetReference(i)?.Block == ExhibitBlockType.TailAnalysis ? 0.0 : GetValue(exhibitReference.Block, exhibitReference.Index, i).Value;
                }
            }

            return actualPoints;
        }

        /// <summary>
        /// Stores each curve in the adapter, records the source and activates the tail-analysis
        /// block. It then re-applies references and publishes an update.
        /// </summary>
        public void SetTailFactorAnalysis(IEnumerable<TFACurveData> tailAnalysis, ExhibitReference sourceRef)
        {
            foreach (var curve in tailAnalysis)
            {
                // With a source row, the actual points are recomputed from that row's current
                // values; without one, the points stored in the curve data are kept.
                _adapter.SetCurveData(curve.CurveType, curve.NumPoints, curve.InitialAge, curve.AgeInc, curve.FitNegative,
                    sourceRef != null ? GetPointsForTfa(sourceRef) : curve.ActualPoints, curve.ModifiedPoints,
                    curve.Exclude,
                    curve.Cutoff, curve.Constant, curve.Enabled);
            }

            // Recording the source also tells the adapter whether to keep a tail analysis.
            InitializeTailAnalysisSource(sourceRef);

            _block[ExhibitBlockType.TailAnalysis].IsActive = true;
            RefreshFactorReferences();
            _localSubject.OnNext(new TableUpdate(0, 0));
        }

        public string GetTitle(ExhibitBlockType block, int relativeIndex)
        {
            return GetBlock(block).GetTitle(relativeIndex);
        }

        public string GetAlternateTitle(ExhibitBlockType block, int relativeIndex)
        {
            return GetBlock(block).GetAlternateTitle(relativeIndex);
        }

        /// <summary>
        /// Triangle values are converted from the adapter's double; every other block answers for
        /// itself.
        /// </summary>
        public DoubleValue GetValue(ExhibitBlockType block, int relativeIndex, int secondaryIndex)
        {
            return block == ExhibitBlockType.Triangle
                ? (DoubleValue)GetValue(relativeIndex, secondaryIndex)
                : GetBlock(block).GetValue(relativeIndex, secondaryIndex);
        }

        public string GetNumberFormat(ExhibitBlockType block, int relativeIndex, int secondaryIndex)
        {
            return GetBlock(block).GetNumberFormat(relativeIndex, secondaryIndex);
        }

        /// <summary>
        /// For the triangle, the adapter decides the cell state; the states of the other blocks
        /// come from their providers.
        /// </summary>
        public CellState GetCellState(ExhibitBlockType block, int relativeIndex, int column)
        {
            return block == ExhibitBlockType.Triangle
                ? _adapter.GetCellState(relativeIndex, column)
                : GetBlock(block).GetCellState(relativeIndex, column);
        }

        /// <summary>
        /// Writes only to cells whose provider reports Editable and throws
        /// InvalidOperationException otherwise. In the Selected and Interpolated blocks that means
        /// the Manual row, and only when no source segment is set.
        /// </summary>
        public void SetValue(ExhibitBlockType blockType, int relativeIndex, int secondaryIndex, double val)
        {
            var block = GetBlock(blockType);
            if (block.GetCellState(relativeIndex, secondaryIndex) != CellState.Editable)
            {
                throw new InvalidOperationException();
            }

            block.SetValue(relativeIndex, secondaryIndex, val);
        }

        public int GetBlockLength(ExhibitBlockType block)
        {
            // A block the exhibit lacks (no tail analysis, no interpolation) has no rows; the
            // views and the spreadsheet server ask for optional blocks by their length.
            return GetBlock(block)?.Length ?? 0;
        }

        public ExhibitReference GetBlockReference(ExhibitBlockType block, int relativeIndex)
        {
            // This block value routes to the tail-analysis block with the flag bit set on the
            // index, so that block resolves a curve type to a row position; without a tail
            // analysis there is no curve to point at.
            if (block == ExhibitBlockType.TailFactorCurve)
            {
                return GetBlock(ExhibitBlockType.TailAnalysis)?.GetReference(relativeIndex | 0x100);
            }

            return GetBlock(block).GetReference(relativeIndex);
        }

        /// <summary>
        /// Delegated to the segment with this table's catalog reference.
        /// </summary>
        public IEnumerable<CatalogItemReference> GetComparableTables()
        {
            return Segment.GetComparableTables(CatalogRef);
        }

        /// <summary>
        /// Both are null while their blocks are inactive, which the factor-limit properties and the
        /// history code check before use.
        /// </summary>
        public IFactorSeries Selected => _block.GetBlock<SelectedBlock>();

        public IFactorSeries Interpolated => _block.GetBlock<InterpolatedBlock>();

        /// <summary>
        /// Closes one level of batching. The adapter's bracket is closed first, then the model
        /// replays its queued notifications only when the outermost level ends.
        /// </summary>
        public void EndUpdate()
        {
            _adapter.EndUpdate();

            // A count that falls below zero from unmatched calls is forced back to zero.
            if (Interlocked.Decrement(ref _updating) <= 0)
            {
                _updating = 0;
                try
                {
                    TableUpdate tuShape = null, tuAny = null;
                    var extras = new List<TableUpdate>();
                    // Any shape update wins and is replayed alone. Only when there is none are the
                    // remaining kinds replayed one by one. For example, {Selections,
                    // DefinitionUpdated} replays just DefinitionUpdated, and {Selections,
                    // InterpolationUpdated} replays both.
                    foreach (var tu in _pending)
                    {
                        if (IsShapeUpdate(tu))
                        {
                            tuShape = tu;
                        }
                        else if (tu.UpdateType == RpUpdateType.RpAnyChanged || tu.UpdateType == RpUpdateType.RpTableChanged)
                        {
                            tuAny = tu;
                        }
                        else 
                        {
                            extras.Add(tu);
                        }
                    }

                    // When several shape updates are queued, the one met last in the set's
                    // enumeration order is replayed.
                    if (tuAny != null || tuShape != null)
                    {
                        OnAdapterUpdated(tuShape ?? tuAny);
                    }
                    else
                    {
                        foreach (var tu in extras)
                        {
                            OnAdapterUpdated(tu);
                        }
                    }
                }
                finally
                {
                    // Cleared even if a replayed handler throws, so a failed flush does not replay
                    // again at the next EndUpdate.
                    this._pending.Clear();
                }
            }
        }

        /// <summary>
        /// Must be paired with EndUpdate. The model's counter is raised before the adapter bracket
        /// opens, so adapter notifications raised from then on are queued.
        /// </summary>
        public void BeginUpdate()
        {
            Interlocked.Increment(ref _updating);
            _adapter.BeginUpdate();
        }

        public bool NotificationsDelayed
        {
            get => _adapter.NotificationsDelayed;
        }

        /// <summary>
        /// Never null: an exhibit without history yields an empty sequence.
        /// </summary>
        public IEnumerable<HistoricalFactor> GetHistory()
        {
            return _history ?? Enumerable.Empty<HistoricalFactor>();
        }

        /// <summary>
        /// Built once per cache lifetime from the segment's external factors for this table. Series
        /// that support interpolation are wrapped with values converted by the adapter from their
        /// first period and period length.
        /// </summary>
        private IReadOnlyList<ISeriesModel> ExternalFactors
        {
            get
            {
                if (_cachedExternalFactors == null)
                {
                    IEnumerable<ISeriesModel> externalFactors = this._segment.GetExternalFactors(_adapter.CatalogRef);
                    var list = new List<ISeriesModel>();
                    foreach (ISeriesModel model in externalFactors)
                    {
                        // Other series are listed unchanged, so their values are read on demand
                        // from the original model.
                        if (model is ISupportInterpolation interpolation)
                        {
                            var interpolated = _adapter.GetInterpolatedFactors(interpolation.GetValues(),
                                interpolation.FirstPerod, interpolation.PeriodLength);
                            list.Add(new InterpolatedSeries(model, interpolated));
                        }
                        else
                        {
                            list.Add(model);
                        }
                    }

                    _cachedExternalFactors = list;
                }

                return _cachedExternalFactors;
            }
        }

        /// <summary>
        /// Called on every adapter notification and on options updates; the next ExternalFactors
        /// read rebuilds the list.
        /// </summary>
        private void ClearCachedExternalFactors()
        {
            _cachedExternalFactors = null;
        }

        private IBlockProvider GetBlock(ExhibitBlockType blockType)
        {
            return _block.GetBlock(blockType);
        }

        /// <summary>
        /// Triangle notes come from the notifying wrapper. For another block type, the result is
        /// null unless its provider implements ICellNoteContainer (among the providers here, only
        /// SelectedBlock and InterpolatedBlock do).
        /// </summary>
        public ICellNoteContainer GetCellNotes(ExhibitBlockType blockType)
        {
            if (blockType == ExhibitBlockType.Triangle)
            {
                return _triangleCellNoteContainer;
            }
            else
            {
                // A soft cast, so block types without notes give null instead of throwing.
                return _block.GetBlock(blockType) as ICellNoteContainer;
            }
        }

        /// <summary>
        /// Lazily yields the ranges of the Selected block, in list order, each time it is
        /// enumerated.
        /// </summary>
        public IEnumerable<ExhibitSmoothingRange> GetSmoothingRangesOnSelectedRow()
        {
            foreach (var smoothingRange in this.SmoothingRanges)
            {
                if (smoothingRange.BlockType == ExhibitBlockType.Selected) yield return smoothingRange;
            }
        }

        public bool ExcludesPriorRowFromStatistics()
        {
            return _adapter.ExcludesPriorRowFromStatistics();
        }

        /// <summary>
        /// Runs the rebuild inside the segment's DelayedDispatcher scope; the scope is disposed
        /// even if the rebuild throws.
        /// </summary>
        public void UpdatePaymentPatternArrays()
        {
            using (_segment.DelayedDispatcher())
            {
                UpdatePaymentPatternArraysImpl();
            }
        }

        /// <summary>
        /// Pushes this exhibit's selected factors into every input table that the segment lists as
        /// formula driven by this table, converting them with the curve type that the segment
        /// supplies for each target.
        /// </summary>
        public void UpdatePaymentPatternArraysImpl()
        {
            _segment.ForEachFormulaDrivenTargetTable(
                CatalogRef.RPID,
                (id, curveType) =>
                {
                    IInputModel target = null;
                    try
                    {
                        // A target that cannot be fetched is skipped silently, so one bad target
                        // does not stop the others.
                        target = _segment.GetInput(id);
                    }
                    catch
                    {
                        // ignored
                    }

                    if (target != null)
                    {
                        // Partial-period segments read the interpolated selections; other segments
                        // read the plain selected block.
                        var blockType = _segment.IsPartialPeriod()
                            ? ExhibitBlockType.Interpolated
                            : ExhibitBlockType.Selected;
                        var row = 0;
                        // Age-to-age exhibits use the ratio-to-ultimate row (5), and
                        // cumulative-or-ratio exhibits use row 3. Any other exhibit type reads row
                        // 0, the Default row.
                        switch (ExhibitType)
                        {
                            case ExhibitType.AgeToAge:
                                row = (int) SelectedBlock.BlockRow.RatioToUltimate;
                                break;
                            case ExhibitType.CumulativeOrRatio:
                                row = (int) InterpolatedBlock.BlockRow.Selected;
                                break;
                        }
                        // The array covers the longer of the two axes. With 10 own columns and 12
                        // target columns it holds 12 values, the last 2 being NaN.
                        var maxColumn = Math.Max(target.DevelopmentAxis.Count, DevelopmentAxis.Count);
                        double[] factors = new double[maxColumn];
                        for (var i = 0; i < maxColumn; i++)
                        {
                            // Columns beyond this exhibit's own axis are NaN.
                            var value = i < DevelopmentAxis.Count ? GetValue(blockType, row, i).Value : Double.NaN;
                            factors[i] = value;
                        }

                        // The adapter converts the factors to the target's grid, using the
                        // target's first end month, period length and column count.
                        var adapted = _adapter.GetInterpolatedFactorsForPPA(
                            curveType,
                            factors,
                            target.DevelopmentAxis.GetEndMonth(0),
                            target.DevelopmentAxis.PeriodLength,
                            target.DevelopmentAxis.Count);

                        // Results go into row 0 of the target's cumulative series, or of its
                        // incremental series when it has no cumulative one.
                        for (var i = 0; i < adapted.Length; i++)
                        {
                            (target.Cumulative ?? target.Incremental).SetValue(0, i, adapted[i]);
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Returns null, and records nothing, when the chosen series is missing or entirely NaN.
        /// </summary>
        internal HistoricalFactor SaveCurrentFactors(HistoricalFactor template, bool skipFirst)
        {
            var item = GetCurrentFactors(template, skipFirst);
            if (item != null)
            {
                if (_history == null)
                {
                    _history = LoadHistory(null);
                }

                // Removing first lets the new item replace any entry that the comparer treats as
                // the same snapshot.
                _history.Remove(item);
                _history.Add(item);
            }

            return item;
        }

        /// <summary>
        /// The template's type picks the interpolated or selected series, and skipFirst shifts the
        /// read start by one column. The template's period count sets the length.
        /// </summary>
        internal HistoricalFactor GetCurrentFactors(HistoricalFactor template, bool skipFirst)
        {
            double?[] array = GetFactorArray(
                (template.Type == HistoricalFactorsType.Interpolated) ? Interpolated : Selected,
                (skipFirst ? 1 : 0),
                template.NumberOfDevelopmentPeriods);

            if (array == null) return null;

            return template.Copy(array);
        }

        /// <summary>
        /// NaN columns become null entries, and a series with no real value yields null. For
        /// example, [1.2, NaN, 1.05] read from 0 with a count of 3 gives [1.2, null, 1.05].
        /// </summary>
        private double?[] GetFactorArray(IFactorSeries factors, int start, int count)
        {
            if (factors == null) return null;

            var crr = new double?[count];
            bool hasValue = false;
            for (var i = 0; i < count; ++i)
            {
                var val = factors.GetValue(i + start);
                if (!double.IsNaN(val))
                {
                    hasValue = true;
                    crr[i] = val;
                }
            }

            // Only a series with at least one real value produces an array.
            if (!hasValue) return null;

            return crr;
        }

        /// <summary>
        /// Sends stored history to the adapter for display. Factors whose period length differs
        /// from the current axis are skipped, and nothing happens when no history has been loaded.
        /// </summary>
        internal void UpdateHistoricalFactors(DateTime priorDate, DateTime curValDate)
        {
            if (_history == null) return;

            var firstPeriods = new Dictionary<Tuple<DateTime, HistoricalFactorsType>, int>();

            // An empty but loaded history clears the adapter's historical factors, since the loop
            // below sends nothing.
            if (!_history.Any())
            {
                _adapter.ClearHistoricalFactors();
            }

            foreach (var factor in _history)
            {
                // Factors measured on a different period length are left out.
                if (factor.LengthOfDevelopmentPeriod != DevelopmentAxis.PeriodLength) continue;

                var key = Tuple.Create(factor.ValuationDate, factor.Type);
                int firstPeriod;
                // Keyed by valuation date and type. A factor is sent when it is the first for its
                // key, or when its first period is below the one last sent for that key.
                if (!firstPeriods.TryGetValue(key, out firstPeriod) || factor.FirstPeriod < firstPeriod)
                {
                    // Whole months between the two valuations. For example, a valuation in month
                    // 12 of one year and a current month 3 of the next year give 12 + 3 - 12 = 3.
                    int monthsSinceValuation =
                        (curValDate.Year - factor.ValuationDate.Year) * 12 +
                        curValDate.Month - factor.ValuationDate.Month;

                    var matchesPriorFactors = MatchesPriorFactors(factor, priorDate);
                    _adapter.UpdateHistoricalFactors(factor.Type,
                        factor.Factors.Select(v => (v == null) ? double.NaN : v.Value), monthsSinceValuation,
                        matchesPriorFactors);

                    firstPeriods[key] = factor.FirstPeriod;
                }
            }
        }

        /// <summary>
        /// True only when the factor has the current period length, was valued exactly at
        /// priorDate, and starts at the first end month of the axis matching its type (adjusted for
        /// interpolated, plain otherwise).
        /// </summary>
        bool MatchesPriorFactors(HistoricalFactor factor, DateTime priorDate)
        {
            if (factor.LengthOfDevelopmentPeriod != DevelopmentAxis.PeriodLength || factor.ValuationDate != priorDate) return false;

            return factor.FirstPeriod == (factor.Type == HistoricalFactorsType.Interpolated ? _segment.AdjustedDevelopmentAxis : DevelopmentAxis).GetEndMonth(0);
        }

        /// <summary>
        /// Rebuilds the sorted set without the entries the filter selects. The historical block
        /// keeps its previous rows until it is next updated.
        /// </summary>
        internal void DeleteHistoricalFactors(Func<HistoricalFactor, bool> filter)
        {
            if (_history != null)
            {
                _history = LoadHistory(_history.Where(f => !filter(f)));
            }
        }

        /// <summary>
        /// A null source gives an empty set that still uses the history comparer.
        /// </summary>
        private SortedSet<HistoricalFactor> LoadHistory(IEnumerable<HistoricalFactor> source)
        {
            var item = new SortedSet<HistoricalFactor>(HistoricalFactorComparer.Instance);
            if (source != null)
            {
                foreach (var hf in source)
                {
                    item.Add(hf);
                }
            }

            return item;
        }

        /// <summary>
        /// Applies the segment's history filter, orders by valuation date with the newest first,
        /// and converts each factor's values through the adapter from its own first period and
        /// period length.
        /// </summary>
        private IEnumerable<HistoricalFactor> GetVisibleHistory()
        {
            List<HistoricalFactor> item = new List<HistoricalFactor>();
            foreach (var factor in (_history ?? Enumerable.Empty<HistoricalFactor>()).Where(_segment.HistoryFilter).OrderByDescending(b => b.ValuationDate))
            {
                var factors = _adapter.GetInterpolatedFactors(factor.Factors.Select(v => v), factor.FirstPeriod, factor.LengthOfDevelopmentPeriod);
                item.Add(factor.Copy(factors));
            }

            return item;
        }

        internal void NotifyOptionsUpdated()
        {
            // The segment's external factor sets may have been mapped anew (Deterministic Settings).
            ClearCachedExternalFactors();
            // The block rows are rebuilt through GetVisibleHistory, which reads the segment's
            // current filter.
            _block.IfActiveThenDo<HistoricalFactorsBlock>(b => b.Update());
            _localSubject.OnNext(new TableUpdate(RpUpdateType.RpAnyChanged));
        }

        /// <summary>
        /// Selections is not a shape update, so this only republishes (or queues during a bracket);
        /// it does not re-run RefreshFactorReferences.
        /// </summary>
        private void NotifySelectedBlockChanged()
        {
            OnAdapterUpdated(new TableUpdate(RpUpdateType.Selections));
        }

        /// <summary>
        /// Loading from storage: the list is replaced, and triangle ranges are mirrored to the
        /// adapter with the final flag false. No model notification is raised, unlike
        /// AddSmoothingRanges.
        /// </summary>
        internal void InitializeSmoothingRanges(IEnumerable<ExhibitSmoothingRange> smoothingRanges)
        {
            if (smoothingRanges == null) return;

            this.SmoothingRanges = new List<ExhibitSmoothingRange>(smoothingRanges);
            if (this.SmoothingRanges.Count > 0)
            {
                this.SmoothingRanges.ForEach(r =>
                {
                    if (r.BlockType == ExhibitBlockType.Triangle)
                    {
                        // Only triangle ranges have adapter counterparts; Selected-block ranges
                        // are smoothed by SelectedBlock.
                        _adapter.AddSmoothingRange(r.Row, r.StartingColumn, r.EndingColumn, r.SmoothingType, false);
                    }
                });
            }
        }

        /// <summary>
        /// A null argument leaves the current history untouched. Otherwise the set is replaced and
        /// the historical block, if active, is rebuilt.
        /// </summary>
        public void InitializeHistory(IEnumerable<HistoricalFactor> history)
        {
            if (history == null) return;

            _history = LoadHistory(history);
            _block.IfActiveThenDo<HistoricalFactorsBlock>(b => b.Update());
        }

        /// <summary>
        /// Sets the source without recomputing. The adapter is told to keep a tail analysis exactly
        /// when a source exists.
        /// </summary>
        internal void InitializeTailAnalysisSource(ExhibitReference tailAnalysisSource)
        {
            _tfaSource = tailAnalysisSource;
            _adapter.KeepTailAnalysis(_tfaSource != null);
        }

        /// <summary>
        /// Setting requires a calculated segment definition and throws InvalidOperationException
        /// without one. The rule is stored on the definition and then read back through
        /// UpdateSourceSegment.
        /// </summary>
        public SourceSegmentReference SourceSegment
        {
            get => _sourceRef;
            set
            {
                if (_segment.CalculatedSegmentDefinition == null)
                {
                    throw new InvalidOperationException();
                }
                _segment.CalculatedSegmentDefinition.SetTableRule(CatalogRef, value);
                UpdateSourceSegment();
            }
        }

        public IObservable<string> SegmentFormulaChanged => _segmentFormulaChanged;

        /// <summary>
        /// Reloads this table's rule from the segment's calculated definition; with no definition
        /// the rule becomes null.
        /// </summary>
        private void UpdateSourceSegment()
        {
            var newValue = _segment.CalculatedSegmentDefinition?.GetTableRule(CatalogRef);
            // Only a change between having and not having a rule counts. Replacing one rule with
            // another raises no table update, because read-only state in the Selected blocks
            // depends only on whether a rule exists.
            var changed = (_sourceRef == null) != (newValue == null);
            _sourceRef = newValue;

            if (changed)
            {
                UpdateReadOnly();
                _localSubject.OnNext(new TableUpdate(0, 0));
            }

            // The formula string is published on every reload, whether or not the rule changed.
            _segmentFormulaChanged.OnNext(_segment.GetSegmentFormulaString(CatalogRef));
        }

        private void UpdateReadOnly()
        {
        }

        /// <summary>
        /// Clears each Manual column inside one update bracket, so the queued notifications are
        /// flushed once at the end. If a cell is not editable, SetValue throws, and the bracket is
        /// still closed.
        /// </summary>
        public async Task ClearManualOverrides()
        {
            try
            {
                BeginUpdate();
                for (int col=0; col<DevelopmentAxis.Count; col++)
                {
                    SetValue(ExhibitBlockType.Selected, (int)SelectedBlock.BlockRow.Manual, col, Double.NaN);
                }
            }
            finally
            {
                EndUpdate();
                // Yields after the bracket closes, so the caller continues asynchronously.
                await Task.Yield();
            }
        }

        public async Task ClearInterpolatedManualOverrides()
        {
            try
            {
                BeginUpdate();
                for (int col = 0; col < DevelopmentAxis.Count; col++)
                {
                    SetValue(ExhibitBlockType.Interpolated, (int)InterpolatedBlock.BlockRow.Manual, col, Double.NaN);
                }
            }
            finally
            {
                EndUpdate();
                await Task.Yield();
            }
        }

        /// <summary>
        /// Maps the owner's exposure period: 3 gives 3, 6 gives 1, and any other value gives -1.
        /// </summary>
        public int GetSeasonalAverageAdjustmentForDefaults()
        {

            switch (_segment.Owner.ExposurePeriod)
            {
                //Quarterly
                case 3:
                    return 3;
                //Semiannual
                case 6:
                    return 1;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Falls back to an empty list when the owner has no statistics for this exhibit type.
        /// </summary>
        public IList<StatItem> GetExhibitTypesStatistics()
        {
            var exhibitTypeStats = _segment.Owner.GetExhibitTypesStatistics(this.ExhibitType);

            return exhibitTypeStats?.Stats ?? new List<StatItem>();
        }

        /// <summary>
        /// Defaults shared by adapter-backed blocks: cells are read-only, writes throw, there are
        /// no notes or references, and the number format is the adapter's.
        /// </summary>
        private abstract class AdapterBlockProvider : IBlockProvider
        {
            protected readonly IExhibitAdapter _adapter;

            /// <summary>
            /// The notes container is accepted for a uniform constructor shape but not used here.
            /// </summary>
            public AdapterBlockProvider(ExhibitModel owner, ICellNoteContainer notes)
            {
                _adapter = owner._adapter;
            }

            public abstract int Length { get; }

            public virtual ExhibitReference GetReference(int relativeIndex)
            {
                return null;
            }

            public abstract string GetTitle(int relativeIndex);

            public virtual string GetNumberFormat(int relativeIndex, int secondaryIndex)
            {
                return _adapter.NumberFormat;
            }

            public virtual CellState GetCellState(int relativeIndex, int secondaryIndex)
            {
                return CellState.ReadOnly;
            }

            public abstract DoubleValue GetValue(int relativeIndex, int secondaryIndex);

            public virtual void SetValue(int relativeIndex, int secondaryIndex, double value)
            {
                throw new InvalidOperationException();
            }

            public virtual void InsertOrUpdateCellNote(int row, int col, string note)
            {
            }

            public virtual void DeleteCellNote(int row, int col)
            {
            }

            public virtual string GetCellNote(int row, int col)
            {
                return String.Empty;
            }

            public virtual bool HasCellNote(int row, int col)
            {
                return false;
            }

            public virtual bool CanHaveCellNote(int row, int col)
            {
                return false;
            }

            public virtual string GetAlternateTitle(int relativeIndex)
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Flattens the adapter's statistics into rows: statistic i occupies GetStatRowCount(i)
        /// consecutive rows.
        /// </summary>
        private class StatisticsBlock : AdapterBlockProvider
        {
            public StatisticsBlock(ExhibitModel owner, ICellNoteContainer container) : base(owner, container)
            {
            }

            public override int Length
            {
                get
                {
                    var length = 0;
                    for (var i = 0; i < _adapter.StatisticsCount; i++)
                    {
                        length += _adapter.GetStatRowCount(i);
                    }

                    return length;
                }
            }

            /// <summary>
            /// Only the last row of a multi-row statistic, or the single row of a one-row
            /// statistic, refers to that statistic's factor row. For row counts [1, 3], index 0
            /// maps to factor row 0, index 1 to null, and index 3 to factor row 1.
            /// </summary>
            public override ExhibitReference GetReference(int relativeIndex)
            {
                var pair = this.SplitIndex(relativeIndex);
                if (pair == null || (pair.Item3 > 1 && pair.Item2 != pair.Item3 - 1))
                {
                    return null;
                }

                return new ExhibitReference(ExhibitBlockType.StatisticsFactors, pair.Item1);
            }

            /// <summary>
            /// Returns (statistic, row within it, row count), or null past the end. For counts [2,
            /// 3], index 3 skips 2 rows and lands at (1, 1, 3).
            /// </summary>
            protected Tuple<int, int, int> SplitIndex(int relativeIndex)
            {
                var column = relativeIndex;
                for (var i = 0; i < _adapter.StatisticsCount; i++)
                {
                    var spanCount = _adapter.GetStatRowCount(i);
                    if (column < spanCount)
                        return new Tuple<int, int, int>(i, column, spanCount);
                    column -= spanCount;
                }

                return null;
            }

            public override string GetTitle(int relativeIndex)
            {
                var pair = this.SplitIndex(relativeIndex);
                return pair != null ? _adapter.GetStatisticsTitle(pair.Item1, pair.Item2) : String.Empty;
            }

            /// <summary>
            /// Display types 0, 1 and 2 map to the .NET standard format specifiers for number,
            /// currency and percent; other types use the adapter's format.
            /// </summary>
            public override string GetNumberFormat(int relativeIndex, int secondaryIndex)
            {
                var pair = this.SplitIndex(relativeIndex);
                switch (_adapter.GetStatisticsDisplayType(pair.Item1, pair.Item2))
                {
                    case 0:
                        return "N";
                    case 1:
                        return "C";
                    case 2:
                        return "P";
                    default:
                        return base.GetNumberFormat(relativeIndex, secondaryIndex);
                }
            }

            public override DoubleValue GetValue(int relativeIndex, int secondaryIndex)
            {
                var pair = SplitIndex(relativeIndex);
                return pair != null
                    ? _adapter.GetStatistics(pair.Item1, pair.Item2, secondaryIndex)
                    : Double.NaN;
            }

            public override void InsertOrUpdateCellNote(int row, int col, string note)
            {
            }

            public override void DeleteCellNote(int row, int col)
            {
            }

            public override string GetCellNote(int row, int col)
            {
                return String.Empty;
            }

            public override bool HasCellNote(int row, int col)
            {
                return false;
            }

            public override string GetAlternateTitle(int relativeIndex)
            {
                var pair = this.SplitIndex(relativeIndex);
                return pair != null ? _adapter.GetAlternateStatisticsTitle(pair.Item1, pair.Item2) : String.Empty;
            }
        }

        /// <summary>
        /// One row per statistic, each showing the last row of that statistic; this is the block
        /// that the Statistics references resolve to.
        /// </summary>
        private class StatisticFactorsBlock : StatisticsBlock
        {
            public StatisticFactorsBlock(ExhibitModel owner, ICellNoteContainer container) : base(owner, container)
            {
            }

            public override int Length => _adapter.StatisticsCount;

            public override string GetTitle(int relativeIndex)
            {
                var title = _adapter.GetStatisticsTitle(relativeIndex, 0);
                // Trailing spaces and colons are trimmed from the first row's title, so "Average:
                // " becomes "Average".
                return title.TrimEnd(' ', ':');
            }

            /// <summary>
            /// An index outside the statistics gives NaN instead of reaching the adapter.
            /// </summary>
            public override DoubleValue GetValue(int relativeIndex, int secondaryIndex)
            {
                if (relativeIndex < 0 || relativeIndex >= _adapter.StatisticsCount)
                {
                    return Double.NaN;
                }

                var stat_selected_row_index = _adapter.GetStatRowCount(relativeIndex) - 1;

                return _adapter.GetStatistics(relativeIndex, stat_selected_row_index, secondaryIndex);
            }
        }

        /// <summary>
        /// Keeps per-column manual overrides and default references. The value written to the
        /// adapter for each column is the override, or else the clamped and possibly smoothed
        /// default.
        /// </summary>
        private class SelectedBlock : AdapterBlockProvider, IFactorSeries, ICellNoteContainer
        {
            /// <summary>
            /// Row 2 has no member, so it reports an empty title and NaN values.
            /// </summary>
            public enum BlockRow
            {
                Default = 0,
                Manual = 1,
                Selected = 3,
                Cumulative = 4,
                RatioToUltimate = 5
            }

            /// <summary>
            /// Manual overrides, with NaN meaning none. Loaded on first use from the adapter's
            /// current values, and grown with NaN when a later column is written.
            /// </summary>
            private List<double> _selections;
            /// <summary>
            /// For each column, the block and row supplying its default. A null entry or a column
            /// past the end has no reference.
            /// </summary>
            private List<ExhibitReference> _defaults;
            private ExhibitModel _owner;

            /// <summary>
            /// Returned for NaN defaults; GetDefault hands out a new DoubleValue built from the
            /// result, not this shared instance.
            /// </summary>
            private static DoubleValue UnadjustedNaN = new DoubleValue(Double.NaN, false);

            private double _defaultFactor = Double.NaN;
            private readonly ICellNoteContainer _cellNoteContainer;
            /// <summary>
            /// Cache of smoothed defaults. It is built on first need and cleared before and after
            /// each Refresh.
            /// </summary>
            private double[] _smoothedValues;
            /// <summary>
            /// Set by InterpolatedBlock to bypass smoothing.
            /// </summary>
            protected bool _isInterpolated;
            private double _ceiling = Double.NaN;
            private double _floor = Double.NaN;
            private double _adjustedCeiling = Double.NaN;
            private DoubleValue _adjustedDefault = UnadjustedNaN;

            public SelectedBlock(ExhibitModel owner, ICellNoteContainer container) : base(owner, container)
            {
                _owner = owner;
                _defaults = new List<ExhibitReference>();
                _cellNoteContainer = container;
            }

            /// <summary>
            /// The ceiling is passed through NotBelow against the floor. The default is passed
            /// through NotAbove the adjusted ceiling, then NotBelow the floor. A NaN default stays
            /// as the unadjusted NaN.
            /// </summary>
            private void AdjustLimits()
            {
                _adjustedCeiling = (double)DoubleUtils.NotBelow(_ceiling, _floor);
                _adjustedDefault = double.IsNaN(_defaultFactor)
                    ? UnadjustedNaN
                    : DoubleUtils.NotBelow(DoubleUtils.NotAbove(_defaultFactor, _adjustedCeiling), _floor);
            }

            /// <summary>
            /// Virtual so that InterpolatedBlock runs the same logic against the adapter's
            /// selected-interpolated series.
            /// </summary>
            protected virtual IFactorSeriesAdapter Adapter => _adapter.Selected;

            /// <summary>
            /// Each limit setter re-derives the adjusted limits and then rewrites every column, so
            /// callers must not expect the existing adapter values to survive.
            /// </summary>
            public double DefaultFactor
            {
                get => _defaultFactor;
                set
                {
                    _defaultFactor = value;
                    AdjustLimits();
                    Refresh();
                }
            }

            public double Ceiling
            {
                get => _ceiling;
                set
                {
                    _ceiling = value;
                    AdjustLimits();
                    Refresh();
                }
            }

            public double Floor
            {
                get => _floor;
                set
                {
                    _floor = value;
                    AdjustLimits();
                    Refresh();
                }
            }

            /// <summary>
            /// Four rows (0 to 3) for non-age-to-age exhibits; age-to-age exhibits add Cumulative
            /// and Ratio to Ultimate.
            /// </summary>
            public override int Length => _owner.ExhibitType != ExhibitType.AgeToAge ? 4 : 6;

            public override string GetTitle(int relativeIndex)
            {
                switch (relativeIndex)
                {
                    case (int) BlockRow.Default:
                        return "Default";
                    case (int) BlockRow.Manual:
                        return "Manual Selected";
                    case (int) BlockRow.Selected:
                        return "Selected";
                    case (int) BlockRow.Cumulative:
                        return "Cumulative";
                    case (int) BlockRow.RatioToUltimate:
                        return "Ratio to Ultimate";
                    default:
                        return String.Empty;
                }
            }

            public int GetCount()
            {
                return _owner.DevelopmentAxis.Count;
            }

            /// <summary>
            /// Selected returns the value currently stored in the adapter, while Default and Manual
            /// compute from this block's own state.
            /// </summary>
            public override DoubleValue GetValue(int relativeIndex, int secondaryIndex)
            {
                switch (relativeIndex)
                {
                    case (int) BlockRow.Default:
                        return GetDefault(secondaryIndex);
                    case (int) BlockRow.Manual:
                        return GetOverride(secondaryIndex);
                    case (int) BlockRow.Selected:
                        return GetValue(secondaryIndex);
                    case (int) BlockRow.Cumulative:
                        return Adapter.GetCumulative(secondaryIndex);
                    case (int) BlockRow.RatioToUltimate:
                        return Adapter.GetRatio(secondaryIndex);
                    default:
                        return Double.NaN;
                }
            }

            /// <summary>
            /// Writes every column inside an adapter bracket: the override when set, otherwise the
            /// default.
            /// </summary>
            public void Refresh()
            {
                _adapter.BeginUpdate();
                var count = _adapter.DevelopmentCount;
                // Clearing before the loop makes GetDefault regenerate the smoothing from current
                // references and ranges.
                ResetSmoothingValues();
                try
                {
                    for (var col = 0; col < count; col++)
                    {
                        var val = GetOverride(col);
                        if (double.IsNaN(val))
                        {
                            val = (double)GetDefault(col);
                        }

                        SetActualValue(col, val);
                    }
                }
                finally
                {
                    _adapter.EndUpdate();
                    // Clearing again afterwards keeps later reads from using smoothing computed
                    // before this refresh's writes.
                    ResetSmoothingValues();
                }
            }

            /// <summary>
            /// Only the Manual row is writable, and only while the table has no source segment.
            /// </summary>
            public override CellState GetCellState(int relativeIndex, int secondaryIndex)
            {
                if (relativeIndex != (int) BlockRow.Manual)
                {
                    return CellState.ReadOnly;
                }

                return _owner.SourceSegment != null ? CellState.ReadOnly : CellState.Editable;
            }

            public override void SetValue(int relativeIndex, int secondaryIndex, double value)
            {
                if (relativeIndex == (int) BlockRow.Manual)
                {
                    this.SetValue(secondaryIndex, value);
                }
                else
                {
                    base.SetValue(relativeIndex, secondaryIndex, value);
                }
            }

            /// <summary>
            /// With clearFactors, all overrides become NaN and the columns are rewritten from
            /// defaults. Without it, the cached overrides are dropped and reloaded from the adapter
            /// on the next read.
            /// </summary>
            public void ResetOverrides(bool clearFactors)
            {
                _selections = clearFactors
                    ? Enumerable.Range(0, _adapter.DevelopmentCount).Select(_ => double.NaN).ToList()
                    : null;
                if (clearFactors)
                {
                    Refresh();
                }
            }

            /// <summary>
            /// A column without a reference slot gets the adjusted default. The others read their
            /// smoothed value or the referenced cell, and a NaN falls back to the adjusted default
            /// before clamping.
            /// </summary>
            public DoubleValue GetDefault(int column)
            {
                if (column < 0 || column >= _defaults.Count)
                {
                    return _adjustedDefault;
                }

                var val = Double.NaN;
                // Smoothing applies only to the non-interpolated block, and only while a cache
                // exists or a Selected-block smoothing range is defined.
                if (!_isInterpolated && (_smoothedValues != null || _owner.GetSmoothingRangesOnSelectedRow().Any()))
                {
                    if (_smoothedValues == null)
                    {
                        GenerateSmoothedValues();
                    }

                    val = _smoothedValues[column];
                }
                else
                {
                    var exhibitReference = _defaults[column];
                    val = exhibitReference != null ? _owner.GetValue(exhibitReference.Block, exhibitReference.Index, column).Value : Double.NaN;
                }

                // A real value is clamped to the adjusted ceiling and then to the floor.
                var result = double.IsNaN(val) ? _adjustedDefault : new DoubleValue(val, false).NotAbove(_adjustedCeiling).NotBelow(_floor);

                return new DoubleValue(result.Value, result.IsAdjusted);
            }

            /// <summary>
            /// Starts from each column's referenced value (NaN without a reference), then
            /// overwrites every Selected-block range in list order.
            /// </summary>
            private void GenerateSmoothedValues()
            {
                var columns = GetCount();
                _smoothedValues = new double[columns];

                for (var i = 0; i < columns; i++)
                {
                    var defaultRef = i > _defaults.Count - 1 ? null : _defaults[i];
                    _smoothedValues[i] = defaultRef != null ? _owner.GetValue(defaultRef.Block, defaultRef.Index, i).Value : Double.NaN;
                }
            
                foreach (var smoothingRange in _owner.GetSmoothingRangesOnSelectedRow())
                {
                    UpdateSmoothingRange(smoothingRange);
                }
            }

            /// <summary>
            /// The range's values are multiplied together and replaced by a schedule with the same
            /// product. Volume spreads it evenly; Development makes the ending column the base
            /// factor and raises each earlier one by another power.
            /// </summary>
            private void UpdateSmoothingRange(ExhibitSmoothingRange range)
            {
                var allPriorSame = true;
                var startingValue = _smoothedValues[range.StartingColumn];
                // A NaN or zero anywhere in the range leaves the whole range at its raw values.
                if (Double.IsNaN(startingValue) || startingValue == 0.0)
                {
                    return;
                }

                allPriorSame = false;

                for (var i = range.StartingColumn + 1; i <= range.EndingColumn; i++)
                {
                    if (i >= _smoothedValues.GetLength(0)) continue;
                    var val = _smoothedValues[i];
                    if (Double.IsNaN(val) || val == 0.0)
                    {
                        return;
                    }
                    startingValue *= val;
                    allPriorSame = false;
                }
                // For k = 3 columns with values 1.2, 1.1 and 1.05, the product is 1.386. Volume
                // uses 3 shares, giving 1.1149 in each column. Development uses 6 shares, a base
                // of 1.0559, and from the start column 1.1773, 1.1149, 1.0559.
                var k = (double)(range.EndingColumn - range.StartingColumn + 1);
                var shares = range.SmoothingType == ExhibitSmoothingType.Volume ? k : (k * (k + 1.0)) / 2.0;
                var baseFactor = Math.Pow(startingValue, 1.0 / shares);
                var factor = baseFactor;
                // Walks from the ending column back to the start, so in Development mode the base
                // factor compounds toward earlier columns.
                for (var j = range.EndingColumn; j >= range.StartingColumn; j--)
                {
                    if (j >= _smoothedValues.GetLength(0)) continue;
                    if (allPriorSame)
                    {
                        _smoothedValues[j] = double.NaN;
                    }
                    else
                    {
                        _smoothedValues[j] = factor;
                        if (range.SmoothingType == ExhibitSmoothingType.Development)
                        {
                            factor *= baseFactor;
                        }
                    }
                }
            }

            private void ResetSmoothingValues()
            {
                _smoothedValues = null;
            }

            /// <summary>
            /// Columns past the override list have no override and read NaN.
            /// </summary>
            public double GetOverride(int column)
            {
                var selections = GetOverrideList();
                return column >= selections.Count ? Double.NaN : selections[column];
            }

            /// <summary>
            /// Loads overrides once from the adapter and caches them until ResetOverrides.
            /// </summary>
            protected List<double> GetOverrideList()
            {
                return _selections ?? (_selections = LoadFactorRow());
            }

            private List<double> LoadFactorRow()
            {
                var count = _adapter.DevelopmentCount;
                var result = new List<double>(count);
                for (var i = 0; i < count; i++)
                {
                    result.Add(GetValue(i));
                }

                return result;
            }

            public CellState GetCellState(int column)
            {
                return GetCellState((int) BlockRow.Manual, column);
            }

            public double GetValue(int column)
            {
                return Adapter.GetValue(column);
            }

            /// <summary>
            /// Sets one override and writes the resulting column value. Passing NaN clears the
            /// override, so the column falls back to its default.
            /// </summary>
            public void SetValue(int column, double value)
            {
                var selections = GetOverrideList();
                while (selections.Count <= column)
                {
                    selections.Add(Double.NaN);
                }

                // A value about equal to the stored one changes nothing and raises no
                // notification.
                if (selections[column].AboutEqual(value)) return;

                selections[column] = value;
                
                // Writes the override, or the default when the override is cleared.
                var defaultValue = double.IsNaN(value) ? GetDefault(column).Value : value;
                SetActualValue(column, defaultValue);
                _owner.NotifySelectedBlockChanged();
            }

            protected void SetActualValue(int column, double value)
            {
                Adapter.SetValue(column, value);
            }

            /// <summary>
            /// A null reference clears the column. A reference that fails validation is ignored.
            /// Setting the same reference again does nothing.
            /// </summary>
            public void SetReference(int column, ExhibitReference reference)
            {
                if (reference == null)
                {
                    ClearReference(column);
                    return;
                }

                var validated = ValidateReference(reference);
                if (validated == null) return;
                // The reference list grows with null entries up to the target column.
                while (column >= _defaults.Count)
                {
                    _defaults.Add(null);
                }

                if (validated.Equals(_defaults[column])) return;

                _defaults[column] = validated;
                var value = _owner.GetValue(validated.Block, validated.Index, column);
                // A manual override still takes precedence, so the adapter is written only when
                // the column has none.
                if (Double.IsNaN(this.GetOverride(column)))
                {
                    SetActualValue(column, (double)value);
                }
                _owner.NotifySelectedBlockChanged();
            }

            /// <summary>
            /// Writes the override, NaN if there is none, as the column's value. The column does
            /// not fall back to a default, since it no longer has one.
            /// </summary>
            public void ClearReference(int column)
            {
                if (column >= 0 && column < _defaults.Count && _defaults[column] != null)
                {
                    _defaults[column] = null;
                    SetActualValue(column, GetOverride(column));
                    _owner.NotifySelectedBlockChanged();
                }
            }

            /// <summary>
            /// Clears every reference inside one model update bracket, so the per-column Selections
            /// notifications are queued and replayed once.
            /// </summary>
            public void ClearReferences()
            {
                _owner.BeginUpdate();
                try
                {
                    for (int i = 0; i < _defaults.Count; i++)
                    {
                        ClearReference(i);
                    }
                }
                finally
                {
                    _owner.EndUpdate();
                }
            }


            /// <summary>
            /// Out-of-range columns report no reference instead of throwing.
            /// </summary>
            public ExhibitReference GetReference(int column)
            {
                return column < 0 || column >= _defaults.Count ? null : _defaults[column];
            }

            /// <summary>
            /// Historical, external, tail and statistic-factor references are kept as given.
            /// Statistics and TailFactorCurve references are translated to the row that actually
            /// holds the factors, and may become null. All other blocks are rejected.
            /// </summary>
            public virtual ExhibitReference ValidateReference(ExhibitReference reference)
            {
                if (reference == null) return null;
                switch (reference.Block)
                {
                    case ExhibitBlockType.HistoricalFactors:
                    case ExhibitBlockType.ExternalFactors:
                    case ExhibitBlockType.TailAnalysis:
                    case ExhibitBlockType.StatisticsFactors:
                        // simple line by line reference
                        return reference;
                    case ExhibitBlockType.Statistics:
                    case ExhibitBlockType.TailFactorCurve:
                        // any one defined by code.
                        return _owner.GetBlockReference(reference.Block, reference.Index);
                }

                return null;
            }

            public override void InsertOrUpdateCellNote(int row, int col, string note)
            {
                if (_cellNoteContainer == null) return;
                _cellNoteContainer.InsertOrUpdateCellNote(row, col, note);
                _owner.OnCellNoteUpdated();
            }

            public override void DeleteCellNote(int row, int col)
            {
                if (_cellNoteContainer == null) return;
                _cellNoteContainer.DeleteCellNote(row, col);
                _owner.OnCellNoteUpdated();
            }

            public override string GetCellNote(int row, int col)
            {
                if (_cellNoteContainer == null) return String.Empty;
                return _cellNoteContainer.GetCellNote(row, col);
            }

            public override bool HasCellNote(int row, int col)
            {
                if (_cellNoteContainer == null) return false;
                return _cellNoteContainer.HasCellNote(row, col);
            }

            /// <summary>
            /// Notes are allowed only on the Manual row, which matches the one-row shift applied to
            /// legacy notes.
            /// </summary>
            public override bool CanHaveCellNote(int row, int col)
            {
                return row == (int) SelectedBlock.BlockRow.Manual;
            }

            public IEnumerable<KeyValuePair<CellIndexes, string>> GetCellNotes()
            {
                return _cellNoteContainer.GetCellNotes();
            }

            public void AddRange(IEnumerable<KeyValuePair<CellIndexes, string>> notes)
            {
                _cellNoteContainer.AddRange(notes);
            }

            public void ClearAll()
            {
                _cellNoteContainer.ClearAll();
            }

            /// <summary>
            /// With 10 columns, column 9 takes the reference of column 8. A null reference there
            /// clears column 9.
            /// </summary>
            public void ExtendDefaults()
            {
                var column = this.GetCount() - 1;
                var reference = this.GetReference(column - 1);
                this.SetReference(column, reference);
            }
        }

        /// <summary>
        /// Reuses the selection logic against the selected-interpolated series. Smoothing is
        /// disabled, and only Interpolation rows are accepted as defaults.
        /// </summary>
        private class InterpolatedBlock : SelectedBlock
        {
            public InterpolatedBlock(ExhibitModel owner, ICellNoteContainer container) : base(owner, container)
            {
                _isInterpolated = true;
            }

            protected override IFactorSeriesAdapter Adapter => _adapter.SelectedInterpolated;

            public override string GetTitle(int relativeIndex)
            {
                switch (relativeIndex)
                {
                    case (int) BlockRow.Selected:
                        return "Selected Interpolated";
                    case (int) BlockRow.Cumulative:
                        return "Cumulative Interpolated";
                    case (int) BlockRow.RatioToUltimate:
                        return "Ratio to Ultimate Interpolated";
                }

                return base.GetTitle(relativeIndex);
            }

            /// <summary>
            /// Any reference outside the Interpolation block is rejected, so interpolated defaults
            /// cannot point at the factor blocks used by the plain selections.
            /// </summary>
            public override ExhibitReference ValidateReference(ExhibitReference reference)
            {
                return (reference.Block != ExhibitBlockType.Interpolation) ? null : reference;
            }
        }

        /// <summary>
        /// One row per enabled fit curve, listed in the fixed order Exponential, Power,
        /// Inverse_Power.
        /// </summary>
        private class TailFactorBlock : AdapterBlockProvider
        {
            private static TFACurveType[] curveOrder =
            {
                TFACurveType.Exponential,
                TFACurveType.Power,
                TFACurveType.Inverse_Power
            };

            public TailFactorBlock(ExhibitModel owner, ICellNoteContainer notes) : base(owner, notes)
            {
            }

            /// <summary>
            /// With the flag bit set, the low byte is a curve type, and the result is that curve's
            /// position among the enabled curves. With Power disabled, Inverse_Power maps to row 1,
            /// and the disabled Power maps to null.
            /// </summary>
            public override ExhibitReference GetReference(int relativeIndex)
            {
                if ((relativeIndex & 0x100) != 0)
                {
                    var curve = (TFACurveType) (relativeIndex & 0xff);

                    int i = 0;
                    foreach (var item in curveOrder)
                    {
                        if (_adapter.IsFitCurveEnabled(item))
                        {
                            if (item == curve)
                            {
                                return new ExhibitReference(ExhibitBlockType.TailAnalysis, i);
                            }
                            ++i;
                        }
                    }

                    return null;
                }

                return new ExhibitReference(ExhibitBlockType.TailAnalysis, relativeIndex);
            }

            /// <summary>
            /// Rows shift whenever a curve is enabled or disabled, so stored row references follow
            /// positions, not curve types.
            /// </summary>
            public override int Length => curveOrder.Count(ct => _adapter.IsFitCurveEnabled(ct));

            /// <summary>
            /// Row i is the i-th enabled curve; an index past the enabled curves gives the enum's
            /// default value.
            /// </summary>
            private TFACurveType Index2Curve(int relativeIndex)
            {
                return
                    curveOrder.Where(ct => _adapter.IsFitCurveEnabled(ct)).Skip(relativeIndex).FirstOrDefault();
            }

            public override string GetTitle(int relativeIndex)
            {
                return _adapter.GetFitCurveName(Index2Curve(relativeIndex));
            }

            public override DoubleValue GetValue(int relativeIndex, int secondaryIndex)
            {
                return _adapter.GetFitValue(Index2Curve(relativeIndex), secondaryIndex);
            }
        }

        /// <summary>
        /// Rows come straight from the adapter's interpolation series, and each row is offered as a
        /// reference to itself.
        /// </summary>
        private class InterpolationBlock : AdapterBlockProvider
        {
            public InterpolationBlock(ExhibitModel owner, ICellNoteContainer notes) : base(owner, notes)
            {
            }

            public override ExhibitReference GetReference(int relativeIndex)
            {
                return new ExhibitReference(ExhibitBlockType.Interpolation, relativeIndex);
            }

            public override int Length => _adapter.InterpolationCount;

            public override string GetTitle(int relativeIndex)
            {
                return _adapter.GetInterpolatedTitle(relativeIndex);
            }

            public override DoubleValue GetValue(int relativeIndex, int secondaryIndex)
            {
                return _adapter.GetInterpolated(relativeIndex, secondaryIndex);
            }
        }

        /// <summary>
        /// A single read-only row giving the end month of each column on the segment's adjusted
        /// axis.
        /// </summary>
        private class InterpolationAgesBlock : IBlockProvider
        {
            private readonly ExhibitModel _owner;

            public InterpolationAgesBlock(ExhibitModel owner, ICellNoteContainer notes)
            {
                _owner = owner;
            }

            public ExhibitReference GetReference(int relativeIndex)
            {
                return null;
            }

            public int Length => 1;

            public string GetTitle(int relativeIndex)
            {
                return "Interpolated Ages";
            }

            public DoubleValue GetValue(int relativeIndex, int secondaryIndex)
            {
                var axis = _owner.Segment.AdjustedDevelopmentAxis;
                // For age-to-age exhibits the bound test uses the next age. With an axis of 8,
                // columns 0 to 6 show end months and column 7 shows NaN, while the value itself is
                // still read at the column index.
                var age = _owner.ExhibitType == ExhibitType.AgeToAge ? secondaryIndex + 1 : secondaryIndex;
                return (DoubleValue)(age < axis.Count ? axis.GetEndMonth(secondaryIndex) : double.NaN);
            }

            public string GetNumberFormat(int relativeIndex, int secondaryIndex)
            {
                return _owner.NumberFormat;
            }

            public CellState GetCellState(int relativeIndex, int secondaryIndex)
            {
                return CellState.ReadOnly;
            }

            public void SetValue(int relativeIndex, int secondaryIndex, double value)
            {
                throw new InvalidOperationException();
            }

            public string GetAlternateTitle(int relativeIndex)
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Read-only rows over the owner's cached external factors, read afresh on each call.
        /// </summary>
        private class ExternalFactorsBlock : IBlockProvider
        {
            private readonly ExhibitModel _owner;

            public ExternalFactorsBlock(ExhibitModel owner, ICellNoteContainer notes)
            {
                _owner = owner;
            }

            public virtual ExhibitReference GetReference(int relativeIndex)
            {
                return new ExhibitReference(ExhibitBlockType.ExternalFactors, relativeIndex);
            }

            /// <summary>
            /// Reading Length can rebuild the owner's cache after it has been cleared.
            /// </summary>
            public int Length => _owner.ExternalFactors.Count;

            private ISeriesModel GetRow(int relativeIndex)
            {
                IReadOnlyList<ISeriesModel> list = _owner.ExternalFactors;
                return
                    (relativeIndex < 0 || relativeIndex >= list.Count)
                        ? null
                        : list[relativeIndex];
            }

            public string GetTitle(int relativeIndex)
            {
                var model = GetRow(relativeIndex);
                return model != null ? model.Title : string.Empty;
            }

            public DoubleValue GetValue(int relativeIndex, int secondaryIndex)
            {
                var model = GetRow(relativeIndex);
                return model != null ? model.GetValue(secondaryIndex) : (DoubleValue)Double.NaN;
            }

            public string GetNumberFormat(int relativeIndex, int secondaryIndex)
            {
                return _owner.NumberFormat;
            }

            public CellState GetCellState(int relativeIndex, int secondaryIndex)
            {
                return CellState.ReadOnly;
            }

            public void SetValue(int relativeIndex, int secondaryIndex, double value)
            {
                throw new InvalidOperationException();
            }

            public string GetAlternateTitle(int relativeIndex)
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Read-only rows over a snapshot of the visible history. The snapshot is taken at
        /// construction and replaced only by Update.
        /// </summary>
        private class HistoricalFactorsBlock : IBlockProvider
        {
            private readonly ExhibitModel _owner;
            private readonly List<HistoricalFactor> _history = new List<HistoricalFactor>();

            public HistoricalFactorsBlock(ExhibitModel exhibitModel, ICellNoteContainer notes)
            {
                _owner = exhibitModel;
                // The list starts empty, and nothing is loaded when the owner has no history yet.
                _history.Clear();
                if (exhibitModel._history != null)
                {
                    _history.AddRange(exhibitModel.GetVisibleHistory());
                }
            }

            public int Length => _history.Count;

            public virtual ExhibitReference GetReference(int relativeIndex)
            {
                return new ExhibitReference(ExhibitBlockType.HistoricalFactors, relativeIndex);
            }

            public string GetTitle(int relativeIndex)
            {
                if (relativeIndex >= _history.Count) return "";
                var factor = _history[relativeIndex];

                // The prefix depends on whether the segment regards the factor's first period and
                // period length as interpolated; the date uses the current culture's short format.
                return (_owner.Segment.IsInterpolatedFrom(factor.FirstPeriod, factor.LengthOfDevelopmentPeriod)
                            ? "Interpolated from "
                            : "Selections at ")
                       + factor.ValuationDate.ToShortDateString();
            }

            public DoubleValue GetValue(int relativeIndex, int secondaryIndex)
            {
                if (_history == null || relativeIndex >= _history.Count)
                {
                    return Double.NaN;
                }

                var factor = _history[relativeIndex];
                // Columns past the stored array and null entries both read NaN.
                return secondaryIndex >= factor.Factors.Length ? Double.NaN : factor.Factors[secondaryIndex] ?? Double.NaN;
            }

            public string GetNumberFormat(int relativeIndex, int secondaryIndex)
            {
                return _owner.NumberFormat;
            }

            public CellState GetCellState(int relativeIndex, int secondaryIndex)
            {
                return CellState.ReadOnly;
            }

            public void SetValue(int relativeIndex, int secondaryIndex, double value)
            {
                throw new InvalidOperationException();
            }

            /// <summary>
            /// Called on shape changes, options updates and history loads to re-apply the segment's
            /// filter and conversion.
            /// </summary>
            internal void Update()
            {
                _history.Clear();
                _history.AddRange(_owner.GetVisibleHistory());
            }

            public string GetAlternateTitle(int relativeIndex)
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Reads pass straight through. Every write also raises the owner's cell-note notification,
        /// so views refresh after edits to triangle notes.
        /// </summary>
        private class TriangleNoteWrapper : ICellNoteContainer
        {
            private ICellNoteContainer _cellNoteContainer;
            private ExhibitModel _owner;

            public TriangleNoteWrapper(ExhibitModel owner, ICellNoteContainer cellNoteContainer)
            {
                _owner = owner;
                _cellNoteContainer = cellNoteContainer;
            }

            public string GetCellNote(int row, int col)
            {
                return _cellNoteContainer.GetCellNote(row, col);
            }

            public bool HasCellNote(int row, int col)
            {
                return _cellNoteContainer.HasCellNote(row, col);
            }

            public IEnumerable<KeyValuePair<CellIndexes, string>> GetCellNotes()
            {
                return _cellNoteContainer.GetCellNotes();
            }

            public bool CanHaveCellNote(int row, int col)
            {
                return _cellNoteContainer.CanHaveCellNote(row, col);
            }

            public void DeleteCellNote(int row, int col)
            {
                _cellNoteContainer.DeleteCellNote(row, col);
                _owner.OnCellNoteUpdated();
            }

            public void InsertOrUpdateCellNote(int row, int col, string note)
            {
                _cellNoteContainer.InsertOrUpdateCellNote(row, col, note);
                _owner.OnCellNoteUpdated();
            }

            public void AddRange(IEnumerable<KeyValuePair<CellIndexes, string>> notes)
            {
                _cellNoteContainer.AddRange(notes);
                _owner.OnCellNoteUpdated();
            }

            public void ClearAll()
            {
                _cellNoteContainer.ClearAll();
                _owner.OnCellNoteUpdated();
            }
        }

        /// <summary>
        /// Presents an external series with values replaced by their converted form. Metadata and
        /// aggregates still come from the original series, and every cell is read-only.
        /// </summary>
        private class InterpolatedSeries : ISeriesModel, IFormatStringProvider
        {
            private ISeriesModel series;
            private double[] values;

            public InterpolatedSeries(ISeriesModel series, IEnumerable<double?> interpolated)
            {
                this.series = series;
                // Null converted values are stored as NaN.
                this.values = interpolated.Select(v => v ?? Double.NaN).ToArray();
            }

            public bool IsReferenceSource => false;

            public IList<FormulaToken> Formula => null;

            public bool IsHidden => false;

            public IEnumerable<ITableReference> SourceTables => series.SourceTables;

            public string Title => series.Title;

            public SeriesType Type => series.Type;

            public string NumberFormat => series.NumberFormat;

            public void Compress(Compression compression)
            {
            }


            public void DeleteCellNote(int x)
            {
            }

            /// <summary>
            /// Aggregates are taken from the wrapped series, not from the converted values.
            /// </summary>
            public double GetAggregate(AggregateFunctions agFunc, int subIndex)
            {
                return series.GetAggregate(agFunc, subIndex);
            }

            public string GetCellNote(int x)
            {
                return String.Empty;
            }

            public CellState GetCellState(int x)
            {
                return CellState.ReadOnly;
            }

            public int GetCount()
            {
                return values.Length;
            }

            public int GetCurrentCount()
            {
                return series.GetCurrentCount();
            }

            /// <summary>
            /// Indexes outside the converted values read NaN.
            /// </summary>
            public DoubleValue GetValue(int x)
            {
                return x < 0 || x >= values.Length ? Double.NaN : values[x];
            }

            public bool HasCellNote(int x)
            {
                return false;
            }

            public void InsertOrUpdateCellNote(int x, string note)
            {
            }

            public void SetValue(int x, double val)
            {
                throw new InvalidOperationException();
            }
        }
    }
}
