/*
 * Collects assorted ProjectViewModel behaviour around the project catalog, exhibits, navigation
 * and segments. Export dependencies are built by scanning each user-defined catalog item on the
 * thread pool, then merging and sorting the results, so the output order does not depend on which
 * scan finishes first. Exhibit statistics options from a settings DTO are written into the shared
 * StatisticsVisibilityDictionary and into per-exhibit-type settings. Initialization creates the
 * navigation trees, composites, export tables and compilations in a fixed order, and system
 * navigation paths can later be copied into the project tree node by node. Chart comparison sets
 * are cached per chart type and id, and clearing manual selections runs across segments inside the
 * spinner-backed long-running operation.
 */
using Prirebex.Model;

using Prirebex.Model.Interface;
using Prirebex.Model.SegmentMath;
using ZentaBex.DesktopIntegration.Dtos;
using Microsoft.Win32;
using Solrotec.ReservePro.Services;
using Solrotec.LossReserving.Services;
using Solrotec.LossReserving.UI.ViewModel.Export;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Solrotec.LossReserving.UI.ViewModel.Templates;
using Solrotec.LossReserving.UI.ViewModel.VM;
using System;
using System.Collections.Generic;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Linq;
using System.ComponentModel.Composition;
using System.Data;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

using System.Timers;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public partial class ProjectViewModel : VMBase, INavigationSource, ISegmentManager, IProjectViewModel, IProjectModel
    {
        private static readonly CatalogItem emptyCatalog = new CatalogItem(-1, "Root", Prirebex.Model.DataObjectType.Undefined, null);

        /// <summary>
        /// List all dependencies for all non-default (user defined) items in the current catalog. Including BMHs for sdfs etc...
        /// </summary>
        /// <returns>List<{Dependent item (sdf, triangle, etc...), Dependency item (bmh, triangle, wtavg, etc...), chain of relationship items (segment, tables)}></returns>
        public async Task<List<Tuple<CatalogItem, CatalogItem, List<string>>>> GetAllDependenciesForExport()
        {
            // Indexes every catalog leaf by Id so each task can look its item up again;
            // ToDictionary throws if two leaves share an Id.
            var catalog = this.GetCatalogRoot().TraverseLeafs().ToDictionary(i => i.Id);

            // Only user-defined leaves with a concrete object type are scanned; Undefined entries
            // produce no tuples at all.
            var nonemptyUserItems = catalog.Values.Where(ci => ci.CatalogRef.IsUserDefined && ci.DataObjectType != Prirebex.Model.DataObjectType.Undefined).ToArray();
            var tasks = new List<Task<List<Tuple<CatalogItem, CatalogItem, List<string>>>>>();
            foreach (var item in nonemptyUserItems)
            {
                // Each task closure captures its own id and reads the shared dictionary; the scans
                // run concurrently and all read OrderedSegments and ObjectDefinitionManager.
                var id = item.Id;
                tasks.Add(Task.Run(() =>
                {
                    return this.GetExhibitTemplateRelationships(catalog[id]);
                }));
            }
            // Flattens the per-item lists once every task has finished and sorts by the dependent
            // item's type, then DisplayId. Every scan returns at least one tuple, so each scanned
            // item appears in the result.
            var dependencyTuples = from i in (await Task.WhenAll(tasks))
                                   from i1 in i
                                   orderby i1.Item1.DataObjectType, i1.Item1.DisplayId
                                   select i1;
            return dependencyTuples.ToList();
        }

        /// <summary>
        /// The tables the item uses: those its definition's formulas reference, in every segment,
        /// and the ultimates its method selects, in the segments where it selects them. An item
        /// that uses none gives one entry without a dependency.
        /// </summary>
        private List<Tuple<CatalogItem, CatalogItem, List<string>>> GetExhibitTemplateRelationships(CatalogItem item)
        {
            // Segments are snapshotted once, and every formula source is attributed to the names
            // of all of them, in segment order.
            var segments = OrderedSegments.ToList();
            // Null sources are dropped, and sources the similarity comparer treats as equal
            // collapse to the first one found. Each surviving source gets its own copy of the
            // segment-name list.
            var result = new TableEnumerator(ObjectDefinitionManager).GetSources(item)
                .Where(source => source != null)
                .Distinct(new CatalogItemSimilarityComparer())
                .Select(source => Tuple.Create(item, source, segments.Select(s => s.Name).ToList()))
                .ToList();

            // Method tables are matched to the item by RPID through this comparer rather than
            // plain equality.
            var comparer = new ReserverProIdComparer();
            // Maps each selected ultimate's RPID to the segments that select it, so one tuple is
            // produced per ultimate rather than one per segment.
            var selected = new Dictionary<int, List<string>>();
            foreach (Segment seg in segments)
            {
                var methods = seg.Model.GetLoadedTables<IMethodModel>().Where(t => comparer.Equals(t.CatalogRef.RPID, item.Id));
                foreach (var reference in methods.SelectMany(m => m.GetSelectedUltimatesReferences()))
                {
                    List<string> names;
                    // Example: if the item's method selects ultimate 5012 in segment A twice and
                    // in segment B once, the result is selected[5012] = [A, B]; the Contains check
                    // keeps A from repeating.
                    if (!selected.TryGetValue(reference.RPID, out names))
                        selected[reference.RPID] = names = new List<string>();
                    if (!names.Contains(seg.Name))
                        names.Add(seg.Name);
                }
            }
            foreach (var kvp in selected)
            {
                // An RPID with no catalog entry is skipped silently. A table that is both a
                // formula source and a selected ultimate yields two tuples.
                var dependency = ObjectDefinitionManager.GetCatalogEntry(kvp.Key, Prirebex.Model.DataObjectType.Any);
                if (dependency != null)
                    result.Add(Tuple.Create(item, dependency, kvp.Value));
            }

            // The placeholder tuple, with a null dependency and no segments, keeps an item without
            // dependencies in the export list; consumers must allow a null Item2.
            if (result.Count == 0)
                result.Add(Tuple.Create(item, (CatalogItem)null, new List<string>()));
            return result;
        }

        /// <summary>
        /// Compares RPIDs with plain ==, unlike the comparer used above. A null table counts as no
        /// match.
        /// </summary>
        protected bool UltimateMatchesTableId(IMethodModel table, int matchingTableId)
        {
            if (table == null) { return false; }
            return table.GetSelectedUltimatesReferences().Any(sur => sur.RPID == matchingTableId);
        }

        /// <summary>
        /// Linear scan with ordinal string equality; the first matching segment wins, and a missing
        /// UID gives an empty string, not null.
        /// </summary>
        public string LookupSegmentName(string segmentid)
        {
            foreach (var segment in Segments)
            {
                if (segment.UID == segmentid)
                {
                    return segment.Name;
                }
            }
            return string.Empty;
        }
        public void SetExhibitsOptions(ExhibitSettingsDto dto)
        {
            // Remove Stat Visibility settings if it no longer exists in the project
            var exhibits = GetExhibits();
            // Drops visibility entries whose key matches no current exhibit's type code. The
            // dictionary is rebuilt before the loop below adds entries from the dto.
            this.StatisticsVisibilityDictionary = this.StatisticsVisibilityDictionary.Where(kv => exhibits.Any(ex => ex.Rpid % 1000 == kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value);
            // exhibits is a lazy query, so each enumeration, including the Any inside the filter
            // above, walks the catalog again. The key is Rpid % 1000; for example, Rpid 12003
            // gives 3. Exhibits that share a type code write to one key, and the last matching DTO
            // entry wins.
            foreach (var exhibit in exhibits)
            {
                var typecode = exhibit.Rpid % 1000;
                // The DTO is matched on the full Rpid, not the type code. An exhibit absent from
                // the DTO keeps whatever value survived the filter.
                var stat = dto.DisplaysStatistics.FirstOrDefault(d => d.Rpid == exhibit.Rpid);
                if (stat != null)
                {
                    this.StatisticsVisibilityDictionary[typecode] = stat.Displays;
                }
            }
            // Raised once, after both the pruning and the updates, so listeners see only the final
            // dictionary.
            OnPropertyChanged(nameof(StatisticsVisibilityDictionary));

            var defaultStatisticSettingsDictionary = new Dictionary<ExhibitType, StatOptions>();

            foreach (var statSetting in dto.StatisticSettings)
            {
                var statOption = new StatOptions();
                var statItems = new List<StatItem>();
                var exhibitTypeStr = statSetting.ExhibitType;
                // Enum.Parse throws on an unknown exhibit type name; the visibility changes above
                // are already applied by then, and no per-type settings are applied.
                var exhibitType = (ExhibitType)Enum.Parse(typeof(ExhibitType), exhibitTypeStr);

                foreach (var statistic in statSetting.Statistics)
                {
                    var si = new StatItem();

                    // Statistic and weight names use TryParse, so an unrecognised name leaves the
                    // StatItem's default value instead of failing.
                    if (Enum.TryParse(statistic.StatisticType, out StatTypeEnum statTypeEnum))
                    {
                        si.StatType = statTypeEnum;
                    }

                    if (Enum.TryParse(statistic.Weight, out StatWeightEnum statWeightEnum))
                    {
                        si.Weight = statWeightEnum;
                    }

                    si.ExclFirst = statistic.ExclFirst;
                    si.ExclLast = statistic.ExclLast;
                    si.InclZeros = statistic.InclZeros;
                    si.UseLast = statistic.UseLast;
                    si.ExclHiLow = statistic.ExclHiLow;

                    statItems.Add(si);
                }

                statOption.Stats = statItems;
                statOption.AbbreviateLabels = dto.AbbreviateStatisticsLabels;
                statOption.ExcludeAPInStats = dto.ExcludeAllPriorRowInStatistics;

                // Add throws if the DTO lists the same exhibit type twice.
                defaultStatisticSettingsDictionary.Add(exhibitType, statOption);
            }

            foreach (var exhibitType in defaultStatisticSettingsDictionary.Keys)
            {
                var statOption = defaultStatisticSettingsDictionary[exhibitType];

                // Only the stat list is passed per type, and it is the same list instance. The
                // abbreviation and all-prior flags are applied once, for all types, by
                // SetStatisticsFlags at the end.
                var statOptionCopy = new StatOptions() { Stats = statOption.Stats };

                SetExhibitTypesStatistics(exhibitType, statOptionCopy);
            }

            SetStatisticsFlags(dto.ExcludeAllPriorRowInStatistics, dto.AbbreviateStatisticsLabels);
        }

        /// <summary>
        /// Returns triangle leaves from the engine catalog as exhibit entries, or an empty sequence
        /// when no catalog is loaded.
        /// </summary>
        private IEnumerable<ExhibitDescriptionData> GetExhibits()
        {
            var root = XEngine.GetCatalog();
            if (root == null)
                return Enumerable.Empty<ExhibitDescriptionData>();

            return root.TraverseLeafs()
                .Where(ci => ci.DataObjectType == Prirebex.Model.DataObjectType.Triangle)
                .Select(CreateExhibitEntry);
        }

        public Aggregation Aggregation { get; private set; }

        public CompilationCollection Compilations { get; private set; }

        public CompositeVMData Composites { get; set; }

        public VM.Navigation ProjectNavNodes { get; set; }

        public VM.Navigation SystemNavNodes { get; set; }

        public ExportTable ExportTable { get; set; }

        public ExportExtractTable ExportExtractTable { get; set; }

        public List<PrintingItem> PrintingItemsList { get; set; }

        public string AlternateAriusXML { get; set; }

        /// <summary>
        /// Reads and writes the project name stored in Settings, raising change notification on
        /// every set, even when the value is unchanged.
        /// </summary>
        public string Name
        {
            get => Settings.ProjectName;
            set
            {
                Settings.ProjectName = value;
                OnPropertyChanged(() => Name);
            }
        }

        public string CompanyName { get => Settings.CompanyName; }

        public ExposurePeriodType ExposureType => this.ProjectSettings.ExpoType;

        public int ExposurePeriod => this.ProjectSettings.ExpoPeriodLength;

        public AllPriorAlgorithm AllPriorAlgorithm => this.ProjectSettings.AllPriorAlgorithm;

        public IObservable<String> PropertyObservable
        {
            get { return this.propertyObservable; }
        }
        public static string ChartPalette { get; set; }

        public IDialogService DialogService { get; set; }

        /// <summary>
        /// With a dialog service, the operation runs under RunTaskWithSpinner and its result is
        /// returned directly. Without one, it is awaited with a reporter that discards messages.
        /// </summary>
        public async Task<T> ExecuteLongRunningOperation<T>(Func<Action<string>, Task<T>> operation)
        {
            if (DialogService != null)
            {
                Action<string> reporter = (status) =>
                {
                    // Each status message becomes a new task record that is closed immediately
                    // with that message as its text.
                    var t = TaskManager.CreateNewTask(false);
                    t.Close(status);
                };

                var result = DialogService.RunTaskWithSpinner(() =>
                {
                    return operation(reporter);
                });

                return result;
            }

            return await operation(s => { });
        }

        public void InitializeProjectObjects()
        {
            // Aggregation starts from the current segment names, or from none when Segments is
            // null.
            var names = this.Segments?.Select(s => s.Name) ?? Enumerable.Empty<string>();
            Aggregation = new Aggregation(names);

            Composites = new CompositeVMData(false);
            ProjectNavNodes = new VM.Navigation();
            SystemNavNodes = new VM.Navigation(true);

            //this is for first load
            var systemCompositesLoader = new CompositeVMData(true);

            ExportTable = new ExportTable();
            ExportExtractTable = new ExportExtractTable();

            #region Object definition management

            // Load system collections; only need to do this once!
            ObjectManager.LoadSystemCollections();

            // Checked only after the system collections have loaded. The project tree is
            // initialized from a clone of the system root and stays uninitialized when there is no
            // root.
            if (SystemNavNodes.NavigationRoot != null)
            {
                ProjectNavNodes.Initialize(SystemNavNodes.NavigationRoot.Clone());
            }

            #endregion

            Compilations = new CompilationCollection();
        }

        /// <summary>
        /// Links the node, its children and its grandchildren only; deeper descendants are not
        /// linked. Each call walks the node's ancestors from the root again, so already-linked
        /// ancestors are found instead of duplicated.
        /// </summary>
        public void CreateLinkToSystemNodeAndDescendants(NavNodeElement node)
        {
            CreateLinkToSystemNode(node);

            foreach (var child in node.Children)
            {
                CreateLinkToSystemNode(child);
            }
            node.Children.SelectMany(n => n.Children).ToList()
                .ForEach(n =>
                {
                    CreateLinkToSystemNode(n);
                }
                    );
        }

        /// <summary>
        /// Builds the node's ancestor chain, orders it root-first, drops the system root (the
        /// project root stands in for it), then walks down the project tree. Example: for system
        /// path Root→Claims→Paid, with project Root→Claims, Claims is matched and a shallow copy of
        /// Paid is added under it.
        /// </summary>
        private void CreateLinkToSystemNode(NavNodeElement node)
        {
            List<NavNodeElement> parents = new List<NavNodeElement> { node };
            while (node.Parent != null)
            {
                node = node.Parent;
                parents.Add(node);
            }

            parents.Reverse();

            // The chain always holds at least the starting node, so First cannot fail; here it is
            // the topmost ancestor.
            parents.Remove(parents.First());

            var projnode = ProjectNavNodes.NavigationRoot;

            foreach (var parent in parents)
            {
                var child = FindSimilarInProject(projnode, parent);

                if (child == null)
                {
                    child = parent.ShallowCopy();
                    projnode.Children.Add(child);
                }

                projnode = child;
            }
        }

        /// <summary>
        /// A project child counts as the same node when both Name and NodeType are equal; returns
        /// null when there is none.
        /// </summary>
        private NavNodeElement FindSimilarInProject(NavNodeElement destnode, NavNodeElement srcnode)
        {
            return destnode.Children.Where(n => n.Name == srcnode.Name && n.NodeType == srcnode.NodeType).FirstOrDefault();
        }

        public void NotifyTableLibraryChanged(TemplateProcessor processor)
        {
            foreach (var item in processor.ExhibitTemplates)
            {
                // Each template's exhibit type is recorded under its LocalId. Only ULT and ULDF
                // exhibits are shown in statistics by default, and all others are set to hidden.
                RecordExhibitType(item.ExhibitType, item.LocalId);

                var showInStats = item.ExhibitType == ExhibitType.ULT || item.ExhibitType == ExhibitType.ULDF;
                SetRpidToStatisticsVisibilityDictionary(item.LocalId, showInStats);
            }

            // Runs after every template is recorded, followed by the UDO type update, the
            // deterministic refresh and the navigation notification, in that order.
            SetUndefinedExhibitTypeExhibits();

            UpdateUdoExhibitTypes();
            RefreshDeterministic();
            ObjectDefinitionManager.NotifyNavigationChanged();
        }

        public Prirebex.Model.Interface.ISegmentCalculationEngine GetCalculationEngine(Prirebex.Model.CalculatedSegmentDefinition calculatedSegmentDefinition)
        {
            // A new engine is created for every call and holds a reference to this view model.
            return new SegmentCalculationEngine(this, calculatedSegmentDefinition);
        }

        public Prirebex.Model.Interface.ISegmentModel GetSegment(Guid segmentGuid)
        {
            // Guid.ToString gives the lowercase, hyphenated form, so a segment matches only if its
            // UID is stored in exactly that form. Returns null when none matches.
            var stringGuid = segmentGuid.ToString();
            var seg = this.Segments.FirstOrDefault(a => a.UID == stringGuid);
            if (seg != null)
                return seg.Model;

            return null;
        }

        internal Options.IChartStyleProvider GetChartStyle(CatalogItem ci, string chartType)
        {
            return _chartStyleManager.GetStyle(ci.CatalogRef, chartType);
        }

        /// <summary>
        /// Creates the comparison set on first request and caches it, so later calls with the same
        /// chart type and id return the same instance.
        /// </summary>
        internal Options.IObservableTableSet GetComparisonTables(int id, string chartType)
        {
            var comparisons = GetComparisonsForChartType(chartType);

            Options.ObservableTableSet result;

            if (!comparisons.TryGetValue(id, out result))
            {
                result = InitializeComparisonSet(id, null);
                comparisons[id] = result;
            }

            return result;
        }

        private IDictionary<int, Options.ObservableTableSet> GetComparisonsForChartType(string chartType)
        {
            IDictionary<int, Options.ObservableTableSet> comparisons;

            if (!_chartComparison.TryGetValue(chartType, out comparisons))
            {
                // Ids in each chart type's cache are compared with ReserverProIdComparer.
                comparisons = new Dictionary<int, Options.ObservableTableSet>(new ReserverProIdComparer());
                _chartComparison[chartType] = comparisons;
            }

            return comparisons;
        }

        protected List<CatalogItemReference> GetComparisonOfUltimateReports()
        {
            // Keeps comparison-report leaves whose Id % 1000 is one of these codes; for example,
            // Id 7012 gives 12, which matches.
            var ultimates = new[] { 3, 12, 21, 28, 56 };
            return this.ObjectDefinitionManager.GetCatalogRoot().TraverseLeafs().Where(i => i.DataObjectType == XEngine.USER_COMPARISON_REPORTS_UI && ultimates.Contains(i.Id % 1000)).Select(i => i.CatalogRef).ToList();
        }

        public async Task ClearManualSelections(IEnumerable<Segment> segments,
            bool clearSdfs, bool clearInterpolatedSdfs, bool clearUltimates)
        {
            await ExecuteLongRunningOperation(async report =>
            {
                var comparisonOfUltimates = GetComparisonOfUltimateReports();
                // The comparison list and the SDF exhibit list are computed once for all segments;
                // the exhibit list is fetched only when either SDF flag is set.
                var exhibitsWithSdfs = (clearSdfs || clearInterpolatedSdfs) ? GetSelectedDefaultSdfsExhibits() : null;

                // Segments are cleared one after another, and progress is reported after each one.
                foreach (var segment in segments)
                {
                    if (exhibitsWithSdfs != null)
                    {
                        await SelectionAutomationProcessor.ClearExhibitFactors(segment.Model, exhibitsWithSdfs, clearSdfs, clearInterpolatedSdfs);
                    }
                    if (clearUltimates)
                    {
                        await SelectionAutomationProcessor.ClearUltimates(segment.Model, comparisonOfUltimates);
                    }

                    report($"{segment.Name} clear manual selections were applied");
                }

                // All segments are recalculated once, after every segment is cleared, rather than
                // after each one.
                RecalculateAllSegments();
                return true;
            });
        }

        public bool FdaDisplayTotals(int id)
        {
            return this.ObjectDefinitionManager.FdaDisplayTotals(id);
        }

        public void AdjustSmoothingRangesForPartialPeriod()
        {
            foreach (var seg in Segments)
            {
                // Delegates to each segment in turn, with no project-level calculation.
                seg.AdjustSmoothingRangesForPartialPeriod();
            }
        }

        private static List<int> GetComparisonReportIds(IObjectDefinitionManager odm)
        {
            // Returns the RPIDs of comparison-report leaves that the manager classifies as summary
            // reports.
            return odm.GetCatalogRoot().TraverseLeafs().Where(i => i.DataObjectType == XEngine.USER_COMPARISON_REPORTS_UI && odm.IsSummaryReport(i)).Select(i => i.CatalogRef.RPID).ToList();
        }

        private CatalogItemReference GetCatalogReference(int id)
        {
            // Looks the entry up with type Undefined; gives null when there is no entry.
            return this.ObjectDefinitionManager.GetCatalogEntry(id, Prirebex.Model.DataObjectType.Undefined)?.CatalogRef;
        }

        private CatalogItem GetTriangleCatalogEntry(int id)
        {
            // Same lookup as above, but restricted to triangle entries.
            return this.ObjectDefinitionManager.GetCatalogEntry(id, Prirebex.Model.DataObjectType.Triangle);
        }

        /// <summary>
        /// Engine segment batching starts when an instance is constructed and stops when it is
        /// disposed, so instances belong in a using block. AddSegment forwards to the owner with
        /// its last argument set to true, and throws once the instance is disposed.
        /// </summary>
        private class SegmentCloner : ISegmentCloner, IDisposable
        {
            private ProjectViewModel _owner;
            private bool disposedValue;

            public SegmentCloner(ProjectViewModel owner)
            {
                _owner = owner;
                XEngine.StartSegmentBatching();
            }

            public Segment AddSegment(string segmentName, string segmentDescription, Guid uid)
            {
                if (disposedValue)
                {
                    throw new ObjectDisposedException(nameof(SegmentCloner));
                }
                return _owner.AddSegment(segmentName, segmentDescription, uid, true);
            }

            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    // The disposed flag ensures StopSegmentBatching runs once, whether disposal
                    // comes from Dispose or from the finalizer.
                    XEngine.StopSegmentBatching();
                    _owner = null;
                    disposedValue = true;
                }
            }

            ~SegmentCloner()
            {
                // Runs only if Dispose was never called, so batching still stops, at an
                // unpredictable time on the finalizer thread.
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                // Suppressing finalization stops the finalizer from repeating the disposal.
                GC.SuppressFinalize(this);
            }
        }
    }
}
