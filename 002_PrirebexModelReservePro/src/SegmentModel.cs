/*
 * Sits between one Project and its owning IProjectModel, building table models (inputs, scalars,
 * methods, summary reports, exhibits) on demand by numeric id and caching them. Ids below 1000 are
 * first resolved through the project catalog. Lazily built axes are thrown away whenever the
 * project reports a shape or exposure-axis change. Each shape edit (adding or removing evaluations
 * or prior rows, compressing rows or columns) calls the project and then carries the change to the
 * ultimate auto-selectors, strongly held shape observers, exhibit smoothing ranges, cell notes and
 * the payment pattern, in the order each method sets. The same object also keeps a
 * JSON-serialisable cell-note repository, copies values from a calculation engine for calculated
 * segments, records formula-driven input sources, and can queue actions to run when the UI thread
 * is idle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Threading;
using Prirebex.Model.Interface;
using Solrotec.ReservePro.ObjectModel;
using Solrotec.ReservePro.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Belnevan.Client.Common;
using System.Threading.Tasks;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;

namespace Prirebex.Model.ReservePro
{
    /// <summary>
    /// Disposable: Dispose disposes the project and the subscriptions, empties the model caches and
    /// completes both notification subjects, so the instance must not be used afterwards.
    /// </summary>
    public class SegmentModel : ISegmentModel, IDisposable
    {
        #region Fields
        /// <summary>
        /// Added to a value from ultimateSource in GetSummaryReportForInput to build a full report
        /// id, e.g. 301003000 + 3 = 301003003.
        /// </summary>
        private static readonly int reportBaseId = 301003000;
        /// <summary>
        /// Keyed by the last three digits of an input id (id % 1000), valued with the catalog id of
        /// that input's summary report. The constructor builds one report model per pair, and
        /// GetTargetSummaryReport and GetSummaryReportForInput look inputs up by these digits, e.g.
        /// an input whose id ends in 023 maps to 12.
        /// </summary>
        private static IDictionary<int, int> ultimateSource = new Dictionary<int,int>
        {
            {25, 3},
            {23, 12},
            {24, 21},
            {27, 28},
            {26, 56},
        };

        /// <summary>
        /// Used only as the key comparer of the ultimateAutoSelectors dictionary, so
        /// IsSummaryReport and every other lookup there go through it.
        /// </summary>
        private static IEqualityComparer<int> RpIdComparer = new ReserverProIdComparer();
        private CalculatedSegmentDefinition _calculatedSegmentDefinition;

        private Project project;
        /// <summary>
        /// Input models are held weakly: an InputModel nobody else references can be collected, and
        /// GetOrCreate then builds a fresh one on the next request. Wrapper models created through
        /// HoldTable stay alive because heldTables also references them.
        /// </summary>
        private Dictionary<int, WeakReference<IInputModel>> inputs = new Dictionary<int, WeakReference<IInputModel>>();
        /// <summary>
        /// Strong references to wrapper tables, keyed by RPID. Besides keeping them alive, this is
        /// the set that InsertPeriod, RemovePeriod, CompressRows and
        /// ExtendSummaryOfUltimateReportsDefaults scan for IProjectShapeObserver, so weakly cached
        /// plain models get no such callbacks.
        /// </summary>
        private Dictionary<int, ITableModel> heldTables = new Dictionary<int, ITableModel>();
        /// <summary>
        /// Method models and summary-report models share this cache, keyed by id after DelGraphId
        /// has been applied.
        /// </summary>
        private Dictionary<int, WeakReference<MethodModel>> methods = new Dictionary<int, WeakReference<MethodModel>>();
        private Dictionary<int, WeakReference<ScalarModel>> scalars = new Dictionary<int, WeakReference<ScalarModel>>();
        /// <summary>
        /// Exhibits are held strongly once loaded. GetHistoricalFactors, DeleteHistoricalFactors,
        /// AddNewEval and CompressCols act only on the exhibits already in here.
        /// </summary>
        private Dictionary<int, ExhibitModel> exhibits = new Dictionary<int, ExhibitModel>();

        /// <summary>
        /// Each axis is built on first access. ResetAllAxes swaps in new Lazy holders, so the next
        /// read rebuilds the axis from the project's current values.
        /// </summary>
        private Lazy<DevelopmentAxis> developmentAxis;
        private Lazy<AdjustedDevelopmentAxis> adjustedDevelopmentAxis;
        private Lazy<ExposureAxis> exposureAxis;
        private Lazy<AdjustedDevelopmentAxis> extendedAxis;
        private Lazy<PaymentPatterndDevelopmentAxis> ppaAxis;

        /// <summary>
        /// Emits "Name" or "Description" when those properties change, and is exposed read-only as
        /// HeaderUpdate.
        /// </summary>
        private Subject<string> localHeader;
        private ISeriesLibrary _externalFactors;
        /// <summary>
        /// A null set means no table is locked, so Calculate then touches every catalog leaf.
        /// </summary>
        private HashSet<int> _lockedTables;
        /// <summary>
        /// Non-null only while an InternalDelayedDispatcher is alive. It switches
        /// ScheduleDelayedExecution from running actions at once to queueing them.
        /// </summary>
        private InternalDelayedDispatcher _segmentDispatcher;
        private bool disposedValue;
        /// <summary>
        /// Serialises additions to the delayed-execution queue in ScheduleDelayedExecution.
        /// </summary>
        private readonly object _segmentLock = new object();

        #endregion

        public IProjectModel ProjectModel => projectModel;

        /// <summary>
        /// Maps a formula-driven target input id to its setting, which holds the source exhibit id
        /// and the interpolation curve.
        /// </summary>
        public Dictionary<int, FormulaDrivenSourceSetting> FD_InputSourceDictionary { get; } = new Dictionary<int, FormulaDrivenSourceSetting>();

        #region Constructors
        public SegmentModel(Project project, IProjectModel model)
        {
            // The project model must be assigned before subscribing to it, and before
            // InitializeUltimateAutoSelectors reads SummaryReportsEnabled.
            projectModel = model;

            this.project = project;

            localHeader = new Subject<string>();
            HeaderUpdate = localHeader;

            _propertyChanged = new Subject<string>();

            // Project-model notifications go to OnProjectPropertyChanged. Both subscriptions are
            // collected in one CompositeDisposable that Dispose releases.
            var subs = projectModel.PropertyObservable.Subscribe(OnProjectPropertyChanged);
            // The axes follow the project's shape changes.
            subscriptions = new System.Reactive.Disposables.CompositeDisposable(subs, project.ShapeChanged.Subscribe(OnShapeChanged));

            // Only creates the Lazy holders; no axis is computed until something reads one.
            ResetAllAxes();

            _name = project.WorkflowDescription;
            _description = project.Notes;
            // Must be assigned before InitializeUltimateAutoSelectors, because every report and
            // input model created there fetches its note container through GetNotesContainer,
            // which reads this field.
            _cellNotesRepository = BlockCellNoteContainer.FromSegment(this);
            // Builds the summary-report models eagerly; this can also create input models through
            // GetInput, which is why the note loop below runs afterwards.
            ultimateAutoSelectors = InitializeUltimateAutoSelectors();

            // Reapplies notes to every input model created during construction that the weak cache
            // still holds; inputs already collected are skipped.
            foreach (KeyValuePair<int, WeakReference<IInputModel>> entry in inputs)
            {
                IInputModel input;
                if (entry.Value.TryGetTarget(out input))
                    input.ReapplyNotes(GetNotesContainer(entry.Key));
            }
        }

        /// <summary>
        /// A segment whose exhibits also offer the external factors of the library.
        /// </summary>
        public SegmentModel(Project project, IProjectModel model, ISeriesLibrary externalFactors)
            : this(project, model)
        {
            // Without a library, GetExternalFactors returns an empty sequence.
            _externalFactors = externalFactors;
        }
        #endregion

        #region Project Model Hooks
        /// <summary>
        /// Notifies only exhibits that are already loaded. It iterates a snapshot list so that the
        /// exhibits dictionary can change while notifications run.
        /// </summary>
        public virtual void RefreshExhibits()
        {
            foreach (var exhibit in exhibits.Values.ToList())
            {
                exhibit.NotifyOptionsUpdated();
            }
        }

        /// <summary>
        /// All five holders are replaced together because the derived axes read exposureAxis.Value
        /// and developmentAxis.Value when they are built. Axis objects handed out earlier are not
        /// changed here.
        /// </summary>
        private void ResetAllAxes()
        {
            developmentAxis = new Lazy<DevelopmentAxis>(InitDevelopmentAxis);
            exposureAxis = new Lazy<ExposureAxis>(InitExposureAxis);
            adjustedDevelopmentAxis = new Lazy<AdjustedDevelopmentAxis>(InitAdjustedAxis);
            extendedAxis = new Lazy<AdjustedDevelopmentAxis>(InitExtendedAxis);
            ppaAxis = new Lazy<PaymentPatterndDevelopmentAxis>(InitPaymentPatternAxis);
        }

        /// <summary>
        /// Builds the exposure axis from project shape counts. Example: 12 months in the first
        /// development period, 10 developments of 12 months and 12 months in the last calendar
        /// period give 12 + 8 × 12 + 12 = 120 total months.
        /// </summary>
        private ExposureAxis InitExposureAxis()
        {
            int totalMonths =
                  project.NumMonthsFirstDevPeriod +
                  (project.NumDevelopments - 2) * project.DevPeriodLength +
                  project.LastCalendarPeriodMonth;

            // Starts at day 1 of the first exposure month and moves forward by the total months
            // minus one exposure period; with 120 months and 12-month exposures that is 108
            // months, landing nine years later in the same month.
            var endDate = new DateTime(project.FirstExposureDate.Year, project.FirstExposureDate.Month, 1).AddMonths(totalMonths - project.ExpoPeriodLength);

            // The label is read through a delegate, so it follows later exposure-type changes; it
            // becomes empty once projectModel is null after Dispose.
            return new ExposureAxis(() => projectModel == null ? string.Empty : projectModel.ExposureType.ShortName,
                project.FirstExposureDate.Year, project.FirstExposureDate.Month,
                endDate.Year, endDate.Month,
                project.ExpoPeriodLength, project.NumExposures)
            { HasAllPrior = project.HasAllPrior() };
        }

        private DevelopmentAxis InitDevelopmentAxis()
        {
            // Reading TotalMonths forces the exposure axis to build first.
            int totalMonths = exposureAxis.Value.TotalMonths;

            return new DevelopmentAxis(@"Months of development",
                project.DevPeriodLength, project.NumMonthsFirstDevPeriod, totalMonths);
        }

        /// <summary>
        /// Identical to InitAdjustedAxis except that the extrapolation count comes from
        /// ExtendedPeriodCount, i.e. the project's NumberOfExtrapolationPeriods at build time. The
        /// ratio argument uses integer division, e.g. 12-month exposures over 3-month developments
        /// give 4.
        /// </summary>
        private AdjustedDevelopmentAxis InitExtendedAxis()
        {
            var expAxis = exposureAxis.Value;
            var devAxis = developmentAxis.Value;

            return new AdjustedDevelopmentAxis(
                devAxis, devAxis.Count - 1, expAxis.PeriodLength / devAxis.PeriodLength, devAxis.Adjustment, devAxis.LastPeriod, expAxis.Count)
            { ExtrapolationCount = ExtendedPeriodCount };
        }

        /// <summary>
        /// The unextrapolated variant: same arguments as the extended axis but ExtrapolationCount
        /// is fixed at 0.
        /// </summary>
        private AdjustedDevelopmentAxis InitAdjustedAxis()
        {
            var expAxis = exposureAxis.Value;
            var devAxis = developmentAxis.Value;

            return new AdjustedDevelopmentAxis(
                devAxis, devAxis.Count - 1, expAxis.PeriodLength / devAxis.PeriodLength, devAxis.Adjustment, devAxis.LastPeriod, expAxis.Count)
            { ExtrapolationCount = 0 };
        }

        /// <summary>
        /// Same base arguments as the extended axis, plus the payment-pattern age increment. It is
        /// rebuilt only when the axes are reset, so it captures the increment and extrapolation
        /// count current at that moment.
        /// </summary>
        private PaymentPatterndDevelopmentAxis InitPaymentPatternAxis()
        {
            var expAxis = exposureAxis.Value;
            var devAxis = developmentAxis.Value;

            return new PaymentPatterndDevelopmentAxis(
                devAxis, devAxis.Count - 1, expAxis.PeriodLength / devAxis.PeriodLength, devAxis.Adjustment, devAxis.LastPeriod, expAxis.Count, PaymentPatternAgeIncrement)
            { ExtrapolationCount = ExtendedPeriodCount };
        }

        /// <summary>
        /// Only these three property names matter. An exposure-axis change rebuilds the axes
        /// without refreshing exhibits, while the two dictionary changes refresh exhibits without
        /// touching the axes.
        /// </summary>
        private void OnProjectPropertyChanged(string name)
        {
            switch (name)
            {
                case "ExposureAxis":
                    ResetAllAxes();
                    break;
                case "HistoricalFactorsLibraryDictionary":
                    RefreshExhibits();
                    break;
                case "StatisticsVisibilityDictionary":
                    RefreshExhibits();
                    break;
            }
        }

        /// <summary>
        /// Axes are reset before exhibits are refreshed, so exhibits reading axes during the
        /// refresh see the new shape.
        /// </summary>
        private void OnShapeChanged(RpShape shape)
        {
            ResetAllAxes();
            RefreshExhibits();
        }

        #endregion

        #region SummaryReports / UltimateData 
        private Dictionary<int, IAutoSelector> ultimateAutoSelectors;

        /// <summary>
        /// Creates one summary-report model per ultimateSource pair and keeps that report's
        /// auto-selector under the report's catalog id.
        /// </summary>
        private Dictionary<int, IAutoSelector> InitializeUltimateAutoSelectors()
        {
            var selectors = new Dictionary<int, IAutoSelector>(RpIdComparer);

            foreach (var sumPair in ultimateSource)
            {
                var ult = project.GetCatalogEntry(sumPair.Key, DataObjectType.Input);
                var sumRep = project.GetCatalogEntry(sumPair.Value, DataObjectType.SummaryReport);
                // The report model is cached in methods under the report id, and the selector
                // watches the matching ultimate input.
                var sumRepModel = GetOrCreate(sumRep.Id, methods, b => CreateSummaryReport(b, GetInput(ult.Id), sumRep.Id));
                // Selectors exist only when SummaryReportsEnabled was true when the report was
                // created, so with reports disabled this dictionary stays empty and
                // GetSummaryReports yields nothing.
                if (sumRepModel.AutoSelector != null)
                    selectors[sumRep.Id] = sumRepModel.AutoSelector;
            }

            return selectors;
        }

        /// <summary>
        /// Throws when the project has no definition for the report. From
        /// InitializeUltimateAutoSelectors, id and summaryReportId are the same value, so the
        /// report and its selector share one note container.
        /// </summary>
        private MethodModel CreateSummaryReport(int id, IInputModel targetUltimate, int summaryReportId)
        {
            var def = project.GetReport(id, false);
            if (def == null) throw new InvalidOperationException("Summary report definition must be available here");
            var sumRepModel = new MethodModel(this, def, GetNotesContainer(id));

            if (projectModel.SummaryReportsEnabled)
            {
                var selector = new UltimateAutoSelector(sumRepModel, targetUltimate, GetNotesContainer(summaryReportId), null);
                //setup hooking relationship here
                sumRepModel.SetAutoSelector(selector);
            }

            return sumRepModel;
        }

        /// <summary>
        /// Passes the project's own observable through; the constructor subscribes to the same
        /// source.
        /// </summary>
        public IObservable<RpShape> ShapeChanged { get { return project.ShapeChanged; } } 
        #endregion

        #region Payment Pattern
        /// <summary>
        /// Read straight from the project; writes go through SetExtendedPeriodCount so that cell
        /// notes are adjusted before the table is resized.
        /// </summary>
        public int ExtendedPeriodCount
        {
            get
            {
                return project.NumberOfExtrapolationPeriods;
            }
            set
            {
                SetExtendedPeriodCount(value);
            }
        }

        /// <summary>
        /// Stored only on this object and reused by each shape edit when it rebuilds the payment
        /// pattern via SetPaymentPatternStructure.
        /// </summary>
        public int PaymentPatternNumExtrapolation { get; set; }

        public AgeIncrementEnum PaymentPatternAgeIncrement
        {
            get
            {
                return project.PaymentPatternAgeIncrement;
            }
            set
            {
                project.PaymentPatternAgeIncrement = value;
            }
        }

        /// <summary>
        /// Shrinking moves cell notes first, with a zero-shift transformer built from the current
        /// axes, and only then resizes the payment-pattern table. Growing skips the note
        /// adjustment.
        /// </summary>
        private void SetExtendedPeriodCount(int value, bool forceUpdate = false)
        {
            int currentExtrapolationCount = project.NumberOfExtrapolationPeriods;
            int newExtrapolationCount = value;

            if (newExtrapolationCount < currentExtrapolationCount)
                AdjustCellNotes(CreateTransformer(0, false));

            project.ResizePaymentPatternTable(value, false, forceUpdate);
        }

        #endregion

        #region Axes
        /// <summary>
        /// Each axis property forces its Lazy and so rebuilds the axis when the holders were reset
        /// since the last read.
        /// </summary>
        public IRelativeAxis DevelopmentAxis { get { return developmentAxis.Value; } }

        public IAbsoluteAxis ExposureAxis { get { return exposureAxis.Value; } }

        // AdjustedDevelopmentAxis and ExtendedDevelopmentAxis both provide relative axis of the UncollapsedAxis on which
        // the simple DevelopmentAxis is based.  Used for Lee Plot for example.  AdjustedDevelopmentAxis provides the 
        // axis without extrapolation. ExtendedDevelopmentAxis provides the axis including any selected extrapolation.
        // These are actually used primarily to provide summaries of the datasets with varying alignments.
        public IRelativeAxis AdjustedDevelopmentAxis { get { return adjustedDevelopmentAxis.Value; } }

        public IRelativeAxis ExtendedDevelopmentAxis { get { return extendedAxis.Value; } }

        public IRelativeAxis PaymentPatternDevelopmentAxis { get { return ppaAxis.Value; } }
        #endregion

        #region IProjectSegment Members
        private string _name;
        private string _description;

        /// <summary>
        /// Setting an equal value emits nothing; a real change is published on HeaderUpdate as
        /// "Name".
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    localHeader.OnNext("Name");
                }
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    localHeader.OnNext("Description");
                }
            }
        }

        /// <summary>
        /// Returns an empty string when there is no project model, as after Dispose.
        /// </summary>
        public string CompanyName
        {
            get
            {
                return projectModel != null ? projectModel.CompanyName : string.Empty;
            }
        }

        /// <summary>
        /// Reading this builds the exposure axis if it is not yet built.
        /// </summary>
        public DateTime ValuationDate
        {
            get
            {
                return exposureAxis.Value.ValuationDate;
            }
        }

        public IObservable<string> HeaderUpdate { get; private set; }

        private Subject<string> _propertyChanged;

        public IObservable<string> PropertyChanged
        {
            get
            {
                return _propertyChanged;
            }
        }

        /// <summary>
        /// Returns null when the catalog has no entry for the id; otherwise the reference carries
        /// the project tag and the object's current status.
        /// </summary>
        public ITableReference GetReference(int id)
        {
            var ci = project.GetCatalogEntry(id, DataObjectType.Unknown);
            return ci == null ? null : new TableReference(ci, project.Tag) { Status = project.GetDataObjectStatus(ci.Id) };
        }

        public ITableReference GetReference(int id, DataObjectType objType)
        {
            var ci = project.GetCatalogEntry(id, objType);
            return ci == null ? null : new TableReference(ci, project.Tag) { Status = project.GetDataObjectStatus(ci.Id) };
        }

        /// <summary>
        /// Evaluated lazily. Ids that do not resolve are dropped, and a null id list gives an empty
        /// sequence.
        /// </summary>
        public IEnumerable<ITableReference> GetSourceTables(IEnumerable<int> tableIds)
        {
            return tableIds != null
                ? tableIds.Select(GetReference).Where(r => r != null)
                : Enumerable.Empty<ITableReference>();
        }

        /// <summary>
        /// Returns the summary-report catalog id tied to an input by its last three digits, or 0
        /// for non-inputs and unmapped inputs. Example: RPID 101000023 gives 23, which maps to 12.
        /// </summary>
        public int GetTargetSummaryReport(CatalogItemReference catalogRef)
        {
            if (catalogRef.ObjectType != DataObjectType.Input) return 0;
            int ret;
            return ultimateSource.TryGetValue(catalogRef.RPID % 1000, out ret) ? ret : 0;
        }

        public IEnumerable<IMethodModel> GetSummaryReports()
        {
            // Lists only the reports that received an auto-selector at construction.
            return ultimateAutoSelectors.Values.Select(b => b.Report);
        }

        /// <summary>
        /// Without a project model everything is read-only. Otherwise only inputs that feed a
        /// summary report are forced read-only, and only while summary reports are enabled.
        /// </summary>
        public bool IsForcedReadOnly(CatalogItemReference catalogRef)
        {
            if (projectModel == null) return true;
            return GetTargetSummaryReport(catalogRef) != 0 && projectModel.SummaryReportsEnabled;
        }

        #endregion

        #region Input Data
        /// <summary>
        /// Only acts when the cached model is still alive. It drops the weak entry and keeps the
        /// live model, wrapped in a new ComparisonColumnModel, strongly in heldTables.
        /// </summary>
        public void RemoveFromInputsCache(int rpid)
        {
            WeakReference<IInputModel> input;
            IInputModel target;
            if (inputs.ContainsKey(rpid) && inputs.TryGetValue(rpid, out input) && input.TryGetTarget(out target))
            {
                inputs.Remove(rpid);
                HoldTable(new ComparisonColumnModel(target, GetNotesContainer(rpid)));
            }
        }

        /// <summary>
        /// Ids below 1000 are catalog short ids and are swapped for the full id. Anything XEngine
        /// does not classify as an input returns null.
        /// </summary>
        public IInputModel GetInput(int id)
        {
            if (id < 1000)
            {
                var ci = project.GetCatalogEntry(id, DataObjectType.Input);
                if (ci == null)
                    return null;
                id = ci.Id;
            }
            if (!XEngine.IsInput(id))
                return null;

            // Stripping the graph offset first makes graph and plain ids share one cache entry.
            id = DelGraphId(id);

            return GetOrCreate<IInputModel>(id, inputs, b =>
            {
                var input = project.GetInput(b);
                if (input == null)
                    return null;

                // The stored input shape decides the model returned: TrendIndex and Comparison
                // inputs get wrappers kept in heldTables, and every other shape gets the plain
                // InputModel.
                var forId = projectModel.GetInputShape(id);
                var tableModel = new InputModel(this, input, GetNotesContainer(id));
                switch (forId)
                {
                    case ValueShape.TrendIndex:
                        return HoldTable(new AdjustmentModel(tableModel, ShapeChanged));
                    case ValueShape.Comparison:
                        return HoldTable(new ComparisonColumnModel(tableModel, GetNotesContainer(id)));
                }
                // A plain input is held only through the weak cache.
                return tableModel;
            });
        }

        /// <summary>
        /// Does nothing unless the input exists and its cached model is a ComparisonColumnModel.
        /// </summary>
        public void InitializeComparisonColumnModel(int id)
        {
            var input = GetInput(id);
            if (input == null)
                return;
            var comparisonmodel = input as ComparisonColumnModel;
            if (comparisonmodel != null)
                comparisonmodel.InitializeManualOverride();
            return;
        }

        /// <summary>
        /// Keeps the table strongly under its RPID until it raises ReloadRequested. The
        /// subscription then removes that id, and the next GetInput call builds a new model.
        /// </summary>
        private T HoldTable<T>(T table) where T : ITableModel
        {
            int id = table.CatalogRef.RPID;
            heldTables[table.CatalogRef.RPID] = table;
            table.Updated.Where(tu => tu.UpdateType == TableUpdateEvent.ReloadRequested).Subscribe(tu =>
            {
                heldTables.Remove(id);
            });
            return table;
        }

        /// <summary>
        /// Unlike the other getters, this one does not resolve short ids or strip graph offsets;
        /// the id must already be a scalar id.
        /// </summary>
        public IScalarModel GetScalar(int id)
        {
            if (!XEngine.IsScalar(id))
                return null;

            return GetOrCreate<ScalarModel>(id, scalars, b =>
            {
                var scalar = project.GetScalar(b);
                if (scalar == null)
                    return null;

                return new ScalarModel(this, scalar, GetNotesContainer(id));
            });
        }

        /// <summary>
        /// Same resolution as GetInput but through the Method catalog type; models are cached in
        /// the shared methods dictionary.
        /// </summary>
        public IMethodModel GetMethod(int id)
        {
            if (id < 1000)
            {
                var ci = project.GetCatalogEntry(id, DataObjectType.Method);
                if (ci == null)
                    return null;
                id = ci.Id;
            }
            if (!XEngine.IsMethod(id))
                return null;

            id = DelGraphId(id);
            return GetOrCreate(id, methods, b =>
            {
                var method = project.GetMethod(b, true);
                if (method == null)
                    return null;
                return new MethodModel(this, method, GetNotesContainer(id));
            });
        }
        
        /// <summary>
        /// Resolves short ids through the SummaryReport catalog type, then normalises the id before
        /// caching.
        /// </summary>
        public IMethodModel GetReport(int id)
        {
            if (id < 1000)
            {
                var ci = project.GetCatalogEntry(id, DataObjectType.SummaryReport);
                if (ci == null)
                    return null;
                id = ci.Id;
            }
            if (!XEngine.IsReport(id))
                return null;
            // Clears the ten-thousands and hundred-thousands digits. Example: 301053003 % 1000000
            // = 53003, / 10000 = 5, so 50000 is subtracted, giving 301003003.
            id -= id % 1000000 / 10000 * 10000;
            id = DelGraphId(id);
            return GetOrCreate(id, methods, b =>
            {
                var method = project.GetReport(b, true);
                if (method == null)
                    return null;
                return new MethodModel(this, method, GetNotesContainer(id));
            });
        }

        /// <summary>
        /// Intentionally empty: report and method models leave the cache only on ReloadRequested or
        /// through garbage collection.
        /// </summary>
        public void Release(IMethodModel model)
        {
        }

        /// <summary>
        /// After short-id resolution, any id that XEngine does not type as an exhibit returns null.
        /// </summary>
        public IExhibitModel GetExhibit(int id)
        {
            if (id < 1000)
            {
                var ci = project.GetCatalogEntry(id, DataObjectType.Exhibit);
                if (ci == null)
                    return null;
                id = ci.Id;
            }
            if (XEngine.GetDataObjectType(id) != DataObjectType.Exhibit)
                return null;

            id = DelGraphId(id);
            return GetExhibitInternal(id);
        }

        /// <summary>
        /// Skips id checks and graph stripping; internal callers pass ids taken straight from
        /// catalog exhibit entries.
        /// </summary>
        private ExhibitModel GetExhibitInternal(int id)
        {
            return GetOrCreate(id, exhibits, b =>
            {
                var exhibit = project.GetExhibit(b);
                if (exhibit == null)
                    return null;
                return new ExhibitModel(this, exhibit, GetNotesContainer(id));
            });
        }

        /// <summary>
        /// Applies a stored configuration to an exhibit under one lock scope; a missing exhibit is
        /// ignored.
        /// </summary>
        public void InitializeExhibit(int id, ExhibitConfig config)
        {
            // Make sure exhibit is loaded, before locking it!
            var exhibit = GetExhibitInternal(id);
            if (exhibit == null)
                return;

            // Every assignment below happens inside this single lock, which is released when the
            // using block ends.
            using (exhibit.Lock())
            {
                // config step is "primitive" (as opposed to the defaults step), and goes a bit outside of bounds for factors and floor/ceiling
                exhibit.DefaultFactor = config.DefaultFactor;
                exhibit.Ceiling = config.Ceiling;
                exhibit.Floor = config.Floor;

                exhibit.InitializeSmoothingRanges(config.SmoothingRanges);
                exhibit.InitializeHistory(config.History);
                exhibit.InitializeTailAnalysisSource(config.TailAnalysisSource);

                // Selected factors get manual values first, then default references, with
                // Selected-block references rebuilt through the exhibit.
                var selectedFactors = exhibit.Selected;
                var manual = config.Factors.Manual;
                var refs = config.Factors.Default == null ? null :
                    config.Factors.Default.Select(kvp => GetCanonicalReference(exhibit, kvp));
                UpdateExhibit(selectedFactors, manual, refs);

                // Interpolated factors are configured the same way as the selected ones.
                var interpolatedFactors = exhibit.Interpolated;
                manual = config.InterpolatedFactors.Manual;
                refs = config.InterpolatedFactors.Default == null ? null :
                    config.InterpolatedFactors.Default.Select(kvp => GetCanonicalReference(exhibit, kvp));
                UpdateExhibit(interpolatedFactors, manual, refs);
            }
        }

        /// <summary>
        /// Does nothing unless the input's model implements IAdjustmentModel; factors, base and
        /// cut-off are then set under its lock.
        /// </summary>
        public void InitializeTrendIndex(int id, TrendIndexConfig config)
        {
            var trendIndex = GetInput(id) as IAdjustmentModel;
            if (trendIndex == null)
                return;

            using (trendIndex.Lock())
            {
                DataTableHelper.SetValues(trendIndex.Factors, config.Factors);
                trendIndex.Base = config.DiagonalIndex;
                trendIndex.CutOff = config.CutOffIndex;
            }
        }

        /// <summary>
        /// References into the Selected block are replaced by the exhibit's own block reference for
        /// the same index. Null values and other blocks pass through unchanged.
        /// </summary>
        private KeyValuePair<int, ExhibitReference> GetCanonicalReference(ExhibitModel exhibit, KeyValuePair<int, ExhibitReference> kvp)
        {
            if (kvp.Value == null || kvp.Value.Block != ExhibitBlockType.Selected)
                return kvp;
            else
                return new KeyValuePair<int, ExhibitReference>(kvp.Key, exhibit.GetBlockReference(kvp.Value.Block, kvp.Value.Index));
        }

        /// <summary>
        /// Returns false when either the project or the project model is missing; otherwise the
        /// project model decides.
        /// </summary>
        public bool HistoryFilter(HistoricalFactor arg)
        {
            if (project == null)
                return false;
            return projectModel != null ? projectModel.HistoryFilter(arg) : false;
        }

        /// <summary>
        /// Returns a snapshot list, so callers can keep it while the cache changes.
        /// </summary>
        public IEnumerable<IExhibitModel> GetLoadedExhibits()
        {
            return exhibits.Values.ToList();
        }
        
        /// <summary>
        /// Covers only strongly held wrapper tables, not weakly cached models.
        /// </summary>
        public IEnumerable<T> GetLoadedTables<T>() where T : ITableModel
        {
            return heldTables.Values.OfType<T>();
        }
        
        /// <summary>
        /// A null factor series is skipped entirely. Manual values are written by position starting
        /// at 0, and references are set afterwards, so for an index present in both, SetReference
        /// is the last call.
        /// </summary>
        private void UpdateExhibit(IFactorSeries factors, double[] manual, IEnumerable<KeyValuePair<int, ExhibitReference>> autoRefs)
        {
            // Nothing to do if we don't have factors 
            // (Can happen if the Summary Report is set to none)
            if (factors == null)
            {
                return;
            }

            if (manual != null)
            {
                for (int i = 0; i < manual.Length; i++)
                {
                    factors.SetValue(i, manual[i]);
                }
            }

            if (autoRefs != null)
            {
                foreach (var item in autoRefs)
                {
                    factors.SetReference(item.Key, item.Value);
                }
            }
        }

        /// <summary>
        /// Weak-cache lookup: returns the live model when there is one, and otherwise calls the
        /// factory and caches the result.
        /// </summary>
        private static TImpl GetOrCreate<TImpl>(int id, IDictionary<int, WeakReference<TImpl>> holder, Func<int, TImpl> factory)
            where TImpl : class, ITableModel
        {
            WeakReference<TImpl> refe;
            TImpl target;

            // A missing entry and a collected target both lead to rebuilding through the factory.
            if (!holder.TryGetValue(id, out refe) || !refe.TryGetTarget(out target))
            {
                target = factory(id);
                // A null factory result is not cached, so the factory runs again on the next
                // request.
                if (target != null)
                {
                    // On ReloadRequested the id is evicted, so the next lookup creates a fresh
                    // model.
                    target.Updated.Where(tu => tu.UpdateType == TableUpdateEvent.ReloadRequested).Subscribe(tu =>
                    {
                        holder.Remove(id);
                    });

                    holder[id] = new WeakReference<TImpl>(target);
                }
            }

            return target;
        }

        /// <summary>
        /// Strong-cache counterpart used for exhibits. Entries live until ReloadRequested evicts
        /// them or Dispose clears the dictionary.
        /// </summary>
        private static TImpl GetOrCreate<TImpl>(int id, IDictionary<int, TImpl> holder, Func<int, TImpl> factory)
            where TImpl : class, ITableModel
        {
            TImpl target;
            if (!holder.TryGetValue(id, out target))
            {
                target = factory(id);
                if (target != null)
                {
                    target.Updated.Where(tu => tu.UpdateType == TableUpdateEvent.ReloadRequested).Subscribe(tu =>
                    {
                        holder.Remove(id);
                    });

                    holder[id] = target;
                }
            }

            return target;
        }
    
        
        #endregion
        
        #region Summary Report

        /// <summary>
        /// Comparison-column inputs answer from their own model. Otherwise the project's stored
        /// options are completed with the floor taken from the report's auto-selector.
        /// </summary>
        public SummaryReportOptions GetSummaryReportOptions(ITableReference tableRef)
        {
            var options = GetColumnComparisonOptions(tableRef);
            if (options != null)
                return options;
            options = project.GetSummaryReportOptions(tableRef.Id);
            if (options != null)
            {
                var method = GetReport(tableRef.Id);
                options.Floor = method.AutoSelector?.Floor?.CatalogRef.RPID;
                // Without an auto-selector, UseFloor falls back to comparing Floor with zero.
                options.UseFloor = method.AutoSelector?.UseFloor ?? options.Floor != 0;
            }
            return options;
        }

        /// <summary>
        /// Returns null unless the table is an input with Comparison shape; otherwise it builds the
        /// options from the comparison model.
        /// </summary>
        private SummaryReportOptions GetColumnComparisonOptions(ITableReference tableRef)
        {
            // These are the same suffixes as the ultimateSource keys; inputs with them are left
            // out of the available list.
            int[] ultimateIds = { 23, 24, 25, 26, 27 };
            if (tableRef.ObjectType != DataObjectType.Input || projectModel.GetInputShape(tableRef.Id) != ValueShape.Comparison)
                return null;
            var comparisonModel = GetInput(tableRef.Id) as IComparisonModel;
            var options = comparisonModel.GetOptions();
            // Because && binds tighter than ||, this keeps every Method leaf, plus every other
            // input that is either an Ultimate-shaped input not in the list above or whose model
            // is an IMethodModel.
            options.AvailableUltimates = project.GetCatalogRoot().TraverseLeafs().Where(ci => ci.DataObjectType == DataObjectType.Method || ci.DataObjectType == DataObjectType.Input && ci.CatalogRef.RPID != tableRef.Id && (projectModel.GetInputShape(ci.CatalogRef.RPID) == ValueShape.Ultimate && !ultimateIds.Contains(ci.CatalogRef.RPID % 1000) || GetInput(ci.CatalogRef.RPID) is IMethodModel)).Select(ci => ci.CatalogRef).ToList();
            // Swaps each included ultimate's reference for the catalog's current reference with
            // the same RPID.
            foreach (var selected in options.IncludedUltimates)
                selected.Ultimate = project.GetCatalogEntry(selected.Ultimate.RPID).CatalogRef;
            options.Floor = comparisonModel.AutoSelector?.Floor?.CatalogRef.RPID;
            options.UseFloor = comparisonModel.AutoSelector?.UseFloor ?? options.Floor != 0;

            return options;
        }

        /// <summary>
        /// Comparison inputs take the options under their own lock and return at once. For reports
        /// with an auto-selector, the options are stored on the project and the floor is set, even
        /// while the project is closing.
        /// </summary>
        public void SetSummaryReportOptions(ITableReference tableRef, SummaryReportOptions options, bool isProjectClosing = false)
        {
            var comparison = GetInput(tableRef.Id) as IComparisonModel;
            if (comparison != null)
            {
                using (comparison.Lock())
                {
                    comparison.SetOptions(options, isProjectClosing);
                }
                return;
            }

            var method = GetReport(tableRef.Id);
            if (method?.AutoSelector != null)
            {
                using (method.Lock())
                {
                    project.SetSummaryReportOptions(tableRef.Id, options);
                    method.AutoSelector.SetFloor(options.Floor.HasValue ? GetInput(options.Floor.Value) : null, options.UseFloor);
                }
            }
        }

        /// <summary>
        /// Resolves a method id, then looks up its result table through the input cache.
        /// </summary>
        public IInputModel GetMethodResult(int id)
        {
            if (id < 1000)
            {
                var ci = project.GetCatalogEntry(id, DataObjectType.Method);
                if (ci == null)
                    return null;
                id = ci.Id;
            }
            if (!XEngine.IsMethod(id))
                return null;

            // The result is cached in inputs under the method id minus 200000000, after the graph
            // offset is removed.
            id = DelGraphId(id) - 200000000;
            
            return GetOrCreate<IInputModel>(id, inputs, b =>
            {
                var input = project.GetMethodResult(b);
                if (input == null)
                    return null;
                return new InputModel(this, input, GetNotesContainer(id));
            });
        }

        /// <summary>
        /// Differs from SetSummaryReportOptions in that a comparison input also gets its floor set,
        /// the project call stores methods rather than options, and neither path sets the floor
        /// when isProjectClosing is true.
        /// </summary>
        public void SetSummaryReportMethods(ITableReference tableRef, SummaryReportOptions options, bool isProjectClosing = false)
        {
            var comparison = GetInput(tableRef.Id) as IComparisonModel;
            if (comparison != null)
            {
                using (comparison.Lock())
                {
                    comparison.SetOptions(options, isProjectClosing);
                    if (!isProjectClosing)
                        comparison.AutoSelector.SetFloor(options.Floor.HasValue ? GetInput(options.Floor.Value) : null, options.UseFloor);
                }
                return;
            }

            var method = GetReport(tableRef.Id);
            if (method?.AutoSelector != null)
            {
                using (method.Lock())
                {
                    project.SetSummaryReportMethods(tableRef.Id, options);
                    if (!isProjectClosing)
                        method.AutoSelector.SetFloor(options.Floor.HasValue ? GetInput(options.Floor.Value) : null, options.UseFloor);
                }
            }
        }
        #endregion

        #region Factor Tables
        /// <summary>
        /// These footnote and statistics members forward to the project model and fall back to an
        /// empty string or false when there is none.
        /// </summary>
        public string GetDefaultFootnote(int id)
        {
            return projectModel != null ? projectModel.GetDefaultFootnote(id) : string.Empty;
        }

        public void SetFootnote(int id, string footnote, bool isGlobal)
        {
            if (projectModel != null)
                projectModel.SetFootnote(this, id, footnote, isGlobal);
        }

        public bool HasCustomFootnotes(int id)
        {
            return projectModel != null ? projectModel.HasCustomFootnotes(id) : false;
        }
        public bool ShouldSuppressStatistics(int id)
        {
            return projectModel != null ? projectModel.ShouldSuppressStatistics(id) : false;
        }

        /// <summary>
        /// Walks only exhibits already loaded, lazily; a null filter keeps every historical factor,
        /// each paired with its exhibit's short name.
        /// </summary>
        public IEnumerable<Tuple<string, HistoricalFactor>> GetHistoricalFactors(Func<HistoricalFactor, bool> filter)
        {
            return exhibits.Values.SelectMany(e =>
            {
                string name = e.CatalogRef.ShortName;
                return e.GetHistory().Where(f => filter == null || filter(f)).Select(h => Tuple.Create(name, h));
            });
        }

        /// <summary>
        /// Applies the filter to loaded exhibits only.
        /// </summary>
        public void DeleteHistoricalFactors(Func<HistoricalFactor, bool> filter)
        {
            foreach (var exhibit in exhibits.Values)
            {
                exhibit.DeleteHistoricalFactors(filter);
            }
        }

        /// <summary>
        /// The project's prior SDFs are reset before each loaded exhibit recomputes its historical
        /// factors.
        /// </summary>
        public void UpdateHistoricalFactors(DateTime priorDateTime, DateTime curValDate)
        {
            project.ResetExhibitsPriorSdfs();

            foreach (var exhibit in exhibits.Values)
            {
                exhibit.UpdateHistoricalFactors(priorDateTime, curValDate);
            }
        }

        public void ResetHistoricalFactors()
        {
            project.ResetExhibitsPriorSdfs();
        }
        
        /// <summary>
        /// Lazy iterator: for every exhibit catalog leaf it loads the exhibit and yields the
        /// selected result, then the interpolated result for partial periods, and leaves out null
        /// results.
        /// </summary>
        private IEnumerable<Tuple<string, HistoricalFactor>> ProcessExhibitFactors(Func<ExhibitModel, HistoricalFactor, bool, HistoricalFactor> function)
        {
            bool skipFirstInterpolated = false;

            // The selected template is filled from the current axes; reading them builds them if
            // needed.
            HistoricalFactor selectedTemplate = new HistoricalFactor
            {
                FirstPeriod = DevelopmentAxis.GetEndMonth(0),
                Type = HistoricalFactorsType.SelectedFactors,
                ValuationDate = ExposureAxis.ValuationDate,

                LengthOfDevelopmentPeriod = DevelopmentAxis.PeriodLength,
                NumberOfDevelopmentPeriods = DevelopmentAxis.Count,

                LengthOfExposurePeriod = ExposureAxis.PeriodLength,
                NumberOfExposurePeriods = ExposureAxis.Count,

                ExposureType = (projectModel == null ? ExposurePeriodType.All.First() : projectModel.ExposureType).Deterministic.ToString() + " Period"
            };

            
            HistoricalFactor interpolatedTemplate = null;

            // Only partial-period projects get an interpolated template, so for all other projects
            // each exhibit yields at most one result.
            if (project.IsPartialPeriod)
            {
                interpolatedTemplate = selectedTemplate.Copy();
                interpolatedTemplate.Type = HistoricalFactorsType.SelectedInterpolatedFactors;

                var firstDevelopmentAgeOfIterpolatedHistoricalSelectedFactor = new FirstAgeOfInterpolatedHistoricalFactors();
                XEngine.GetFirstDevelopmentAgeOfIterpolatedHistoricalSelectedFactor(firstDevelopmentAgeOfIterpolatedHistoricalSelectedFactor);

                // When the first interpolated age is skipped, the interpolated template has one
                // development period fewer and the callback is told to skip the first value.
                if (firstDevelopmentAgeOfIterpolatedHistoricalSelectedFactor.Skip == true)
                {
                    interpolatedTemplate.NumberOfDevelopmentPeriods = DevelopmentAxis.Count - 1;
                    skipFirstInterpolated = true;
                }
                interpolatedTemplate.FirstPeriod = firstDevelopmentAgeOfIterpolatedHistoricalSelectedFactor.Age;
            }

            HistoricalFactor selectedHistoricalFactor = null;

            // Uses every exhibit in the catalog, not just loaded ones, so GetExhibitInternal loads
            // any exhibit not yet in the cache. This local name hides the exhibits field.
            var exhibits = project.GetCatalogRoot().TraverseLeafs().Where(b => b.DataObjectType == DataObjectType.Exhibit).ToList();
            foreach (var exhibitCatalogItem in exhibits)
            {
                var exhibit = GetExhibitInternal(exhibitCatalogItem.Id);
                string exhibitName = exhibit.CatalogRef.ShortName;

                // The selected result comes first, and skipFirst is always false for it.
                selectedHistoricalFactor = function(exhibit, selectedTemplate, false);
                if (selectedHistoricalFactor != null)
                    yield return Tuple.Create(exhibitName, selectedHistoricalFactor);

                if (interpolatedTemplate != null)
                {
                    selectedHistoricalFactor = function(exhibit, interpolatedTemplate, skipFirstInterpolated);
                    if (selectedHistoricalFactor != null)
                        yield return Tuple.Create(exhibitName, selectedHistoricalFactor);
                }
            }
        }

        private HistoricalFactor GetFactors(ExhibitModel exhibt, HistoricalFactor template, bool skipFirst)
        {
            return exhibt.GetCurrentFactors(template, skipFirst);
        }

        private HistoricalFactor SaveFactors(ExhibitModel exhibt, HistoricalFactor template, bool skipFirst)
        {
            return exhibt.SaveCurrentFactors(template, skipFirst);
        }

        /// <summary>
        /// Nothing runs until the caller enumerates the result, and each enumeration loads exhibits
        /// and reads factors again.
        /// </summary>
        public IEnumerable<Tuple<string, HistoricalFactor>> GetCurrentFactors()
        {
            return ProcessExhibitFactors(GetFactors);
        }
        /// <summary>
        /// The empty loop is what drives the lazy iterator, so that SaveFactors is called on every
        /// exhibit.
        /// </summary>
        public void SaveCurrentFactors()
        {
            foreach (var currentFactor in ProcessExhibitFactors(SaveFactors))
            {
            }
        }

        #endregion

        #region Axis and Shape Manipulators
        /// <summary>
        /// Shift is +1 when a period is inserted at the top, −1 when one is removed and 0 when only
        /// the end changes. The Lazy holders themselves are passed in, not their values.
        /// </summary>
        private ShapeChangeIndexMapper CreateTransformer(int shift, bool ignoreFirst)
        {
            return new ShapeChangeIndexMapper(shift, ignoreFirst, exposureAxis, developmentAxis, extendedAxis);
        }

        /// <summary>
        /// Nothing changes unless the project accepts the new all-prior row. Shape observers then
        /// get period 0 inserted, notes move down one row, smoothing ranges move down and the
        /// payment pattern is rebuilt.
        /// </summary>
        public bool AppendAllPriorRow(bool clearSdfs)
        {
            if (project.AppendAllPriorRow(clearSdfs))
            {
                InsertPeriod(0);

                AdjustCellNotes(CreateTransformer(1, false));
                AdjustSmoothingRangesRows(AdjustSmoothingRangesDirection.DirectionDown, false);

                // AppendAllPriorRow/RemoveAllPriorRow always resets the payment pattern, not just when it
                // is necessary due to a number of prior rows change.
                SetPaymentPatternStructure(PaymentPatternNumExtrapolation, PaymentPatternAgeIncrement, true);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Observers and smoothing ranges are updated before the project call and regardless of its
        /// result; only cell notes and the payment pattern depend on the project returning true.
        /// </summary>
        public bool RemoveAllPriorRow(bool clearSdfs)
        {
            RemovePeriod(0);

            RemoveSmoothingRangesFromTriangleByRow(0);
            int colsToBeDeleted = 0;
            // The column count is read while the row still exists. Example: rows of 10 and 9
            // values give 1, and the exhibits are then told to remove 2 columns.
            var paidLoss = GetInput(101000016);
            var paidLossTable = paidLoss.Cumulative != null ? paidLoss.Cumulative : paidLoss.Incremental;
            if (paidLossTable != null)
            {
                int firstRowCount = DataTableHelper.GetRow(paidLossTable, 0).Count();
                int secondRowCount = DataTableHelper.GetRow(paidLossTable, 1).Count();
                colsToBeDeleted = firstRowCount - secondRowCount;
            }
            RemoveSmoothingRangesFromDefaultRowByNumberOfColumnsDeleted(colsToBeDeleted);
            AdjustSmoothingRangesRows(AdjustSmoothingRangesDirection.DirectionUp, false);

            // Notes move up one row only once the project has removed the row.
            if (project.RemoveAllPriorRow(clearSdfs))
            {
                AdjustCellNotes(CreateTransformer(-1, false));

                SetPaymentPatternStructure(PaymentPatternNumExtrapolation, PaymentPatternAgeIncrement, true);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Old SDFs are cleared before the project adds the evaluation, so that they do not mix
        /// with the new defaults. Loaded exhibits then extend their defaults.
        /// </summary>
        public void AddNewEval(bool addExposures, bool addDevelopments, bool clearSdfs)
        {
            if (clearSdfs)
            {
                // Clear SDFs in all exhibits (so we don't have mix of old SDFs with current defaults)
                foreach (ExhibitModel exhibit in exhibits.Values)
                {
                    exhibit.ResetFactors(clearSdfs);
                }
            }

            project.AddNewEval(addExposures, addDevelopments, clearSdfs);

            foreach (ExhibitModel exhibit in exhibits.Values)
            {
                exhibit.ExtendDefaults();
            }

            // Extending the summary of ultimate reports - is must be left till later, after the
            // segmentmodel has a chance to catch up
            ExtendSummaryOfUltimateReportsDefaults();

            SetPaymentPatternStructure(PaymentPatternNumExtrapolation, PaymentPatternAgeIncrement, true);
        }

        /// <summary>
        /// Appends a period to every ultimate auto-selector and to every held shape observer.
        /// </summary>
        internal void ExtendSummaryOfUltimateReportsDefaults()
        {
            foreach (var pair in ultimateAutoSelectors)
            {
                pair.Value.AppendPeriod();
            }
            foreach (var model in heldTables.Values.OfType<IProjectShapeObserver>())
            {
                model.AppendPeriod();
            }
        }

        /// <summary>
        /// The project drops the evaluation first, and the exposure-axis count read afterwards
        /// gives the period index removed from observers; a count of 0 removes nothing.
        /// </summary>
        public void DelLastEval()
        {
            project.DelLastEval();
            int index = exposureAxis.Value.Count;
            if (index > 0)
                RemovePeriod(index);

            // A zero-shift transform only remaps notes to the new axis extents, without moving
            // rows.
            AdjustCellNotes(CreateTransformer(0, false));

            RemoveSmoothingRangesOutOfValidTriangle();

            SetPaymentPatternStructure(PaymentPatternNumExtrapolation, PaymentPatternAgeIncrement, true);
        }

        /// <summary>
        /// Loads every exhibit in the catalog and removes all of its smoothing ranges, passing a
        /// separate copy of the current list.
        /// </summary>
        public void RemoveSmoothingRanges()
        {
            var exhibitIds = project.GetCatalogRoot().TraverseLeafs().Where(b => b.DataObjectType == DataObjectType.Exhibit).ToList();

            foreach (var exhibitCatalogItem in exhibitIds)
            {
                var exhibit = GetExhibit(exhibitCatalogItem.CatalogRef.RPID);

                var smrs = new List<ExhibitSmoothingRange>(exhibit.SmoothingRanges);

                exhibit.RemoveSmoothingRanges(smrs);
            }
        }

        /// <summary>
        /// Loads every catalog exhibit and lets each drop the ranges that fall outside its current
        /// triangle.
        /// </summary>
        public void RemoveSmoothingRangesOutOfValidTriangle()
        {
            var exhibitIds = project.GetCatalogRoot().TraverseLeafs().Where(b => b.DataObjectType == DataObjectType.Exhibit).ToList();

            foreach (var exhibitCatalogItem in exhibitIds)
            {
                var exhibit = GetExhibit(exhibitCatalogItem.CatalogRef.RPID);

                exhibit.RemoveSmoothingRangesOutOfValidTriangle();
            }
        }

        /// <summary>
        /// Observers get period 0 before the project adds the prior exposure. Notes and smoothing
        /// ranges then move down, leaving the first row untouched when there is an all-prior row.
        /// </summary>
        public void AppendPriorExp()
        {
            InsertPeriod(0);

            project.AppendPriorExp();

            AdjustCellNotes(CreateTransformer(1, this.ExposureAxis.HasAllPrior));

            // The shape of the triangle has changed, and any smoothing ranges
            // are no longer positioned accurately.
            AdjustSmoothingRangesRows(AdjustSmoothingRangesDirection.DirectionDown, this.ExposureAxis.HasAllPrior);

            SetPaymentPatternStructure(PaymentPatternNumExtrapolation, PaymentPatternAgeIncrement, true);
        }

        // <param name="direction">Direction.DirectionUp if we are getting rid of the prior
        // Direction.DirectionDown if we are adding the extra prior </param>
        // This depends on the presence of a valid triangle that includes a row of
        // triangle data (in the new all-prior row).
        public void AdjustSmoothingRangesRows(AdjustSmoothingRangesDirection direction, bool hasAllPrior = false)
        {
            var exhibitIds = project.GetCatalogRoot().TraverseLeafs().Where(b => b.DataObjectType == DataObjectType.Exhibit).ToList();
            foreach (var exhibitConfig in exhibitIds)
            {
                var exhibit = GetExhibit(exhibitConfig.CatalogRef.RPID);
                exhibit.AdjustSmoothingRangesRows(direction, hasAllPrior);
            }
        }

        /// <summary>
        /// Each exhibit receives one more than the count passed in.
        /// </summary>
        public void RemoveSmoothingRangesFromDefaultRowByNumberOfColumnsDeleted(int colsToBeDeleted)
        {
            var exhibitIds = project.GetCatalogRoot().TraverseLeafs().Where(b => b.DataObjectType == DataObjectType.Exhibit).ToList();

            foreach (var exhibitCatalogItem in exhibitIds)
            {
                var exhibit = GetExhibit(exhibitCatalogItem.CatalogRef.RPID);
                exhibit.RemoveSmoothingRangesFromDefaultRowByNumberOfColumnsDeleted(colsToBeDeleted + 1);
            }
        }

        /// <summary>
        /// Loads every catalog exhibit and removes the ranges in the given triangle row.
        /// </summary>
        public void RemoveSmoothingRangesFromTriangleByRow(int row)
        {
            var exhibitIds = project.GetCatalogRoot().TraverseLeafs().Where(b => b.DataObjectType == DataObjectType.Exhibit).ToList();

            foreach (var exhibitCatalogItem in exhibitIds)
            {
                var exhibit = GetExhibit(exhibitCatalogItem.CatalogRef.RPID);
                exhibit.RemoveSmoothingRangesFromTriangleByRow(row);
            }
        }

        /// <summary>
        /// With an all-prior row present, row 1 is the oldest real exposure, so ranges are cleared
        /// from row 1 instead of row 0. All observer and range work happens before the project
        /// removes the exposure.
        /// </summary>
        public void RemoveOldestExp(PriorRowAlgorithm priorOption)
        {
            RemovePeriod(0);
            if (project.HasAllPrior())
                RemoveSmoothingRangesFromTriangleByRow(1);
            else
                RemoveSmoothingRangesFromTriangleByRow(0);

            int colsToBeDeleted = 0;
            var paidLoss = GetInput(101000016);
            var paidLossTable = paidLoss.Cumulative != null ? paidLoss.Cumulative : paidLoss.Incremental;
            if (paidLossTable != null)
            {
                int firstRowCount = DataTableHelper.GetRow(paidLossTable, 0).Count();
                int secondRowCount = DataTableHelper.GetRow(paidLossTable, 1).Count();
                colsToBeDeleted = firstRowCount - secondRowCount;
            }
            RemoveSmoothingRangesFromDefaultRowByNumberOfColumnsDeleted(colsToBeDeleted);
            AdjustSmoothingRangesRows(AdjustSmoothingRangesDirection.DirectionUp, this.ExposureAxis.HasAllPrior);

            project.RemoveOldestExp(priorOption);

            AdjustCellNotes(CreateTransformer(-1, this.ExposureAxis.HasAllPrior));

            SetPaymentPatternStructure(PaymentPatternNumExtrapolation, PaymentPatternAgeIncrement, true);
        }

        /// <summary>
        /// Only ultimate auto-selectors and held tables implementing IProjectShapeObserver see the
        /// new period; weakly cached models do not.
        /// </summary>
        private void InsertPeriod(int pos)
        {
            foreach (var pair in ultimateAutoSelectors)
            {
                pair.Value.InsertPeriod(pos);
            }
            foreach (var model in heldTables.Values.OfType<IProjectShapeObserver>())
            {
                model.InsertPeriod(pos);
            }
        }

        /// <summary>
        /// Reaches the same two groups as InsertPeriod.
        /// </summary>
        private void RemovePeriod(int pos)
        {
            foreach (var pair in ultimateAutoSelectors)
            {
                pair.Value.RemovePeriod(pos);
            }
            foreach (var model in heldTables.Values.OfType<IProjectShapeObserver>())
            {
                model.RemovePeriod(pos);
            }
        }

        /// <summary>
        /// Cell notes and every smoothing range are removed first. Each loaded exhibit then resets
        /// its factors, clearing custom defaults when clearSdf is set or when it is not a ratio
        /// exhibit, and the project's return value is passed back.
        /// </summary>
        public int CompressCols(int newDevPrdLen, bool leaveCol1, bool clearSdf)
        {
            DeleteCellNotesForCompressColumns();

            RemoveSmoothingRanges();

            foreach (ExhibitModel exhibit in exhibits.Values)
            {
                // Clear custom defaults if incompatible
                exhibit.ResetFactors(clearSdf || exhibit.ExhibitType != ExhibitType.Ratio);
            }

            return project.CompressCols(newDevPrdLen, leaveCol1, clearSdf);
        }

        /// <summary>
        /// Notes, selected ultimates and smoothing ranges are reset before the project compresses
        /// rows, so this happens even when compression fails.
        /// </summary>
        public int CompressRows(int newExpPrdLen, int startRow, int stopRow, int numRowsPerComp, bool clearManual)
        {
            // Exposure counts exclude the all-prior row. Example: 11 rows including all-prior give
            // 10; if 5 remain afterwards, observers receive Compression.To(10, 5).
            var preCompressionExposures = project.NumExposures - (project.HasAllPrior() ? 1 : 0);
            DeleteCellNotesForCompressRows();

            ResetSelectedUltimates(clearManual);

            RemoveSmoothingRanges();

            int retVal = project.CompressRows(newExpPrdLen);

            // A non-zero return value is the error value of the compression; the shape observers
            // are only updated when the compression succeeded.
            if (retVal == 0)
            {
                int postCompressionExposures = project.NumExposures - (project.HasAllPrior() ? 1 : 0);
                var compression = Compression.To(preCompressionExposures, postCompressionExposures);

                foreach (var model in heldTables.Values.OfType<IProjectShapeObserver>())
                {
                    model.CompressRows(compression, clearManual);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Resets every ultimate auto-selector, clearing manual selections when clearManual is
        /// true.
        /// </summary>
        private void ResetSelectedUltimates(bool clearManual)
        {
            foreach (var pair in ultimateAutoSelectors.Values)
            {
                pair.Reset(clearManual);
            }
        }
        
        /// <summary>
        /// Only a report with an auto-selector is reset, and manual selections are kept.
        /// </summary>
        private void ResetSummaryReportIfNeeded(CatalogItemReference catRef)
        {
            var sumRep = GetSummaryReportForInput(catRef.RPID);
            sumRep?.AutoSelector?.Reset(false);
        }

        /// <summary>
        /// Subtracts 1000000000 only when XEngine reports a graph id, e.g. 1101000016 becomes
        /// 101000016; any other id is returned unchanged.
        /// </summary>
        protected int DelGraphId(int rpid)
        {
            int newRpid = rpid;
            if (XEngine.IsIDForGraph(rpid))
            {
                newRpid -= 1000000000;
            }
            return newRpid;
        }
        #endregion

        #region External Factors
        /// <summary>
        /// Returns an empty sequence unless the segment was built with a series library.
        /// </summary>
        public IEnumerable<ISeriesModel> GetExternalFactors(CatalogItemReference catalogRef)
        {
            return _externalFactors != null ? _externalFactors.GetSeries(catalogRef) : Enumerable.Empty<ISeriesModel>();
        }
        #endregion

        #region Statistics

        public void UpdateExhibitStatistics(ExhibitType exhibitType, StatOptions statOptions)
        {
            project.SetStatOptions(exhibitType, statOptions);
        }

        /// <summary>
        /// Inputs whose last three digits are in ultimateSource map to a fixed report. Example:
        /// 101000025 ends in 25, which maps to 3, so report 301003003 is returned. Any other id
        /// returns its input model when that model is an IMethodModel, and null otherwise.
        /// </summary>
        public IMethodModel GetSummaryReportForInput(int id)
        {
            int baseRpid = id % 1000;
            if (XEngine.IsInput(id) && ultimateSource.ContainsKey(baseRpid))
                return GetReport(reportBaseId + ultimateSource[baseRpid]);
            return GetInput(id) as IMethodModel;
        }

        #endregion

        #region IDisposable Implementation
        private IDisposable subscriptions;

        private IProjectModel projectModel;

        public IProjectModel Owner
        {
            get { return projectModel; }
        }

        /// <summary>
        /// Gets or sets the displayOrder - this number specifies how this segment should be displayed in the UI
        /// for example it can determine: The order of tabs (left to right), the order of segment lists, the order 
        /// of statistics in the excel workbook.
        /// </summary>
        public int DisplayOrder { get; set; }

        /// <summary>
        /// Runs its body once. Managed cleanup stops the dispatcher, disposes the project and
        /// subscriptions, empties the caches and completes both subjects.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _segmentDispatcher?.Clear();
                    _segmentDispatcher = null;

                    DisposeHelper.DisposeAndClear(ref project);
                    inputs.Clear();
                    methods.Clear();
                    scalars.Clear();
                    exhibits.Clear();
                    ultimateAutoSelectors.Clear();

                    DisposeHelper.DisposeAndClear(ref subscriptions);

                    localHeader.OnCompleted();
                    _propertyChanged.OnCompleted();
                }
                // projectModel is cleared even when disposing is false, so members that check it
                // for null fall back to their defaults.
                projectModel = null;
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
        #region Cell Note Methods

        public IDictionary<int, BlockCellNoteContainer> CellNotesRepository
        {
            get
            {
                return _cellNotesRepository;
            }
        }

        /// <summary>
        /// Produces a JSON array of objects, each keyed by an RPID string and holding an array of
        /// block objects; each block holds an array of objects mapping a serialized cell key to its
        /// note. An empty repository gives "[]".
        /// </summary>
        public string SaveDeterministicCellNotes()
        {
            var outerJsonArray = new JArray();

            foreach (var kvp in _cellNotesRepository)
            {
                var ciJsonObject = new JObject();
                var ciArray = new JArray();
                
                foreach (var blockPair in _cellNotesRepository[kvp.Key].EnumerateBlocks())
                {
                    var blockName = blockPair.Item1;
                    var cellNoteContainer = blockPair.Item2;

                    var blockNameJsonObject = new JObject();

                    var cellNoteCollection = cellNoteContainer.GetCellNotes().ToList();

                    if (cellNoteCollection.Any())
                    {
                        var blockArray = new JArray();
                        foreach (var cellNote in cellNoteCollection)
                        {
                            var jsonObject = new JObject();
                            // The cell key is itself serialized to JSON text and then used as the
                            // property name.
                            string key = JsonConvert.SerializeObject(cellNote.Key);
                            jsonObject.Add(key, cellNote.Value);
                            blockArray.Add(jsonObject);
                        }

                        blockNameJsonObject.Add(blockName, blockArray);

                        ciArray.Add(blockNameJsonObject);
                    }
                }

                // Ids with no notes in any block are left out, as are empty blocks above.
                if (ciArray.Count() != 0)
                {
                    ciJsonObject.Add(kvp.Key.ToString(), ciArray);
                    outerJsonArray.Add(ciJsonObject);
                }
            }

            string stream = string.Empty;

            using (var sw = new StringWriter())
            {
                using (var writer = new JsonTextWriter(sw))
                {
                    var serializer = JsonSerializer.Create();
                    serializer.Serialize(writer, outerJsonArray);
                    writer.Flush();
                    stream = sw.ToString();
                    return stream;
                }
            }
        }

        private IDictionary<int, BlockCellNoteContainer> _cellNotesRepository;

        /// <summary>
        /// Creates and stores an empty container the first time an id is asked for, so every model
        /// built here shares the container kept in the repository.
        /// </summary>
        private BlockCellNoteContainer GetNotesContainer(int rpid)
        {
            BlockCellNoteContainer model;
            if (!_cellNotesRepository.TryGetValue(rpid, out model))
            {
                model = new BlockCellNoteContainer();
                _cellNotesRepository[rpid] = model;
            }
            return model;
        }

        /// <summary>
        /// The caller's filter is widened so that summary-report notes are always loaded; a null
        /// filter stays null.
        /// </summary>
        public void LoadDeterministicCellNotes(string segmentCellNotes, Func<int, bool> filter)
        {
            // Deserialize the segment cell notes into the _cellNotesRepository
            BlockCellNoteContainer.FromJson(_cellNotesRepository, segmentCellNotes, IncludeSummaryReports(filter));
        }

        /// <summary>
        /// Returns null for a null filter; otherwise an id passes when it is a summary report or
        /// the original filter accepts it.
        /// </summary>
        private Func<int, bool> IncludeSummaryReports(Func<int, bool> filter)
        {
            if (filter == null)
                return null;
            return (int id) => IsSummaryReport(id) || filter(id);
        }

        /// <summary>
        /// Only reports that received an auto-selector count.
        /// </summary>
        private bool IsSummaryReport(int id)
        {
            return ultimateAutoSelectors.ContainsKey(id);
        }

        /// <summary>
        /// Empties every container but keeps the ids in the repository.
        /// </summary>
        public void DeleteAllCellNotes()
        {
            foreach (var kvp in _cellNotesRepository.Values)
                kvp.ClearAll();
        }

        /// <summary>
        /// Clears notes whose cell positions cannot survive a column compression, deciding per
        /// catalog type; ids missing from the catalog are skipped.
        /// </summary>
        public void DeleteCellNotesForCompressColumns()
        {
            foreach (var kvp in _cellNotesRepository)
            {
                var catalogItemModel = project.GetCatalogEntry(kvp.Key);
                if (catalogItemModel == null) continue;

                switch (catalogItemModel.DataObjectType)
                {
                    case DataObjectType.Input:
                        // The type checks that follow compare exact runtime types: a plain
                        // InputModel with a single development column keeps its notes, and so does
                        // any ComparisonColumnModel.
                        var input = GetInput(catalogItemModel.Id);
                        if (input == null) continue;

                        //This is a tricky exception case. 
                        if (input.GetType() == typeof(InputModel) && input.DevelopmentAxis.Count == 1)
                            continue;
                        if (input.GetType() == typeof(ComparisonColumnModel))
                            continue;
                        
                        kvp.Value.ClearAll();
                        break;

                    case DataObjectType.SummaryReport:
                        var method = GetReport(catalogItemModel.Id);
                        // Reports that are missing or flagged IsSummaryReport keep their notes;
                        // other report models are cleared.
                        if (method == null || method.IsSummaryReport) continue;
                        kvp.Value.ClearAll();
                        break;

                    case DataObjectType.Exhibit:
                    case DataObjectType.Method:
                        kvp.Value.ClearAll();
                        break;
                }
            }
        }

        /// <summary>
        /// Clears notes that row compression would invalidate; ids not in the catalog are skipped.
        /// </summary>
        public void DeleteCellNotesForCompressRows()
        {
            foreach (var kvp in _cellNotesRepository)
            {
                var catalogItemModel = project.GetCatalogEntry(kvp.Key);
                if (catalogItemModel == null) continue;

                switch (catalogItemModel.DataObjectType)
                {
                    case DataObjectType.Input:
                        var input = GetInput(catalogItemModel.Id);
                        // Input notes survive when the input is resizable or has exactly one
                        // exposure row.
                        if (!input.IsResizable && input.ExposureAxis.Count != 1)
                            kvp.Value.ClearAll();
                        break;

                    case DataObjectType.Exhibit:
                        // For exhibits, only blocks other than "Selected" and
                        // "SelectedInterpolated" are cleared.
                        var blockNameJsonObjects = kvp.Value?.EnumerateBlocks().Where(x=>x.Item1!= "Selected" && x.Item1 != "SelectedInterpolated");

                        if (blockNameJsonObjects != null)
                        {
                            foreach(var blockModel in blockNameJsonObjects)
                            {
                                blockModel.Item2.ClearAll();
                            }
                        }
                        break;
                    case DataObjectType.Method:
                    case DataObjectType.SummaryReport:
                        kvp.Value.ClearAll();
                        break;
                }
            }
        }

        /// <summary>
        /// Remaps every stored note to the new shape with the transform that suits its object type;
        /// ids not in the catalog are skipped.
        /// </summary>
        private void AdjustCellNotes(ShapeChangeIndexMapper shapeChangeIndexMapper)
        {
            foreach (var kvp in _cellNotesRepository)
            {
                var catalogItemModel = project.GetCatalogEntry(kvp.Key);
                if (catalogItemModel == null) continue;

                switch (catalogItemModel.DataObjectType)
                {
                    case DataObjectType.Input:
                        kvp.Value.Adjust(GetInputTransform(kvp.Key, shapeChangeIndexMapper), null);
                        break;
                    case DataObjectType.Exhibit:
                        kvp.Value.Adjust(shapeChangeIndexMapper.Triangle, shapeChangeIndexMapper.DevelopmentRows);
                        break;
                    case DataObjectType.SummaryReport:
                        // Exposure-based reports move with the exposure columns, and all others
                        // with the development columns.
                        var method = project.GetMethodDefinition(kvp.Key);
                        var transform = method.Basis == MethodBasis.Exposure 
                            ? shapeChangeIndexMapper.ExposureColumns
                            : (Func<CellIndexes, CellIndexes>) shapeChangeIndexMapper.DevelopmentColumns;

                        kvp.Value.Adjust(transform, null);
                        break;
                    case DataObjectType.Method:
                        kvp.Value.Adjust(shapeChangeIndexMapper.ExposureColumns, null);
                        break;
                }
            }
        }

        /// <summary>
        /// Only UltimateRow inputs use the development-rows transform, chosen by whether they are
        /// resizable; every other input is remapped as a triangle.
        /// </summary>
        private Func<CellIndexes, CellIndexes> GetInputTransform(int id, ShapeChangeIndexMapper shapeChangeIndexMapper)
        {
            var definition = project.GetTableDefinition(id);
            if (definition.Shape != ValueShape.UltimateRow)
                return shapeChangeIndexMapper.Triangle;
            return shapeChangeIndexMapper.GetDevelopmentRowsTransform(definition.IsResizable);
        }

        /// <summary>
        /// Loads a model for every catalog leaf of a supported type, so this can create many
        /// models, and then each ultimate auto-selector loads its legacy notes.
        /// </summary>
        public void LoadLegacyCellNotes()
        {
            foreach (var ci in project.GetCatalogRoot().TraverseLeafs())
            {
                var model = GetTableModel(ci);
                if (model == null) continue;
                model.LoadLegacyCellNotes();
            }

            foreach (var ci in ultimateAutoSelectors.Values)
            {
                ci.LoadLegacyCellNotes();
            }
        }

        /// <summary>
        /// Types other than the five listed return null and are skipped by the caller.
        /// </summary>
        private ITableModel GetTableModel(CatalogItem ci)
        {
            switch (ci.DataObjectType)
            {
                case DataObjectType.Scalar:
                    return this.GetScalar(ci.Id);
                case DataObjectType.Input:
                    return this.GetInput(ci.Id);
                case DataObjectType.Exhibit:
                    return this.GetExhibit(ci.Id);
                case DataObjectType.Method:
                    return this.GetMethod(ci.Id);
                case DataObjectType.SummaryReport:
                    return this.GetReport(ci.Id);
                default:
                    return null;
            }
        }
        #endregion

        /// <summary>
        /// Assigning the current value emits nothing; a change is published on PropertyChanged.
        /// </summary>
        public CalculatedSegmentDefinition CalculatedSegmentDefinition {
            get { return _calculatedSegmentDefinition; }
            set
            {
                if (_calculatedSegmentDefinition == value) return;
                _calculatedSegmentDefinition = value;
                _propertyChanged.OnNext("CalculatedSegmentDefinition");
            }
        }

        #region Dependent Segments

        /// <summary>
        /// Returns a pair only when the engine's table is read-only, so the caller can copy it in a
        /// second pass; every other outcome is applied here and returns null.
        /// </summary>
        private Tuple<IInputModel, IDataTable> CalculateTriangle(ISegmentCalculationEngine engine, CatalogItemReference catRef)
        {
            IDataTable calc = null;
            var inputToCalculate = GetInput(catRef.RPID);
            // A read-only input is skipped without asking the engine, and a missing engine table
            // also skips the input.
            if (inputToCalculate.IsReadOnly || (calc = engine.GetTable(catRef)) == null)
                return null;

            // Trend-index inputs take column 0 of the engine table as their factors, under lock.
            var adjust = inputToCalculate as IAdjustmentModel;
            if (adjust != null)
            {
                using (adjust.Lock())
                {
                    DataTableHelper.SetValues(adjust.Factors, DataTableHelper.GetColumn(calc, 0));
                }
                return null;
            }

            // Method-like inputs take column 0 as the auto-selector's override.
            var method = inputToCalculate as IMethodModel;
            if (method != null)
            {
                using (method.Lock())
                {
                    DataTableHelper.SetValues(method.AutoSelector.Override, DataTableHelper.GetColumn(calc, 0));
                }
                return null;
            }

            var inputTable = inputToCalculate.Cumulative ?? inputToCalculate.Incremental;
            // Read-only engine results are deferred to Calculate's second pass.
            if (calc.IsReadOnly)
                return Tuple.Create(inputToCalculate, calc);

            // The table is copied directly, and column 0 also becomes the linked summary report's
            // manual override.
            inputTable.CopyFrom(calc);
            SetSummaryReportManualOverride(catRef, calc);
            return null;
        }

        /// <summary>
        /// Does nothing outside a calculated segment or when the input has no report with an
        /// auto-selector.
        /// </summary>
        private void SetSummaryReportManualOverride(CatalogItemReference catRef, IDataTable source)
        {
            if (_calculatedSegmentDefinition == null)
                return;
            var summaryReport = GetSummaryReportForInput(catRef.RPID);
            if (summaryReport?.AutoSelector == null)
                return;
            DataTableHelper.SetValues(summaryReport.AutoSelector.Override, DataTableHelper.GetColumn(source, 0));
        }

        /// <summary>
        /// Returns false when the segment has no calculation definition. Otherwise it pulls every
        /// unlocked catalog leaf from the engine, with inputs first handled by CalculateTriangle.
        /// </summary>
        public bool Calculate()
        {
            if (_calculatedSegmentDefinition == null) return false;

            var engine = Owner.GetCalculationEngine(_calculatedSegmentDefinition);

            var comparisonColumnCalculated = new List<Tuple<IInputModel, IDataTable>>();

            foreach (var catRef in project.GetCatalogRoot().TraverseLeafs().Select(b => b.CatalogRef))
            {
                if (IsLocked(catRef)) continue;

                IDataTable val = null;
                switch (catRef.ObjectType)
                {
                    case DataObjectType.Input:
                        var result = CalculateTriangle(engine, catRef);
                        if (result == null) continue;

                        comparisonColumnCalculated.Add(result);
                        continue;

                    // A scalar takes cell (0, 0) of its engine table; missing models or tables are
                    // skipped.
                    case DataObjectType.Scalar:
                        var scalarModel = GetScalar(catRef.RPID);
                        if (scalarModel == null) continue;
                        if ((val = engine.GetTable(catRef)) == null) continue;
                        scalarModel.SetValue(val.GetValue(0, 0));
                        continue;

                    // Selected and interpolated exhibit values are copied only when both the model
                    // and the engine holder exist and the block is present.
                    case DataObjectType.Exhibit:
                        var exhibitModel = GetExhibit(catRef.RPID);
                        var holder = engine.GetExhibit(catRef);

                        if (exhibitModel != null && holder != null)
                        {
                            if (exhibitModel.Selected != null)
                                DataTableHelper.CopyFrom(exhibitModel.Selected, holder.Selected);

                            if (exhibitModel.Interpolated != null)
                                DataTableHelper.CopyFrom(exhibitModel.Interpolated, holder.Interpolated);
                        }

                        continue;
                }
            }

            // Deferred tables are copied inside BeginUpdate/EndUpdate, and inputs that turned
            // read-only since then are skipped. Each copy resets the linked summary report,
            // keeping manual selections.
            foreach (var tuple in comparisonColumnCalculated.Where(b => !b.Item1.IsReadOnly))
            {
                tuple.Item1.BeginUpdate();
                try
                {
                    (tuple.Item1.Cumulative ?? tuple.Item1.Incremental).CopyFrom(tuple.Item2);
                    ResetSummaryReportIfNeeded(tuple.Item1.CatalogRef);
                }
                finally
                {
                    tuple.Item1.EndUpdate();
                }
            }

            return true;
        }

        /// <summary>
        /// Returns "None" when no rule exists, "Segment Formula" for the default reference, the
        /// source segment's name when it is found, and "Missing" otherwise.
        /// </summary>
        public string GetSegmentFormulaString(CatalogItemReference catalogRef)
        {
            var def = _calculatedSegmentDefinition?.GetTableRule(catalogRef);
            if (def == null)
                return "None";
            if (def == SourceSegmentReference.Default)
                return "Segment Formula";

            var seg = Owner.GetSegment(def.SegmentGuid);
            if (seg != null)
                return seg.Name;

            return "Missing";
        }

        #region Exhibit Statistic dependent segments

        /// <summary>
        /// Lists other catalog leaves of the same object type; exhibits must also share the
        /// source's exhibit type.
        /// </summary>
        public IEnumerable<CatalogItemReference> GetComparableTables(CatalogItemReference catalogRef)
        {
            Func<CatalogItem, bool> filter = i => i.DataObjectType == catalogRef.ObjectType && i.Id != catalogRef.RPID;
            if (catalogRef.ObjectType == DataObjectType.Exhibit)
            {
                var definition = project.GetTableDefinition(catalogRef.RPID);
                filter = GetExhibitTypeMatcher(definition.ExhibitType, filter);
            }

            return project.GetCatalogRoot().TraverseLeafs().Where(filter).Select(i => i.CatalogRef);
        }

        /// <summary>
        /// Wraps the base filter so that an item must also pass the exhibit-type match.
        /// </summary>
        private Func<CatalogItem, bool> GetExhibitTypeMatcher(ExhibitType exhibitType, Func<CatalogItem, bool> filter)
        {
            return i => filter(i) && IsMatching(i, exhibitType);
        }

        /// <summary>
        /// Items without a table definition never match.
        /// </summary>
        private bool IsMatching(CatalogItem i, ExhibitType eType)
        {
            var experience = project.GetTableDefinition(i.Id);
            return experience != null && experience.ExhibitType == eType;
        }

        public async Task ApplyDefaultStatisticsToExhibits(List<IExhibitModel> exhibitModels, int position)
        {
            await ApplyExhibitSelectedDefaults(exhibitModels, ExhibitBlockType.Statistic, position);
        }

        /// <summary>
        /// Positions arrive counted from one, so evaluation 1 becomes index 0.
        /// </summary>
        public async Task ApplyDefaultHistoricalFactorsToExhibits(List<IExhibitModel> exhibitModels, int position)
        {
            // Historical factors array index corresponds to evaluation index.
            // Evaluation array index starts at one.
            await ApplyExhibitSelectedDefaults(exhibitModels, ExhibitBlockType.HistoricalFactors, position - 1);
        }

        public async Task ApplyDefaultExternalFactorsToExhibits(List<IExhibitModel> exhibitModels, int position)
        {
            // External factors array index corresponds to evaluation index.
            // Evaluation array index starts at one.
            await ApplyExhibitSelectedDefaults(exhibitModels, ExhibitBlockType.ExternalFactors, position - 1);
        }

        /// <summary>
        /// Points every development age of each exhibit's selected factors at the given block and
        /// position, then yields after each exhibit.
        /// </summary>
        private async Task ApplyExhibitSelectedDefaults(List<IExhibitModel> exhibitModels, ExhibitBlockType blockType, int position)
        {
            foreach (var model in exhibitModels)
            {
                try
                {
                    if (model.Selected != null)
                    {
                        model.BeginUpdate();
                        for (int age = 0; age < this.DevelopmentAxis.Count; age++)
                        {
                            model.Selected?.SetReference(age, new ExhibitReference(blockType, position, true));
                        }
                    }
                }
                finally
                {
                    // Give up control so that pending work (e.g. timer events such as save), which can also
                    // lock the model, gets a chance to execute.
                    model.EndUpdate();
                    // Task.Yield gives up the thread between exhibits so other queued work can
                    // run.
                    await Task.Yield();
                }
            }
        }

        /// <summary>
        /// Clears exhibits one at a time, skipping those without selected factors.
        /// </summary>
        public async Task ClearExhibitsManualOverrides(List<IExhibitModel> exhibitModels)
        {
            foreach (var model in exhibitModels)
            {
                if (model.Selected != null)
                    await model.ClearManualOverrides();
            }
        }

        /// <summary>
        /// Unlike the other default helpers, this passes position unchanged and always targets the
        /// interpolated-factors block.
        /// </summary>
        public async Task ApplyExhibitInterpolatedSelectedDefaults(List<IExhibitModel> exhibitModels, int position)
        {
            // Selected Interpolated factors array index corresponds to
            // evaluation index.  Evaluation array index starts at one.
            foreach (var model in exhibitModels)
            {
                try
                {
                    if (model.Interpolated != null)
                    {
                        model.BeginUpdate();
                        for (int age = 0; age < DevelopmentAxis.Count; age++)
                        {
                            model.Interpolated?.SetReference(age, new ExhibitReference(ExhibitBlockType.SelectedInterpolatedFactors, position, true));
                        }
                    }
                }
                finally
                {
                    // Give up control so that pending work (e.g. timer events such as save), which can also
                    // lock the model, gets a chance to execute.
                    model.EndUpdate();
                    await Task.Yield();
                }
            }
        }

        public async Task ClearExhibitsInterpolatedManualOverrides(List<IExhibitModel> exhibitModels)
        {
            foreach (var model in exhibitModels)
            {
                if (model.Interpolated != null)
                    await model.ClearInterpolatedManualOverrides();
            }
        }

        /// <summary>
        /// Clears synchronously, in list order.
        /// </summary>
        public void ClearComparisonOfUltimatesManualSelections(List<IMethodModel> comparisonOfUltimatesModels)
        {
            foreach (var model in comparisonOfUltimatesModels)
            {
                model.ClearManualOverrides();
            }
        }

        #endregion Exhibit Statistic dependent segments

        public bool FdaDisplayTotals(int rpid)
        {
            return Owner.FdaDisplayTotals(rpid);
        }

        /// <summary>
        /// Checks the RPID against the locked set.
        /// </summary>
        public bool IsLocked(CatalogItemReference itemRef)
        {
            int baseRpid = itemRef.RPID;
            return IsLocked(baseRpid);
        }

        public bool IsLocked(int id)
        {
            return _lockedTables != null && _lockedTables.Contains(id);
        }

        /// <summary>
        /// Keeps the caller's set instance, so later changes to that set affect IsLocked.
        /// </summary>
        public void SetLockedTables(HashSet<int> tables)
        {
            _lockedTables = tables;
        }

        #endregion

        public bool IsPartialPeriod()
        {
            return project.IsPartialPeriod;
        }

        public void AdjustSmoothingRangesForPartialPeriod()
        {
            var exhibitIds = project.GetCatalogRoot().TraverseLeafs().Where(b => b.DataObjectType == DataObjectType.Exhibit).ToList();

            foreach (var exhibitCatalogItem in exhibitIds)
            {
                var exhibit = GetExhibit(exhibitCatalogItem.CatalogRef.RPID);
                exhibit.AdjustSmoothingRangesForPartialPeriod();
            }
        }
        /// <summary>
        /// True when either the first development period or the development period length differs
        /// from the project's.
        /// </summary>
        public bool IsInterpolatedFrom(int firstPeriod, int lengthOfDevPeriods)
        {
            return project.FirstDevelopmentPeriod != firstPeriod || project.DevPeriodLength != lengthOfDevPeriods;
        }

        /// <summary>
        /// This exposes the catalog references for the identifiers of every 
        /// ratio and development boxes exhibit table present on the segment.
        /// </summary>
        /// <returns>All matching catalog references.</returns>
        public IEnumerable<CatalogItemReference> GetExhibitTables()
        {
            // Keeps exhibit leaves whose definition is a ratio or a development-boxes exhibit.
            Func<CatalogItem, bool> filter = i => i.DataObjectType == DataObjectType.Exhibit && (IsMatching(i, ExhibitType.Ratio) || IsMatching(i, ExhibitType.DevelopmentBoxes));
            return project.GetCatalogRoot().TraverseLeafs().Where(filter).Select(i => i.CatalogRef);
        }

        /// <summary>
        /// Merges the given entries, overwriting existing keys and leaving other keys in place.
        /// </summary>
        public void SetFormulaDrivenDictionary(Dictionary<int, FormulaDrivenSourceSetting> fd_InputSourceDictionary)
        {
            foreach(var key in fd_InputSourceDictionary.Keys)
            {
                var value = fd_InputSourceDictionary[key];
                this.FD_InputSourceDictionary[key] = value;
            }
        }

        /// <summary>
        /// The setting is always stored. The source exhibit is refreshed and the input flagged
        /// formula-driven only when the input model is currently cached and alive.
        /// </summary>
        public void SetFormulaDrivenSource(int targetTableId, int sourceTableId, InterpolationCurveTypeEnum curveType)
        {
            FD_InputSourceDictionary[targetTableId] = new FormulaDrivenSourceSetting(sourceTableId, curveType);

            WeakReference<IInputModel> weakref;
            IInputModel input;

            if (inputs.TryGetValue(targetTableId, out weakref) && weakref.TryGetTarget(out input))
            {
                GetExhibit(sourceTableId)?.UpdatePaymentPatternArrays();

                input.SetFormulaDriven(true);
            }
        }

        /// <summary>
        /// Returns whether a setting exists; both out values are read from the stored setting.
        /// </summary>
        public bool GetFormulaDrivenSource(int targetTableId, out int sourceTableId, out InterpolationCurveTypeEnum curveType)
        {
            FormulaDrivenSourceSetting res;
            var retVal = FD_InputSourceDictionary.TryGetValue(targetTableId, out res);

            sourceTableId = res.SourceTableId;
            curveType = res.CurveType;

            return retVal;
        }

        /// <summary>
        /// The Where is lazy, so the action must not add or remove dictionary entries while it
        /// runs, or enumeration throws.
        /// </summary>
        public void ForEachFormulaDrivenTargetTable(int sourceTableId, Action<int, InterpolationCurveTypeEnum> action)
        {
            var targetTableIds = FD_InputSourceDictionary.Where((kvp) =>
            {
                return kvp.Value.SourceTableId == sourceTableId;
            });

            foreach (var kvp in targetTableIds)
            {
                action(kvp.Key, kvp.Value.CurveType);
            }
        }

        /// <summary>
        /// With leaveTargetAsFormulaDriven the targets' data is cleared but their entries stay and
        /// the result is false; otherwise the result reflects the last target cleared.
        /// </summary>
        public bool ClearFormulaDrivenSource(int sourceTableId, bool leaveTargetAsFormulaDriven)
        {
            var sourcesKeys = from val in FD_InputSourceDictionary
                              where val.Value.SourceTableId == sourceTableId
                              select val.Key;

            bool res = false;

            // Keys are materialised first because ClearFormulaDrivenTargetTable removes entries
            // from the dictionary being queried.
            foreach(var targetTableId in sourcesKeys.ToList())
            {
                if (leaveTargetAsFormulaDriven)
                    project.ClearInput(targetTableId);
                else
                    res = ClearFormulaDrivenTargetTable(targetTableId);
            }

            return res;
        }

        /// <summary>
        /// Returns false when there was no entry; the live input model, if cached, is switched off
        /// formula-driven.
        /// </summary>
        public bool ClearFormulaDrivenTargetTable(int targetTableId)
        {
            var res = FD_InputSourceDictionary.Remove(targetTableId);

            WeakReference<IInputModel> weakref;
            IInputModel input;

            if (res && inputs.TryGetValue(targetTableId, out weakref) && weakref.TryGetTarget(out input))
            {
                input.SetFormulaDriven(false);
            }

            return res;
        }

        /// <summary>
        /// Each distinct source exhibit is updated once, and missing exhibits are skipped.
        /// </summary>
        public void RefreshAllFormulaDrivenPaymentPatterns()
        {
            var exhibitids = FD_InputSourceDictionary.Values.Select(v => v.SourceTableId).Distinct();
            foreach(var id in exhibitids)
            {
                GetExhibit(id)?.UpdatePaymentPatternArrays();
            }
        }

        /// <summary>
        /// A false predicate drops the action. With no active dispatcher the action runs at once;
        /// otherwise it is queued, and a key already queued is ignored.
        /// </summary>
        public void ScheduleDelayedExecution(ITuple key, Action action, Func<bool> predicate)
        {
            if (!predicate())
                return;

            if (_segmentDispatcher == null)
            {
                action();
                return;
            }

            lock (_segmentLock)
            {
                _segmentDispatcher.AddToQueue(key, action);
            }
        }

        /// <summary>
        /// True when any target uses this exhibit as its source.
        /// </summary>
        public bool IsPaymentPatternSource(int sourceTableId)
        {
            return FD_InputSourceDictionary.Where(kvp => kvp.Value.SourceTableId == sourceTableId).Any();
        }

        public bool HasFormulaDrivenSource(int targetTableId)
        {
            return FD_InputSourceDictionary.ContainsKey(targetTableId);
        }

        /// <summary>
        /// Replaces all settings, giving every target the LogLinear curve; Add throws on a
        /// duplicate key.
        /// </summary>
        public void SetInputSourceDictionary(IDictionary<int, int> source)
        {
            FD_InputSourceDictionary.Clear();

            foreach (var kvp in source)
            {
                FD_InputSourceDictionary.Add(kvp.Key, new FormulaDrivenSourceSetting(kvp.Value, InterpolationCurveTypeEnum.LogLinear));
            }
        }

        /// <summary>
        /// Loading replaces the settings from the given dictionary, and a null dictionary leaves
        /// them untouched. Saving hands back a new copy of the current settings.
        /// </summary>
        public void LoadOrSaveInputSourceDictionary(bool isLoading, ref Dictionary<int, FormulaDrivenSourceSetting> dictionary)
        {
            if (isLoading)
            {
                if(dictionary == null)
                {
                    return;
                }
                // Both id sets come from the catalog, so only inputs and exhibits that exist in
                // this project are considered.
                var exhibitIds = new HashSet<int>(project.GetCatalogRoot().TraverseLeafs().Where(b => b.DataObjectType == DataObjectType.Exhibit).Select(b => b.CatalogRef.RPID));
                var inputIds = new HashSet<int>(project.GetCatalogRoot().TraverseLeafs().Where(b => b.DataObjectType == DataObjectType.Input).Select(b => b.CatalogRef.RPID));

                FD_InputSourceDictionary.Clear();
                foreach (var kvp in dictionary)
                {
                    // The input specified in the setting must exist.
                    if (inputIds.Contains(kvp.Key))
                    {
                        // Clear the input when its source exhibit is missing from this project.
                        if (!exhibitIds.Contains(kvp.Value.SourceTableId))
                            project.ClearInput(kvp.Key);

                        // The entry is kept even when its source exhibit is missing, although the
                        // input's data was cleared.
                        FD_InputSourceDictionary.Add(kvp.Key, kvp.Value);
                        
                        // Overwrites the same key again and, when the input model is cached,
                        // refreshes the source exhibit and flags the input.
                        SetFormulaDrivenSource(kvp.Key, kvp.Value.SourceTableId, kvp.Value.CurveType);
                    }
                }
            }
            else
            {
                dictionary = FD_InputSourceDictionary.ToDictionary(b => b.Key, b => b.Value);
            }
        }

        /// <summary>
        /// The age increment is always stored. A numExtrap of −1 stops there, leaving the
        /// extrapolation count and table size as they are.
        /// </summary>
        public void SetPaymentPatternStructure(int numExtrap, AgeIncrementEnum ageIncrement, bool forceUpdate)
        {
            PaymentPatternAgeIncrement = ageIncrement;
            if (numExtrap == -1)
                return;

            PaymentPatternNumExtrapolation = numExtrap;

            // Integer arithmetic. Example: 10 developments of 12 months with an increment whose
            // integer value is 3 and 5 extrapolations give 9 × 12 / 3 + 5 + 1 = 42 ages, so 32
            // extended periods.
            int newAgeCount = ((project.NumDevelopments - 1) * project.DevPeriodLength) / (int)(ageIncrement) + numExtrap + 1;

            int newExtendedPeriodCount = newAgeCount - project.NumDevelopments;

            SetExtendedPeriodCount(newExtendedPeriodCount, forceUpdate);
        }

        public void SetInterpolationForHistoricalFactors(InterpolationSelection selection)
        {
            project.SetHistoricalFactorsSettings(selection);
        }

        /// <summary>
        /// Creating the dispatcher registers it on this segment, replacing any earlier one.
        /// Disposing it runs the queued actions later, at idle priority.
        /// </summary>
        public IDisposable DelayedDispatcher()
        {
            return new InternalDelayedDispatcher(this);
        }

        /// <summary>
        /// Collects delayed actions while it is active, one per key.
        /// </summary>
        private class InternalDelayedDispatcher : IDisposable
        {
            private SegmentModel model;
            private HashSet<ITuple> delayedExecutionHashTable = new HashSet<ITuple>();
            private Queue<Action> queue = new Queue<Action>();
              
            public InternalDelayedDispatcher(SegmentModel model)
            {
                this.model = model;
                // Registration happens in the constructor, so queueing starts as soon as the
                // dispatcher exists.
                model._segmentDispatcher = this;
            }

            /// <summary>
            /// Adds a new delayed execution action to the queue.
            /// </summary>
            /// <param name="key">The key is used to eliminate duplicates actions.
            /// For example, if 'key' is already in the queue, the 'action' will not be added to the queue.</param>
            /// <param name="action">The action to execute</param>
            public void AddToQueue(ITuple key, Action action)
            {
                // HashSet.Add returns false for a key already seen, so duplicates are dropped;
                // after Clear the null model makes this a no-op.
                if (model != null && delayedExecutionHashTable.Add(key))
                {
                    queue.Enqueue(action);
                }
            }

            /// <summary>
            /// Used by the segment's Dispose: it detaches from the model and drops pending actions,
            /// so its own Dispose then does nothing.
            /// </summary>
            public void Clear()
            {
                this.model = null;
                queue.Clear();
            }

            public void Dispose()
            {
                if (model != null)
                {
                    model._segmentDispatcher = null;

                    // Detaches first so new work runs immediately, then posts the queued actions
                    // to the current thread's dispatcher, to run in order at ApplicationIdle
                    // priority.
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                    {
                        queue.ForEach(b => b());
                    }));
                }
            }
        }

        #region Dependents
        /// <summary>
        /// Get the table names that depend on the given table.  Note that there could be
        /// more than one wrt the include project links.  Hence the Dependencies
        /// is a List, not just a single string.
        /// </summary>
        /// <param name="id">The table for which to obtain dependencies</param>
        /// <returns></returns>
        public DependencyCollection GetDependents(int id)
        {
            // Formula-driven assumption dependencies from the project model are passed to XEngine
            // together with the table id.
            var sdfs = projectModel.GetFormulaDrivenAssumptionDependencies(id);
            DependencyCollection depCol = XEngine.GetDependents(id, sdfs);

            // Keys are copied to a list because the loop replaces dictionary values while it
            // iterates.
            foreach (var k in depCol.Dependencies.Keys.ToList())
            {
                var ids = depCol.Dependencies[k];
                if (ids != null && ids.Count > 0)
                {
                    var names = ids.Select(sid => projectModel.LookupSegmentName(sid)).ToList();
                    depCol.Dependencies[k] = names;
                }
                else
                {
                    // An empty or null id list is reported as "All segments".
                    depCol.Dependencies[k] = new List<string> { "All segments" };
                }
            }

            return depCol;
        }
        #endregion

        /// <summary>
        /// Forwards straight to the project; no cached model is notified here.
        /// </summary>
        public void UpdateWeight(int id1, int id2, int row, double value)
        {
            project.UpdateWeight(id1, id2, row, value);
        }

        public void ClearWeights()
        {
            project.ClearWeights();
        }
    }
}
