/*
 * Presents a method adapter to the rest of the model as a table whose columns are ColumnModel
 * wrappers, one per adapter column. The column list is built lazily from the adapter. A
 * DimensionOrLength update from the adapter rebuilds it, and a RebuildColumnCollection update
 * replaces it with an empty one. When an auto-selector has been attached through SetAutoSelector,
 * it is re-pointed at the preferred default column inside a table update lock. Updated merges
 * adapter updates, segment shape changes turned into Resize updates, and, once attached, the
 * auto-selector's own updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Prirebex.Model.Interface;

namespace Prirebex.Model.ReservePro
{
    public class MethodModel : IComparisonModel, IMethodModel
    {
        public static string ManualOverrideColumn = "Manual Override";
        public static string ManualOverrideFdaColumn = "";

        readonly ISegmentModel _segmentModel;
        private readonly IMethodAdapter _adapter;
        /// <summary>
        /// Replaced with a new Lazy rather than cleared, so the next read of Columns reloads from
        /// the adapter at that time.
        /// </summary>
        Lazy<IList<ISeriesModel>> _columns;
        UltimateAutoSelector _autoSelector;
        /// <summary>
        /// Reassigned by SetAutoSelector, so a consumer that reads Updated before a selector is
        /// attached gets a stream without the selector's updates.
        /// </summary>
        IObservable<TableUpdate> _updated;
        IDisposable _subscription;
        readonly Subject<TableUpdate> _sourcesUpdated = new Subject<TableUpdate>();
        private bool _isDisposed;

        public MethodModel(ISegmentModel segmentModel, IMethodAdapter adapter, ICellNoteContainerProvider cellNoteContainersProvider)
        {
            _segmentModel = segmentModel;
            _adapter = adapter;
            // This subscription drives column refreshes, and Dispose ends it. Updated is a
            // separate merged stream that nothing here subscribes to.
            _subscription = _adapter.Updated.Subscribe(OnAdapterUpdated);
            _updated = _adapter.Updated.Merge(
                _segmentModel.ShapeChanged.Select(shape => new TableUpdate(RpUpdateType.Resize, 0, 0)));
            // Deferring the load keeps the adapter columns unread until Columns is first accessed.
            // Copying into a List enumerates LoadColumns only once.
            _columns = new Lazy<IList<ISeriesModel>>(() => new List<ISeriesModel>(LoadColumns()));
            SourcesUpdated = _sourcesUpdated;
        }

        // We assume this model is fine upon initialization  
        public void PreCompressRows() { }

        public IObservable<TableUpdate> SourcesUpdated { get; }

        public void Dispose() { _subscription?.Dispose(); _subscription = null; _isDisposed = true; }
        public bool IsDisposed() => _isDisposed;

        public T Visit<T>(ITableModelVisitor<T> visitor) => visitor.Visit(this);

        // Upon model update we freeze the list of source columns.  If any columns are added/removed/moved
        // after the method has been pulled out of the selections file, then the data will be inconsistent
        // with the columns, and a crash will occur.
        // By freezing the columns users are also guaranteed consistency with the 'preferred default' highlighting,
        // which won't change until the user next tells a report to switch to the preferred default.
        void OnAdapterUpdated(TableUpdate tu)
        {
            // Update types other than these two cause no local change, but they still reach
            // consumers through Updated.
            switch (tu.UpdateType)
            {
                case RpUpdateType.DimensionOrLength:
                    // The lock covers both the column swap and GetPreferredDefault. That call
                    // indexes Columns, so the new Lazy is forced to load from the adapter while
                    // the lock is still held.
                    using (TableUpdateLock.Lock(this))
                    {
                        _columns = new Lazy<IList<ISeriesModel>>(() => new List<ISeriesModel>(LoadColumns()));
                        if (_autoSelector != null)
                        {
                            AutoSelector.SetSelectedSource(GetPreferredDefault());
                        }
                    }
                    break;

                case RpUpdateType.RebuildColumnCollection:
                    // An empty array also satisfies the IReadOnlyList cast in Columns.
                    _columns = new Lazy<IList<ISeriesModel>>(() => new ISeriesModel[0]);
                    break;
            }
        }

        /// <summary>
        /// Returns null when no selector is attached or when neither index exists (-1). The
        /// weighted average index is preferred and the plain average index is the fallback. For
        /// example, weighted -1 and average 3 give Columns[3].
        /// </summary>
        ISeriesModel GetPreferredDefault()
        {
            if (_autoSelector == null) { return null; }

            var index = _adapter.GetWeightedAverageIndex();
            if (index == -1)
                index = _adapter.GetAverageIndex();
            if (index == -1) { return null; }
            return Columns[index];
        }

        public void LoadLegacyCellNotes()
        {
            if (_autoSelector == null)
                return;
            _autoSelector.LoadLegacyCellNotes();
        }

        public CatalogItemReference CatalogRef => _adapter.CatalogRef;

        public ITableReference GetReference()
        {
            return _segmentModel.GetReference(CatalogRef.RPID);
        }

        /// <summary>
        /// Runs on the first Columns read after each reset of _columns and yields one ColumnModel
        /// for each adapter column index from 0 to ColumnCount-1. It is virtual, so a subclass can
        /// supply other columns.
        /// </summary>
        protected virtual IEnumerable<ISeriesModel> LoadColumns()
        {
            for (int c = 0; c < _adapter.ColumnCount; c++)
                yield return new ColumnModel(this, _adapter.GetColumn(c));
        }

        /// <summary>
        /// If AutoSelector exists, Can't update ultimates manually, only Average
        /// </summary>
        public AggregateFunctions AvailableAggregates => _autoSelector == null ? _adapter.GetAvailableAggregates() : AggregateFunctions.Average;  

        /// <summary>
        /// The adapter is opened before the selector, and EndUpdate closes them in the same order.
        /// </summary>
        public void BeginUpdate()
        {
            _adapter.BeginUpdate();
            _autoSelector?.BeginUpdate();
        }

        public void EndUpdate()
        {
            _adapter.EndUpdate();
            _autoSelector?.EndUpdate();
        }

        public bool NotificationsDelayed => _adapter.NotificationsDelayed;

        public IObservable<TableUpdate> Updated => _updated;

        /// <summary>
        /// The cast holds because the Lazy only ever holds a List or an array, and both implement
        /// IReadOnlyList.
        /// </summary>
        public IReadOnlyList<ISeriesModel> Columns => (IReadOnlyList<ISeriesModel>)_columns.Value;

        public IDateAxis Axis
        {
            get
            {
                switch (_adapter.GetAxisType())
                {
                    case AxisType.Exposure:
                        return _segmentModel.ExposureAxis;
                    default:
                        // The payment pattern development axis is used only when its point count
                        // equals the adapter's ColumnLength. For example, an axis of 10 points
                        // against a column length of 12 gives the adjusted development axis.
                        return _segmentModel.PaymentPatternDevelopmentAxis.Count != _adapter.ColumnLength
                            ? _segmentModel.AdjustedDevelopmentAxis
                            : _segmentModel.PaymentPatternDevelopmentAxis;
                }
            }
        }

        public ISegmentModel Segment => _segmentModel;

        public bool IsSummaryReport => _adapter.IsSummaryReport();

        public SummaryReportOptions GetOptions()
        {
            return Segment.GetSummaryReportOptions(GetReference());
        }

        public void SetOptions(SummaryReportOptions options, bool isProjectClosing = false)
        {
            Segment.SetSummaryReportOptions(GetReference(), options, isProjectClosing);
        }

        /// <summary>
        /// A null or whitespace adapter footnote falls back to the segment default for this RPID.
        /// The setter writes straight to the adapter, so setting whitespace makes the getter return
        /// the default again.
        /// </summary>
        public string Footnote
        {
            get
            {
                return string.IsNullOrWhiteSpace(_adapter.Footnote)
                    ? _segmentModel.GetDefaultFootnote(CatalogRef.RPID)
                    : _adapter.Footnote;
            }
            set { _adapter.Footnote = value; }
        }

        public int UltimateColumnIndex => _adapter.GetUltimateColumnIndex();

        public IAutoSelector AutoSelector => _autoSelector;

        /// <summary>
        /// Passing null detaches the selector without touching _updated. Each non-null call merges
        /// another selector stream into _updated, and subscriptions taken earlier do not see it.
        /// </summary>
        internal void SetAutoSelector(UltimateAutoSelector selector)
        {
            _autoSelector = selector;
            if (_autoSelector != null)
                _updated = _updated.Merge(AutoSelector.Updated);
        }

        public bool GetUltimate(double[] columnData)
        {
            return _adapter.GetUltimate(columnData);
        }

        /// <summary>
        /// Needs an attached auto-selector, because it writes through _autoSelector.Override. It
        /// writes NaN to every override position across Axis.Count. EndUpdate is in finally, so the
        /// update bracket is closed even if a write throws.
        /// </summary>
        public void ClearManualOverrides()
        {
            try
            {
                this.BeginUpdate();
                for (int i = 0; i < Axis.Count; i++)
                {
                    _autoSelector.Override.SetValue(i, double.NaN);
                }
            }
            finally
            {
                this.EndUpdate();
            }
        }

        public bool DisplayTotals
        {
            // Always reports true, and the setter discards its value.
            get
            {
                return true;
            }
            set
            { }
        }

        /// <summary>
        /// Reads the options from the segment through GetReference on each call, so the list
        /// reflects the current stored options.
        /// </summary>
        public List<CatalogItemReference> GetSelectedUltimatesReferences()
        {
            return GetOptions().IncludedUltimates.Select(se => se.Ultimate).ToList();
        }

        public void UpdateDisplayTotals()
        { }
    }

    /// <summary>
    /// Adapts one named data series of the method to ISeriesModel. Its development axis is a
    /// NullAxis titled with the series name, and its exposure axis comes from the owner. Values and
    /// cell states are read from and written to the series data. Updated, the Footnote setter,
    /// SetExcluded and GetCurrentCount throw NotSupportedException. Cell note writes are no-ops,
    /// and cell note reads return empty or false.
    /// </summary>
    internal class ColumnModel : ISeriesModel, IFormatStringProvider, ISupportRPID
    {
        private readonly MethodModel _owner;
        private readonly INamedDataSeriesAdapter _namedDataSeriesAdapter;

        readonly NullAxis axis;

        public ColumnModel(MethodModel owner, INamedDataSeriesAdapter namedDataSeriesAdapter)
        {
            _owner = owner;
            _namedDataSeriesAdapter = namedDataSeriesAdapter;
            // A delegate is passed, so the axis reads the series name each time it is asked rather
            // than when the column is built.
            this.axis = new NullAxis(() => namedDataSeriesAdapter.Name);
        }

        public IObservable<TableUpdate> Updated => throw new NotSupportedException();

        public IRelativeAxis DevelopmentAxis => axis;

        public IAbsoluteAxis ExposureAxis
        {
            get
            {
                // Null whenever the owner's Axis does not implement IAbsoluteAxis.
                return _owner.Axis as IAbsoluteAxis;
            }
        }
        public IDataTable Incremental => null;
        public IDataTable Cumulative => null;
        public string NumberFormat => _namedDataSeriesAdapter.NumberFormat;

        public ISegmentModel Segment => _owner.Segment;

        public bool IsResizable => false;

        /// <summary>
        /// Hidden exactly when the series type is Informative.
        /// </summary>
        public bool IsHidden => Type == SeriesType.Informative;

        public SeriesType Type => _namedDataSeriesAdapter.GetSeriesType();

        /// <summary>
        /// columns share single footnote in Method, not individual column
        /// </summary>
        public string Footnote { get { return string.Empty; } set { throw new NotSupportedException(); } }

        /// <summary>
        /// An InvalidOperationException from the adapter is turned into null, and SourceTables
        /// treats null as having no formula.
        /// </summary>
        public IList<FormulaToken> Formula
        {
            get
            {
                try
                {
                    return _namedDataSeriesAdapter.GetFormula();
                }
                catch (InvalidOperationException)
                {
                    return null;
                }
            }
        }

        public IEnumerable<ITableReference> SourceTables
        {
            get
            {
                // Reading Formula calls the adapter's GetFormula each time. A series without a
                // formula yields no source tables.
                if (Formula == null)
                    return Enumerable.Empty<ITableReference>();
                return _owner.Segment.GetSourceTables(_namedDataSeriesAdapter.GetSources());
            }
        }

        public void Compress(Compression compression) { }

        public bool IsReferenceSource => _namedDataSeriesAdapter.IsReferenceSource();

        public int GetCount() => _namedDataSeriesAdapter.Data.Count;

        public bool IsExcluded(int x, int y)
        {
            return false;
        }

        public void SetExcluded(int x, int y, bool val)
        {
            throw new NotSupportedException();
        }

        public CellState GetCellState(int x)
        {
            return _namedDataSeriesAdapter.Data.GetCellState(x);
        }

        public DoubleValue GetValue(int x)
        {
            return _namedDataSeriesAdapter.Data[x];
        }

        /// <summary>
        /// Each write is mirrored to the segment as a weight update, keyed by the owner's RPID,
        /// this column's RPID, the index and the new value.
        /// </summary>
        public void SetValue(int x, double val)
        {
            _namedDataSeriesAdapter.Data.SetValue(x, val);
            _owner.Segment.UpdateWeight(_owner.CatalogRef.RPID, RPID, x, val);
        }

        public void BeginUpdate()
        { }

        public void EndUpdate()
        { }

        public double GetAggregate(AggregateFunctions agFunc, int subIndex)
        {
            return _namedDataSeriesAdapter.GetAggregateValue(agFunc, subIndex);
        }

        public string Title => _namedDataSeriesAdapter.Name;

        public int RPID => _namedDataSeriesAdapter.RPID;

        /// <summary>
        /// We seed the container to be part of the segment container.
        /// And we create the SeriesModel directly from the MethodModel.
        /// so no need to use those functions.
        /// </summary>
        public void InsertOrUpdateCellNote(int x, string note)
        {
        }

        public void DeleteCellNote(int x)
        {
        }

        public string GetCellNote(int x)
        {
            return string.Empty;
        }

        public bool HasCellNote(int x)
        {
            return false;
        }

        public int GetCurrentCount()
        {
            throw new NotSupportedException();
        }
    }
}
