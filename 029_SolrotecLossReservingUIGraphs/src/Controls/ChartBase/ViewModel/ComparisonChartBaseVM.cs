/*
 * Keeps a chart's comparison exhibit in step with the base model's comparison set, and lists the
 * exhibits that can be picked, sorted by RPID after a leading none entry. Changes to the set
 * arrive through a property-change hook and an Updated subscription and run
 * ComparisonTablesChanged, which replaces the comparison provider, has the subclass build rows
 * from it, and refreshes the list and ComparedTo. Picking from the list or dropping an exhibit
 * edits the set instead, and that edit comes back through the same path. A comparison provider is
 * discarded when it reports a global data change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using Prirebex.Model;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Data;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel;
using Solrotec.LossReserving.UI.Graphs.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Prism.Commands;

namespace Solrotec.LossReserving.UI.Graphs.Controls.ChartBase.ViewModel
{
    internal abstract class ComparisonChartBaseVM : ChartBaseVM<IExhibitModelSeriesProvider>
    {
        #region Private Fields

        /// <summary>
        /// Index 0 holds ComparisonTableItem.None; later items stay ordered by RPID because
        /// ResetComparableList merges into them in place rather than rebuilding the collection.
        /// </summary>
        private readonly ObservableCollection<ComparisonTableItem> _comparableTables = new ObservableCollection<ComparisonTableItem>();
        protected IExhibitModelSeriesProvider _cmpModel;
        /// <summary>
        /// Matches references by RPID alone, so a table that is both comparable and already
        /// selected is listed once.
        /// </summary>
        private static TableRefComparer Comparer = new TableRefComparer();
        private bool _showComparisonTools;
        private IDisposable _subscription;

        #endregion Private Fields

        #region Protected Constructors

        protected ComparisonChartBaseVM(IGraphControlVM graph, IExhibitModelSeriesProvider model)
            : base(graph, model)
        {
            // The list is filled before the default view is taken, so the view starts with the
            // current tables.
            Anchors.Add(model.WhenPropertyChanged(nameof(IExhibitModelSeriesProvider.ComparisonTables), ComparisonTablesReplaced));
            ResetComparableList();
            ComparableTables = CollectionViewSource.GetDefaultView(_comparableTables);
        }

        #endregion Protected Constructors

        #region Public Properties

        public ICollectionView ComparableTables { get; }

        public ComparisonTableItem ComparedTo {
            get {
                // With an empty or null set catRef is null, so the first item whose TargetRef has
                // no RPID matches; an unmatched table yields None.
                var catRef = BaseModel?.ComparisonTables?.FirstOrDefault();
                var comparer = ComparableTables?.OfType<ComparisonTableItem>().FirstOrDefault(i =>
                    Equals(i?.TargetRef?.RPID, catRef?.RPID))
                                                 ?? ComparisonTableItem.None;
                return comparer;
            }
            set {
                // A null selection leaves the comparison unchanged.
                if (value == null)
                {
                    return;
                }
                if (value.TargetRef == null)
                {
                    // Passing null removes the first table in the set.
                    RemoveComparison(null);
                }
                else
                {
                    SetComparison(value.TargetRef);
                }
            }
        }

        public virtual object HelpToolTip => new TextBlock {
            MaxWidth = 300,
            TextWrapping = TextWrapping.Wrap,
            Inlines = {
                new Bold(new Run("Comparative Graphs")),
                new LineBreak(),
                new Run("Select another exhibit "),
                new Bold(new Run("from the list")),
                new Run(" to compare on the current graph."),
                new LineBreak(),
                new Run("Toggle between the current exhibit graph and a comparative graph with the "),
                new Bold(new Run("Show/hide comparative graph")),
                new Run(" icon.")
            }
        };

        public bool ShowComparisonTools {
            get { return _showComparisonTools; }
            set { SetProperty(ref _showComparisonTools, value); }
        }

        #endregion Public Properties

        #region Protected Abstast

        protected abstract IExhibitModelSeriesProvider BaseModel { get; }

        #endregion

        #region protected members

        protected void ComparisonTablesChanged(IObservableTableSet tables)
        {
            // A provider whose source is dead is disposed first, so the check below finds no
            // provider and builds a new one.
            if (_cmpModel != null && _cmpModel.SourceIsDead)
            {
                DisposeHelper.DisposeAndClear(ref _cmpModel);
            }

            // The current provider is kept while its table is still in the set; otherwise the
            // first table in the set becomes the comparison.
            if (tables == null || _cmpModel == null || !tables.Contains(_cmpModel.SourceModel.CatalogRef))
            {
                var compTbl = tables?.FirstOrDefault();
                // The old provider is disposed even when no table remains to replace it.
                DisposeHelper.DisposeAndClear(ref _cmpModel);
                if (compTbl != null)
                {
                    _subscription?.Dispose();
                    _subscription = null;

                    _cmpModel = SeriesProviderFactory.Create<IExhibitModelSeriesProvider>(BaseModel, compTbl);

                    // On the first global data change the work is acknowledged, then the provider
                    // and this subscription are dropped; _cmpModel is left null, so the next
                    // ComparisonTablesChanged builds a fresh provider.
                    var feedbackObserver = Observer.Create<TableUpdateFeedback>(feedback => {
                        feedback.WorkDone.OnNext(true);
                        DisposeHelper.DisposeAndClear(ref _cmpModel);
                        _subscription?.Dispose();
                        _subscription = null;
                    });

                    _subscription = _cmpModel.GlobalDataChanged.Subscribe(feedbackObserver);

                    CreateComparisonRows(_cmpModel);

                    // Adding the provider to Anchors ties its disposal to this view model.
                    Anchors.Add(_cmpModel);
                    ShowComparisonTools = true;
                }
                else
                {
                    ShowComparisonTools = false;
                    IsCompareMode = false;
                }
            }
            ResetComparableList();
            OnPropertyChanged(nameof(ComparedTo));
        }

        protected void RemoveComparison(CatalogItemReference compTbl)
        {
            // When compTbl is null, the first table in the set is removed.
            BaseModel?.ComparisonTables?.ExceptWith(new[] { compTbl ?? (BaseModel?.ComparisonTables?.FirstOrDefault()) } );
        }

        protected void SetComparison(CatalogItemReference compTbl)
        {
            // Nothing happens when the table is already selected, and IsCompareMode is left as it
            // is.
            if (BaseModel.ComparisonTables != null &&
                !BaseModel.ComparisonTables.Contains(compTbl))
            {
                // The union holds the old selection plus compTbl, and the symmetric difference
                // removes every old table and adds compTbl. For example, a set {A} with B gives
                // [A, B], and the set ends as {B}, so it holds one comparison at a time.
                var newSelection = BaseModel.ComparisonTables.Union(new[] { compTbl }).ToList();
                BaseModel.ComparisonTables.SymmetricExceptWith(newSelection);
                IsCompareMode = true;
            }
        }

        #endregion protected members

        #region Public Methods

        public void DropExhibitTable(IDataObject obj)
        {
            // Only drops that carry a CatalogItemReference for an exhibit are accepted.
            if (!obj.GetDataPresent("CatalogItemReference"))
            {
                return;
            }
            var catRef = obj.GetData("CatalogItemReference") as CatalogItemReference;
            // Only exhibits include
            if (catRef == null || catRef.ObjectType != DataObjectType.Exhibit)
            {
                return;
            }
            SetComparison(catRef);
        }

        #endregion Public Methods

        #region Protected Methods
        protected override void UnlinkFromSources()
        {
            base.UnlinkFromSources();
            // The field is only cleared here; the provider is still held in Anchors.
            _cmpModel = null;
        }

        private IEnumerable<CatalogItemReference> GetComparableTables()
        {
            // With a selection present, the union keeps the selected tables listed even when the
            // model does not offer them as comparable.
            if ((Model.ComparisonTables?.Count ?? 0) == 0)
            {
                return Model.GetComparableTables();
            }
            else
            {
                return Model.GetComparableTables().Union(Model.ComparisonTables, Comparer);
            }
        }

        private void ResetComparableList()
        {
            if (_comparableTables.Count < 1)
            {
                _comparableTables.Add(ComparisonTableItem.None);
            }
            // working is the next index to fill; it starts at 1 so None is never touched.
            var working = 1;

            foreach (var newRef in GetComparableTables().OrderBy(r => r.RPID))
            {
                working = UpdateItemIfNeeded(newRef, working);
            }
            // Items past the last matched index have no counterpart in the new tables and are
            // removed.
            while (_comparableTables.Count > working)
            {
                _comparableTables.RemoveAt(_comparableTables.Count - 1);
            }
        }

        /// <summary>
        /// Merges one sorted reference into the list at idx and returns the next index. Example:
        /// with [None, 3, 7] and newRef 5 at idx 1, 3 is removed because it is below 5, then at idx
        /// 1 the 7 does not match and is higher, so 5 is inserted there and 2 is returned.
        /// </summary>
        private int UpdateItemIfNeeded(CatalogItemReference newRef, int idx)
        {
            if (idx >= _comparableTables.Count)
            {
                _comparableTables.Add(new ComparisonTableItem(newRef));
                return idx + 1;
            }
            var current = _comparableTables[idx];
            if (current.UpdateIfMatching(newRef))
            {
                return idx + 1;
            }
            //Current record has been removed, kill it
            if (current.TargetRef.RPID < newRef.RPID)
            {
                _comparableTables.RemoveAt(idx);
                return UpdateItemIfNeeded(newRef, idx);
            }
            _comparableTables.Insert(idx, new ComparisonTableItem(newRef));
            return idx + 1;
        }

        protected void ComparisonTablesReplaced(IExhibitModelSeriesProvider provider)
        {
            // Notifications from any provider other than BaseModel are ignored.
            if (provider == BaseModel)
            {
                ComparisonTablesChanged(provider.ComparisonTables);
                if (BaseModel.ComparisonTables != null)
                {
                    // Every replacement of the set adds another Updated subscription to Anchors.
                    Anchors.Add(BaseModel.ComparisonTables.Updated.Subscribe(_ => { ComparisonTablesChanged(BaseModel.ComparisonTables); }));
                }
            }
        }
        #endregion Protected Methods
        #region Abstract methods
        /// <summary>
        /// Called right after a new comparison provider and its data-change subscription are set
        /// up.
        /// </summary>
        public abstract void CreateComparisonRows(IExhibitModelSeriesProvider cmpModel);
        public abstract bool IsCompareMode { get; set; }
        #endregion Abstract methods
        private class TableRefComparer : IEqualityComparer<CatalogItemReference>
        {
            public bool Equals(CatalogItemReference x, CatalogItemReference y)
            {
                if(x == null)
                {
                    return y == null;
                }
                if(y == null)
                {
                    return false;
                }
                return x.RPID == y.RPID;
            }

            public int GetHashCode(CatalogItemReference obj)
            {
                // Null hashes to 0, which matches Equals treating two nulls as equal.
                return obj?.RPID ?? 0;
            }
        }
    }
}
