/*
 * Sets up the project view model and controls how segments enter the project. The constructor
 * wires the recalculation commands and, outside automation, event subscriptions. It also prepares
 * a lazily built object definition manager, whose catalog updates drive footnote setup,
 * deleted-table cleanup and the set of changed tables. Segments are added through
 * InternalAddSegment, which validates the name, adds the segment to Segments and recalculates, or
 * built by CreateSegmentForLoad, which does not itself add them to Segments. Copy and import paths
 * first create a segment through AddSegment and then stream the source data into it. Changes to
 * the Segments collection assign display orders and keep the recalculate commands' enabled state
 * current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Data;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Prism.Commands;
using Prism.Events;
using Solrotec.Data.Interfaces;
using Solrotec.LicenseManager.Interface;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Events;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Solrotec.LossReserving.UI.ViewModel.Templates;
using Solrotec.LossReserving.UI.ViewModel.Utility;
using Solrotec.ReservePro.ObjectModel;
using Solrotec.ReservePro.Services;
using CommonServiceLocator;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public partial class ProjectViewModel : VMBase, INavigationSource, ISegmentManager, IProjectViewModel, IProjectModel
    {
        private ChartDefaultOptions _chartDefaultOptions = new ChartDefaultOptions();
        /// <summary>
        /// Chart option stores are looked up by name without regard to case.
        /// </summary>
        private Dictionary<string, IChartOptionsStore> _chartOptionStores = new Dictionary<string, IChartOptionsStore>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Maps a case-insensitive name to int-keyed sets of tables. DeletedTableCleanup removes a
        /// deleted table's reference from every one of these sets.
        /// </summary>
        private IDictionary<string, IDictionary<int, ObservableTableSet>> _chartComparison = new Dictionary<string, IDictionary<int, ObservableTableSet>>(comparer: StringComparer.OrdinalIgnoreCase);
        private IChartStyleManager _chartStyleManager = new ChartStyleManager();

        /// <summary>
        /// Lazily creates the <see cref="ZentaBexFacade"/>.
        /// </summary>
        private Lazy<ZentaBexFacade> _zentaBexFacade = new Lazy<ZentaBexFacade>(() => new ZentaBexFacade());

        private readonly ExportToExcelOptionsSelection _exportToExcelOptionsSelection = new ExportToExcelOptionsSelection();


        /// <summary>
        /// RPIDs of every table reported by a catalog update, whether added, changed or deleted,
        /// compared through ReserverProIdComparer. GetUpdatedTables reads this set.
        /// </summary>
        private HashSet<int> _changedTables = new HashSet<int>(new ReserverProIdComparer());

        /// <summary>
        /// Keeps the last catalog reference seen for each deleted RPID, so GetDeletedItem can
        /// rebuild the short name, type and name after the catalog no longer holds the entry.
        /// </summary>
        private Dictionary<int, CatalogItemReference> _deletedTables = new Dictionary<int, CatalogItemReference>(new ReserverProIdComparer());

        private Dictionary<int, ExhibitType> _exhibitTypeMap = new Dictionary<int, ExhibitType>();

        private ExhibitDefaultsModel _exhibitDefaultsModel = new ExhibitDefaultsModel();

        /// <summary>
        /// tableLibraryInitializer is optional. It is stored and invoked at most once, when a
        /// segment is created while the project holds exactly one segment. It is then cleared.
        /// </summary>
        public ProjectViewModel(ISystemDefaultSettings systemDefaults, Func<IObjectDefinitionManager, IEnumerable<int>> tableLibraryInitializer = null) : base(null)
        {
            Id = 0;
            SourceProjectId = 0;
            // Segments is still null at this point, so the property setter stores the value
            // without looping over any segments.
            InterpolationSelectionForHistoricals = new Solrotec.ReservePro.ObjectModel.InterpolationSelection { CurveType = Solrotec.ReservePro.ObjectModel.CurveTypeEnum.Linear, InputType = Solrotec.ReservePro.ObjectModel.InputTypeEnum.UsingFactors };
            FillBlanksSettings = new FillBlanksModel();

            _tableLibraryInitializer = tableLibraryInitializer;
            _recalculateSegmentCommand = new DelegateCommand(RecalculateSegment, CanRecalculateSegment);
            _recalculateAllSegmentsCommand = new DelegateCommand(RecalculateAllSegments, CanRecalculateAllSegments);
            _togglePreviewPaneCommand = new DelegateCommand(TogglePreviewPane, CanTogglePreviewPane);
            // Under automation this constructor assigns neither _eventAggregator nor
            // segmentChangedEvent, and no header subscription is made.
            if (!ObjectManager.isFromAutomation)
            {
                _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                _eventAggregator.GetEvent<UpdateTableHeaderEvent>().Subscribe(OnGlobalHeaderChanged);
                segmentChangedEvent = _eventAggregator.GetEvent<SegmentChangedEvent>();
            }

            // The manager is built on first use of lazyOdm, not here. By then _eventAggregator has
            // been assigned above when not under automation, and CreateDefinitionManager passes it
            // on.
            lazyOdm = new Lazy<ObjectDefinitionManager>(CreateDefinitionManager);

            _systemDefaults = systemDefaults;
            // With no system defaults, summary reports are enabled. Otherwise they follow
            // HasDeterministicLicense.
            SummaryReportsEnabled = systemDefaults != null ? systemDefaults.HasDeterministicLicense : true;
            RecyclePropertyObservable();
            _settings = new ProjectSettings(this, Structure);
            Segments = new ObservableCollection<Segment>();
            // The handler is attached before any segment is added, so every added segment receives
            // a display order and a property-change subscription.
            Segments.CollectionChanged += OnSegmentCollectionChanged;
            _segmentsCollView = CollectionViewSource.GetDefaultView(Segments);
            InitializeProjectObjects();
            _externalFactorsLibraries = new List<ExternalFactorsLibrary>();
            HistoricalFactorsLibraryDictionary = new Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>>(new HistoricalFactorScaleComparer());

            _defaultPrintingPageSetupItem = new PrintingPageSetupItem();
            _defaultPrintingPageTitlesItem = new PrintingPageTitlesItem();
            _defaultPrintingPrintOptionsItem = new PrintingPrintOptionsItem();
            _printOptionsItem = new PrintJobOptions();
            _globalFootnotesDictionary = new Dictionary<int, string>();
            _footnotesApplicationDictionary = new Dictionary<int, bool>();

            var tableSetup = new PrintingPageSetupCompositeItem
            {
                PageSetupItem = _defaultPrintingPageSetupItem,
                PageTitlesItem = _defaultPrintingPageTitlesItem,
                PrintOptionsItem = _defaultPrintingPrintOptionsItem,
            };
            // The single starting entry holds the same default setup, titles and options objects
            // stored in the fields above.
            PrintingItemsList = new List<PrintingItem>{tableSetup};
            SelectedPrintedSegments = new List<Segment>();

            _lastExportToPdfFolder = Utilities.DataDir;
            LastExportToPdfFileName = string.Empty;

            InitializeExhibitTypesStatisticsDictionary();

            StatisticsVisibilityDictionary = StatisticsVisibilityMap.DefaultStatisticsVisibility();

            Dimensions = new List<string>();

            ProjectMode = ProjectMode.Desktop;
            NavigationDefinition = string.Empty;
            HistoricalFactorsLibrariesAsString = string.Empty;
            ExternalFactorsLibrariesAsString = string.Empty;
            SegmentExternalFactorsSetsAsString = string.Empty;

            ProjectViewModelStochasticTables = new ProjectViewModelStochasticTables(this);
            ExhibitDefaultSdfsDictionary = new Dictionary<ExhibitTypeExhibit, bool>();
        }

        /// <summary>
        /// The setter stores the selection and pushes it to every segment present at that moment.
        /// Segments added later are not updated by this setter.
        /// </summary>
        public Solrotec.ReservePro.ObjectModel.InterpolationSelection InterpolationSelectionForHistoricals
        {
            get { return _interpolationSelectionForHistoricals; }
            set
            {
                _interpolationSelectionForHistoricals = value;
                if (Segments != null)
                {
                    foreach (var segment in Segments)
                    {
                        segment.SetInterpolationForHistoricalFactors(value);
                    }
                }
            }
        }


        /// <summary>
        /// Creates the extended-shape and display-total dictionaries when they are missing, so the
        /// manager never receives null for them. It then subscribes OnCatalogUpdated, so every
        /// catalog change reported by the manager flows back into this view model.
        /// </summary>
        private ObjectDefinitionManager CreateDefinitionManager()
        {
            if(null== this._extendedShapes)
            {
                this._extendedShapes = new Dictionary<int, ValueShape>();
            }

            if (null == this._fdaDisplayTotals)
            {
                this._fdaDisplayTotals = new Dictionary<int, bool>();
            }

            var odm = new ObjectDefinitionManager(_eventAggregator, this._extendedShapes, _fdaDisplayTotals);

            odm.CatalogUpdated.Subscribe(OnCatalogUpdated);
            return odm;
        }

        /// <summary>
        /// Handles a catalog change. Added items get footnote entries. Deleted items are remembered
        /// and cleaned up. Other exhibit definitions, including newly added ones, have their
        /// exhibit type recorded. Whatever the type of change, the RPID joins _changedTables and
        /// "TableLibraryChanged" is raised. For example, adding an exhibit definition both
        /// initializes its footnotes and records its exhibit type.
        /// </summary>
        private void OnCatalogUpdated(CatalogUpdate e)
        {
            //Need to apply footnotes to all tables. Otherwise new tables will not show the task-bar.
            if (e.UpdateType == CatalogUpdateType.Added)
            {
                InitializeFootnotes(e.Reference);
            }

            if (e.UpdateType == CatalogUpdateType.Deleted)
            {
                _deletedTables[e.Reference.RPID] = e.Reference;
                DeletedTableCleanup(e.Reference);
            }
            else if (e.Reference.ObjectType == DataObjectType.ExhibitDefinition)
            {
                RecordExhibitType(e.ExhibitType, e.Reference.RPID);
            }
            _changedTables.Add(e.Reference.RPID);
            OnPropertyChanged("TableLibraryChanged");
        }

        /// <summary>
        /// Rebuilds an item from the stored reference when the deletion was seen. Otherwise it
        /// returns a placeholder named "Deleted" with type None and no name.
        /// </summary>
        private CatalogItem GetDeletedItem( int id )
        {
            CatalogItemReference catalogItemRef;
            if (_deletedTables.TryGetValue(id, out catalogItemRef))
            {
                return new CatalogItem(id, catalogItemRef.ShortName, catalogItemRef.ObjectType, catalogItemRef.Name);
            }
            return new CatalogItem(id, "Deleted", DataObjectType.None, null);
        }

        /// <summary>
        /// Returns a deferred query, so the catalog and deleted-table lookups happen when the
        /// caller enumerates it. Each changed ID is first looked up in the live catalog. If it is
        /// missing, it falls back to a deleted-item placeholder only when includeDeleted is true,
        /// and is otherwise dropped by the null filter.
        /// </summary>
        public IEnumerable<CatalogItem> GetUpdatedTables(bool includeDeleted = false)
        {
            return from id in _changedTables
                   let catalogItem = ObjectDefinitionManager.GetCatalogEntry(id, DataObjectType.None)
                                        ?? (includeDeleted ? GetDeletedItem(id) : null)
                   where catalogItem != null
                   select catalogItem;
        }


        /// <summary>
        /// Initializes the dictionary of Featnotes for a new table.
        /// The table is treatred as "footnote lock" and "footnote teathered" by default.
        /// The value of global footnote is an empty string.
        /// </summary>
        /// <param name="tableRef">The cataloage reference for the table.</param>
        private void InitializeFootnotes(CatalogItemReference tableRef)
        {
            // Charts take no footnote entries.
            if (tableRef.ObjectType == DataObjectType.Chart)
            {
                return;
            }

            // Indexer assignment overwrites any existing entries for the same RPID instead of
            // throwing.
            FootnotesApplicationDictionary[tableRef.RPID] = true;
            GlobalFootnotesDictionary[tableRef.RPID] = string.Empty;
        }

        public ZentaBexFacade ZentaBexFacade
        {
            get { return _zentaBexFacade.Value; }
        }

        /// <summary>
        /// When this runs the new items are already in Segments, so the Max includes them. With
        /// existing orders 1 and 2 and a new item with order 0, the Max is 2 and the new item gets
        /// 3. Items that already carry a nonzero order keep it.
        /// </summary>
        private void OnSegmentCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            List<Segment> insertedSegments = new List<Segment>();
            if (args.NewItems != null)
            {
                var nextDisplayOrder = Segments.Select(s => s.DisplayOrder).Max() + 1;
                foreach (var item in args.NewItems)
                {
                    //Also update the Display Order to the item
                    var segment = (Segment)item;
                    if (segment.DisplayOrder == 0)
                        segment.DisplayOrder = nextDisplayOrder;
                    insertedSegments.Add(segment);
                }
                // Only new items that implement INotifyPropertyChanged are subscribed. Removed
                // items are unsubscribed below, so detached segments stop driving the command
                // state.
                SubscribeToSegmentPropertyChange(args.NewItems.OfType<INotifyPropertyChanged>());
            } 
            if (args.OldItems != null)
            {
                UnsubscribeToSegmentPropertyChange(args.OldItems.OfType<INotifyPropertyChanged>());
            }
            // null is passed when no item was inserted, for example on a pure removal.
            PopulateOrderedSegments(insertedSegments.Count == 0 ? null : insertedSegments);
            UpdateSegmentMathCommands();
        }

        private void SubscribeToSegmentPropertyChange(IEnumerable<INotifyPropertyChanged> segments)
        {
            foreach (INotifyPropertyChanged segment in segments)
            {
                segment.PropertyChanged += OnSegmentPropertyChanged;
            }
        }

        private void UnsubscribeToSegmentPropertyChange(IEnumerable<INotifyPropertyChanged> segments)
        {
            foreach (INotifyPropertyChanged segment in segments)
            {
                segment.PropertyChanged -= OnSegmentPropertyChanged;
            }
        }

        private void OnSegmentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to IsCalculatedSegment re-evaluates the recalculate commands. Other
            // property changes are ignored.
            if (e.PropertyName == "IsCalculatedSegment")
            {
                UpdateSegmentMathCommands();
            }
        }

        /// <summary>
        /// Both commands re-query their CanExecute predicates, so bound controls update their
        /// enabled state.
        /// </summary>
        private void UpdateSegmentMathCommands()
        {
            _recalculateSegmentCommand.RaiseCanExecuteChanged();
            _recalculateAllSegmentsCommand.RaiseCanExecuteChanged();
        }


        private void OnGlobalHeaderChanged(object obj)
        {
            // A table header update only re-raises CompanyName for bindings.
            OnPropertyChanged("CompanyName");
        }



        public CatalogItem GetCatalogRoot()
        {
            return XEngine.GetCatalog();
        }

        /// <summary>
        /// Removes a deleted table from every place in the project that refers to it. Exhibit
        /// definitions are also removed from the exhibit-type and statistics-visibility
        /// dictionaries. Then the chart style assignment, the global footnote, chart comparison
        /// entries and segment table locks are cleared, and the composites are notified.
        /// </summary>
        public void DeletedTableCleanup(CatalogItemReference catalogRef)
        {
            var catalogRefs = new CatalogItemReference[] { catalogRef };
            // deleted ExpDev table should be removed from any segements/objects
            if(catalogRef.ObjectType == DataObjectType.ExhibitDefinition)
            {
                RemoveRpidFromExhibitsPerExhibitTypesDictionary(catalogRef.RPID);
                RemoveRpidFromStatisticsVisibilityDictionary(catalogRef.RPID);
            }

            if (_chartStyleManager != null)
            {
                _chartStyleManager.ClearStyleAssignment(catalogRef);
            }

            RemoveGlobalFootnote(catalogRef.RPID);

            // ExceptWith with the single-element array removes just this reference from each
            // comparison set.
            foreach (var tables in _chartComparison.Values.SelectMany(a => a.Values))
            {
                tables.ExceptWith(catalogRefs);
            }

            RemoveLockedTables(catalogRef);
            Composites.NotifyTableDeleted(catalogRef.RPID);
        }

        private void RemoveLockedTables(CatalogItemReference catalogRef)
        {
            // The table is unlocked in every segment by RPID.
            ApplyToAllSegments(s =>
            {
                s.UnlockTable(catalogRef.RPID);
            });
        }

        /// <summary>Adds a default segment in the default project</summary>
        /// <param name="name">Name of the segment to be added</param>
        public void AddSegment(string name)
        {
            // The segment is added with an empty description.
            AddSegment(name, "");
        }

        /// <summary>
        /// The current task is captured before the collection changes. The segments are added
        /// inside TaskManager.Invoke, which raises one collection-changed event for display
        /// ordering and subscriptions. No name check, resize or recalculation happens here, unlike
        /// InternalAddSegment.
        /// </summary>
        public void AddSegments(IEnumerable<Segment> segments)
        {
            var currentTask = Global.TaskManager.CurrentTask;
            Global.TaskManager.Invoke(() =>
            {
                Segments.AddRange(segments);
                
            });
            OnPropertyChanged("Aggregation");

            currentTask.Status = "Created segments";
            currentTask.Close();
        }

        /// <summary>
        /// Returns null on an empty name. An existing engine project matching uid and layer is
        /// reused, otherwise a new one with a fresh Guid is created. The project-level resize and
        /// recalculation run after creation because the segment adds to the project structure.
        /// Under automation the segment also uses the default model selections.
        /// </summary>
        public Segment CreateSegmentForLoad(string name, string description, string uid, string layer)
        {
            if (string.IsNullOrEmpty(name))
            {
                ErrorHandler.Report("Segment Name required.", null, ErrorHandler.ReportType.Warning);
                return null;
            }
            var xProject = XEngine.SelectProject(uid, layer);

            if (xProject == null)
            {
                xProject = CreateProject(Guid.NewGuid());
            }

            Segment segment;
            // Business unit and second description are always null for loaded segments.
            string businessUnit = null;
            string description2 = null;
            if (!ObjectManager.isFromAutomation)
            {
                segment = CreateSegment(name, description, businessUnit, description2, xProject);
                this.ObjectManager.Resize(ObjectManager.BehaviorScope.PROJECT_LEVEL_ONLY, null, 0);
                this.ObjectManager.ReCalculate(ObjectManager.BehaviorScope.PROJECT_LEVEL_ONLY);
                UpdateUdoExhibitTypes(segment);
                UpdateExhibitTypeStatistics(segment);
            }
            else
            {
                segment = CreateSegment(name, description, businessUnit, description2, xProject);
                segment.UseDefaultModelSelections = true;
                this.ObjectManager.Resize(ObjectManager.BehaviorScope.PROJECT_LEVEL_ONLY, null, 0);
                this.ObjectManager.ReCalculate(ObjectManager.BehaviorScope.PROJECT_LEVEL_ONLY);
                UpdateUdoExhibitTypes(segment);
                UpdateExhibitTypeStatistics(segment);
            }
            // The Count check refers to segments already in the collection, since this method does
            // not add the new one. After the call the initializer is cleared even when it threw,
            // so a failure is logged once and not retried.
            if(_tableLibraryInitializer != null && Segments.Count == 1)
            {
                try
                {
                    UpdateChangedTables(_tableLibraryInitializer(ObjectDefinitionManager));
                }
                catch(Exception ex)
                {
                    ErrorHandler.Log("Cannot initialize table library: ", ex);
                }
                _tableLibraryInitializer = null;
            }
            return segment;
        }

        /// <summary>
        /// Takes ownership of xProject. On rejection it disposes any project passed in and returns
        /// null. The name is required, and it must not match, ignoring case through ToUpper, any
        /// segment that is not deleted. So "Auto" clashes with a live "AUTO" but may reuse the name
        /// of a deleted segment.
        /// </summary>
        private Segment InternalAddSegment(string name, string description, string businessUnit, string description2, Solrotec.ReservePro.ObjectModel.Project xProject, bool resize)
        {
            Segment NewSegment;
            if (string.IsNullOrEmpty(name))
            {
                ErrorHandler.Report("Segment Name required.", null, ErrorHandler.ReportType.Warning);
                if (xProject != null)
                    xProject.Dispose();
                return null;
            }
            
            var SameNameInTheProjectList = Segments.SingleOrDefault(x => (x.Name.ToUpper() == name.ToUpper() && !x.IsDeleted));
            //if name already added report a warning
            if (SameNameInTheProjectList != null)
            {
                ErrorHandler.Report("Duplicate Segment Name entered.", null, ErrorHandler.ReportType.Warning);
                if (xProject != null)
                    xProject.Dispose();
                return null;
            }

            // A fresh engine project with a new Guid is used when none was supplied.
            if (xProject == null)
            {
                xProject = CreateProject(Guid.NewGuid());
            }

            if (!ObjectManager.isFromAutomation)
            {              
                // The task is captured before any work, so the final status and Close apply to the
                // task that was current on entry.
                var currentTask = Global.TaskManager.CurrentTask;
                NewSegment = CreateSegment(name, description, businessUnit, description2, xProject);
                // A segment added to the project follows its stochastic input choices. (A file
                // load creates its segments through CreateSegmentForLoad; LoadProject maps them once
                // their data has been read back.)
                NewSegment.Data?.SetMapping(Settings.StochasticTableMapper);
                // The segment is added through TaskManager.Invoke. The collection handler then
                // assigns its display order before the resize and recalculation below.
                Global.TaskManager.Invoke(() =>
                {
                    Segments.Add(NewSegment);
                });

                //The segment has been added to the project. need to resize.
                if (resize)
                    this.ObjectManager.Resize(ObjectManager.BehaviorScope.PROJECT_LEVEL_ONLY, null, 0);
                // Recalculation runs whether or not resize was requested.
                this.ObjectManager.ReCalculate(ObjectManager.BehaviorScope.PROJECT_LEVEL_ONLY);
                UpdateUdoExhibitTypes(NewSegment);
                UpdateExhibitTypeStatistics(NewSegment);
                OnPropertyChanged("Aggregation");
                currentTask.Status = "Created segment '" + name + "'";
                currentTask.Close();
            }
            else
            {
                NewSegment = CreateSegment(name, description, businessUnit, description2, xProject);
                NewSegment.Data?.SetMapping(Settings.StochasticTableMapper);
                // Under automation the segment is added directly, with no task status and no
                // "Aggregation" notification.
                Segments.Add(NewSegment);
                NewSegment.UseDefaultModelSelections = true;
                //The segment has been added to the project. need to resize.
                if (resize)
                    this.ObjectManager.Resize(ObjectManager.BehaviorScope.PROJECT_LEVEL_ONLY, null, 0);
                this.ObjectManager.ReCalculate(ObjectManager.BehaviorScope.PROJECT_LEVEL_ONLY);
                UpdateUdoExhibitTypes(NewSegment);
                UpdateExhibitTypeStatistics(NewSegment);
            }
            // Same one-shot table library initialization as in CreateSegmentForLoad. Here the new
            // segment is already in Segments, so it fires when this is the first segment.
            if (_tableLibraryInitializer != null && Segments.Count == 1)
            {
                try
                {
                    UpdateChangedTables(_tableLibraryInitializer(ObjectDefinitionManager));
                }
                catch (Exception ex)
                {
                    ErrorHandler.Log("Cannot initialize table library: ", ex);
                }
                _tableLibraryInitializer = null;
            }
            return NewSegment;
        }


        /// <summary>
        /// Builds an engine project from the current project structure, with each value cast to
        /// ushort. The development period length falls back to the exposure period length when it
        /// is zero. For example, LenExpPeriod 12 with LenDevPeriod 0 passes 12.
        /// </summary>
        internal Solrotec.ReservePro.ObjectModel.Project CreateProject(Guid guid)
        {
            var structure = this.ObjectManager.ProjectStructure;
            var settings = ProjectSettings;

            var xProject = XEngine.Create((ushort)structure.NumExpPeriods, (ushort)structure.LenExpPeriod, (ushort)structure.FirstExpYear,
                (ushort)1, (ushort)structure.NumDevPeriods, (ushort)(structure.LenDevPeriod == 0 ? structure.LenExpPeriod : structure.LenDevPeriod),
                (ushort)(structure.InitialDev), //Granular project structure
                (ushort)(structure.LastCalMonth), settings.IsFirstExpPerIncAllPrior);

            // First() takes the earliest exposure date the processor yields and throws if it
            // yields none.
            var firstExposureDate = structure.LiveCalculations.ExpDateProcessor().First();
            if (settings.DisplaySettings != null)
            {
                xProject.SetDatesFormat(settings.DisplaySettings.RowFormatDateFormattedForProject);
            }

            //Set Observer Guid of project
            xProject.Tag = guid.ToString();
            // The Tag holds the Guid string, and CreateSegment copies it into the segment UID.
            xProject.FirstExposureDate = firstExposureDate;
            return xProject;
        }
        
        private Segment CreateSegment(string name, string description, string businessUnit, string description2, Solrotec.ReservePro.ObjectModel.Project xProject)
        {
           // The segment's UID is always the engine project's Tag, which ties the view model
           // segment to its engine project.
           var segment = new Segment(name, description, xProject)
            {             
                BusinessUnit = businessUnit,
                Description2 = description2,
                UID = xProject.Tag,
            };

            // The segment is returned as passed through EnsureDefaultDimensions.
            return EnsureDefaultDimensions(segment);
        }


       #region Add Segment

        /// <summary>
        /// Rebuilds the engine project from raw binary under the given uid, then applies the usual
        /// validation. On an empty or duplicate name the loaded project is disposed and null is
        /// returned.
        /// </summary>
        public Segment AddSegment(string name, string description, string businessUnit, string description2, string uid, bool resize, byte[] RpRawBinary)
        {
            Solrotec.ReservePro.ObjectModel.Project xProject = null;

            xProject = XEngine.LoadProjectFromBinary(uid, RpRawBinary);

            return InternalAddSegment(name, description, businessUnit, description2, xProject, resize);
        }

       #endregion


        public Segment CopySegmentForAPI(Segment source, string copyName, Guid? newGuid = null)
        {
            // The engine data is copied as raw binary. View model state is copied separately below
            // through an in-memory segment file.
            var rawBinary = source.Project.GetRPProject().GetBinary();

            // The copy gets newGuid when one is given, otherwise a fresh Guid. resize is true, so
            // the project structure is resized for the new segment.
            var newSegment = AddSegment(copyName, source.Description, source.BusinessUnit, source.Description2, (newGuid ?? Guid.NewGuid()).ToString(), true, rawBinary);
            if (newSegment == null)
            {
                return null;
            }

            //serialize data
            using (var segmentStream = SaveSegmentFile(source))
            {
                // AddSegment returns null on an empty or duplicate name; that case returns
                // before LoadSegmentFile is reached.
                LoadSegmentFile(newSegment, segmentStream);
            }

            return newSegment;
        }

        /// <summary>
        /// Serializes every object the object manager holds for this segment's UID, then the
        /// segment's ReservePro serializers, into one file. The file is written to an in-memory
        /// stream that the caller owns and disposes.
        /// </summary>
        private Stream SaveSegmentFile(Segment segment)
        {
            var file = new NovusFileImpl(segment.Name);

            // serialize data
            var stream = new ChunkyMemoryStream(4096);
            ObjectManager.GetObjects(ObjectManager.BehaviorScope.SINGLE_LOB, segment.UID)
                .ToList()
                .ForEach(vm => vm.Serialize(file));

            segment.GetReserveProSerializers()
                .ToList()
                .ForEach(vm => vm.Serialize(file.GetSerializer(vm), file.IsLoading));

            file.WriteAll(stream);

            return stream;
        }

        /// <summary>
        /// The data is read first, then file loading is completed, and only then are labels
        /// refreshed, so the labels reflect the loaded state.
        /// </summary>
        private void LoadSegmentFile(Segment segment, Stream stream)
        {
            ObjectManager.CreateFileLoader().ReadSegment(stream, segment, this, false);
            segment.CompleteFileLoading();
            RefreshLabels();
        }

        /// <summary>
        /// Imports one segment definition as a new segment. Returns null when the segment cannot be
        /// added, and collects table errors into the caller's list.
        /// </summary>
        public Segment LoadFrom(IProjectDataReader reader, ISegmentDefinition sd, Solrotec.ReservePro.ObjectModel.Project rpProject, List<TableError> errors, bool copyFootnotes)
        {
            var segmentName = sd.Name;
            var suffix = 1;
            // Appends a numbered suffix until the name is unused. Each candidate is built from the
            // original name, so taken names "Auto" and "Auto (1)" lead to "Auto (2)", not "Auto
            // (1) (1)".
            while (SegmentNames.Contains(segmentName))
            {
                segmentName = sd.Name + " (" + suffix + ")";
                suffix++;
            }

            var segment = AddSegment(segmentName, sd.Description);
            if (segment != null)
            {
                var cellNotes = reader.GetCellNotes(sd);
                // Errors from importing the engine project are appended to the caller's list
                // rather than thrown.
                errors.AddRange(segment.ImportRpProjectFromAriusProject(rpProject, cellNotes, copyFootnotes));
                segment.UpdateExhibitViewState(sd.ExhibitViewState);
                var exhibits = reader.ReadProjectSegmentExhibits(sd.Uid);
                SetExhibitHistoricalFactors(exhibits, segment);
                reader.ReadSegmentData(sd, segment, this);
                // File loading is completed only after exhibits, historical factors and segment
                // data have all been read. The payment pattern, input sources and deterministic
                // refresh that follow operate on the loaded data.
                segment.CompleteFileLoading();
                segment.Model.SetPaymentPatternStructure(sd.NumberOfPeriodsForPaymentPatternExtrapolation, sd.AgeIncrement, true);
                var inputSources = sd.FD_InputSourceDictionary;
                segment.Model.LoadOrSaveInputSourceDictionary(true, ref inputSources);
                segment.RefreshDeterministic();
            }
            return segment;
        }
    }
}
