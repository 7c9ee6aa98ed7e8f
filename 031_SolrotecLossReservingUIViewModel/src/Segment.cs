/*
 * Holds the view-model side of one reserving segment. It wraps a ReservePro project and the
 * SegmentModel built over it, and forwards table, exhibit, chart, footnote and structure edits to
 * that model. Construction runs Initialize, which creates the method view models, the project
 * wrapper and the segment model, then subscribes to model header changes so the "Segment"
 * dimension follows Name. Plain settings are read and written in Serialize, while per-table
 * serializers are queued in _delayedSerializers and applied to the model only when
 * CompleteFileLoading runs. Import methods copy tables one by one from another ReservePro project
 * and collect TableError records instead of stopping at the first failure. Structure edits first
 * unlock all locked tables and clear weights inside the model's DelayedDispatcher scope.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Threading;
using ZentaBex.DesktopIntegration.Dtos;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Prirebex.ViewModel;
using Solrotec.Data.Interfaces;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Events;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Solrotec.LossReserving.UI.ViewModel.Serialization;
using Solrotec.ReservePro.ObjectModel;
using Solrotec.ReservePro.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Prism.Events;
using TableIdentifier = Solrotec.LossReserving.UI.ViewModel.ReservePro.TableIdentifier;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using CommonServiceLocator;
using ISegment = Belnevan.Client.Common.Interfaces.ISegment;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Templates;
using ZentaBex.DesktopIntegration.WebApi.Sdk;
using static Solrotec.LossReserving.UI.ViewModel.DataValidation;

namespace Solrotec.LossReserving.UI.ViewModel
{
    // RP 8 segments should be always have their UID set to Project.Tag StringGuid
    public class Segment : ViewModel, ISegment, ISpecialSerializer, IDisposable, ISupportNode, ISegmentDescriptor
    {
        #region Declarations

        /// <summary>
        /// Holds the model's HeaderUpdate subscription made in Initialize. Dispose releases it
        /// first, before the segment model it listens to is disposed.
        /// </summary>
        private System.Reactive.Disposables.CompositeDisposable _compositeDisposable = null;
        private int _id;
        /// <summary>
        /// Created by InitModels during construction. Almost every forwarding member dereferences
        /// it directly, so it is expected to be non-null from the end of Initialize until Dispose
        /// clears it.
        /// </summary>
        private ISegmentModel segmentModel;
        /// <summary>
        /// Table id to TOD measure name. Written by SetTodMeasureForTable, read by
        /// GetTodMeasureForTable, and saved under "TodMeasureAssociations" in Serialize. Lookups go
        /// through ReserverProIdComparer rather than plain integer equality.
        /// </summary>
        private Dictionary<int, string> _todMapRpidToMeasure = new Dictionary<int, string>(new ReserverProIdComparer());
        /// <summary>
        /// Serializers whose data must be pushed into the segment model after the whole file has
        /// been read. ExecuteDelayedSerializers sets this to null once it has run, and
        /// RegisterDelayedSerializer stops queueing from then on.
        /// </summary>
        private List<IDelayedSerializer> _delayedSerializers;
        private string _Name;
        private string _description;
        /// <summary>
        /// Wrapper around the RP project. InitRPObjects creates it, and many members reach the
        /// underlying project through its GetRPProject call.
        /// </summary>
        private Solrotec.LossReserving.UI.ViewModel.ReservePro.Project _rpProject;

        /// <summary>
        /// Per-exhibit chart options in the older storage format, filled from the
        /// "ExhibitGraphOptions" field on load. GetChartConfiguration moves an entry into the
        /// matching chart option store the first time that exhibit's chart is requested, then
        /// removes it from here.
        /// </summary>
        private Dictionary<int, IChartConfiguration> _exhibitGraphOptions = new Dictionary<int, IChartConfiguration>(new ReserverProIdComparer());
        /// <summary>
        /// Per-exhibit view state keyed by exhibit id. GetExhibitViewState adds a default entry on
        /// first request, and the whole map is saved as JSON in Serialize.
        /// </summary>
        private Dictionary<int, ExhibitViewState> _exhibitViewStates = new Dictionary<int, ExhibitViewState>(new ReserverProIdComparer());

        /// <summary>
        /// One chart option store per chart type. Keys are trimmed by GetChartOptionsStore and
        /// compared without regard to case, so "Vintage" and " vintage " share a store.
        /// </summary>
        private Dictionary<string, IChartOptionsStore> _chartOptionStores = new Dictionary<string, IChartOptionsStore>(StringComparer.OrdinalIgnoreCase);

        private static readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        /// <summary>
        /// Read by NumberOfPeriodsForPaymentPatternExtrapolation only while segmentModel is still
        /// null. Once the model exists, the getter reads the model instead.
        /// </summary>
        private int _numberOfExtrapolationPeriods = 1;
        /// <summary>
        /// Sets listed by ExternalFactorsLibraryAdapter. The adapter filters this live collection
        /// each time the model asks for series, so later additions and removals are seen.
        /// </summary>
        private readonly ObservableCollection<ExternalFactorsSet> _externalFactorsSets = new ObservableCollection<ExternalFactorsSet>();
        /// <summary>
        /// Ids of locked tables. The LockedTables setter pushes a replacement set into the segment
        /// model. LockTable and UnlockTable change this set in place.
        /// </summary>
        private HashSet<int> _lockedTables = new HashSet<int>();

        /// <summary>
        /// Maps each formula-driven ultimate export type to its summary report.
        /// GetSummaryReportSerializer casts the SummaryReport value to int and uses it as the
        /// report id, and GetSerializers enumerates the keys to build one serializer per report.
        /// </summary>
        private static Dictionary<eDataObjectType, SummaryReport> summaryReportMap = new Dictionary<eDataObjectType, SummaryReport>
        {
            { eDataObjectType.ReservePro_FDUltimate_ALAE, SummaryReport.ALAE },
            { eDataObjectType.ReservePro_FDUltimate_Claims, SummaryReport.Claims },
            { eDataObjectType.ReservePro_FDUltimate_Loss, SummaryReport.Loss },
            { eDataObjectType.ReservePro_FDUltimate_Premiums, SummaryReport.Premiums },
            { eDataObjectType.ReservePro_FDUltimate_S_and_S, SummaryReport.S_and_S }
        };
        #endregion Declarations

        #region Public Fields

        /// <summary>
        /// Export types that GetReserveProSerializers keeps when it filters the segment's
        /// serializers.
        /// </summary>
        public static readonly eDataObjectType[] GreenBoxTypes = { 
            eDataObjectType.ReservePro_FDUltimate_Loss,
            eDataObjectType.ReservePro_FDUltimate_ALAE,
            eDataObjectType.ReservePro_FDUltimate_Claims,
            eDataObjectType.ReservePro_FDUltimate_S_and_S,
            eDataObjectType.ReservePro_FDUltimate_Premiums,
            eDataObjectType.ReservePro_Exhibit,
            eDataObjectType.RpComparisonColumn,
            eDataObjectType.RpTrendIndex
        };

        #endregion Public Fields

        #region Constructor and Initialization Code

        /// <summary>
        /// Create a new segment.
        /// </summary>
        /// <param name="name">The segment's name</param>
        /// <param name="description">The segment's description</param>
        /// <param name="xProject">An RP project to use as the underlying service provider, or null if a new project should be created</param>
        public Segment(string name, string description, Solrotec.ReservePro.ObjectModel.Project xProject)
        {
            // All setup lives in Initialize. A null xProject gives the segment a fresh UID Guid;
            // otherwise the project's Tag becomes the UID.
            Initialize(name, description, xProject);
        }

        /// <summary>
        /// Stored only on the segment model, so it can be read or written only after Initialize has
        /// created that model. Serialize reads or writes it first.
        /// </summary>
        public int DisplayOrder
        {
            get
            {
                return segmentModel.DisplayOrder;
            }
            set
            {
                segmentModel.DisplayOrder = value;
            }
        }

        /// <summary>
        /// Order matters here. Name and Description are set before the model exists, so their
        /// setters only store the fields, and InitModels copies them into the new model. The header
        /// subscription needs segmentModel, so it comes after InitRPObjects.
        /// </summary>
        private void Initialize(string name, string description, Solrotec.ReservePro.ObjectModel.Project xProject)
        {
            // Id restarts at zero for every new segment. UID comes from xProject.Tag when a
            // project is given, and the explicit ISegmentDescriptor.Id parses that string with
            // Guid.Parse.
            Id = 0;
            Name = name;
            Description = description;
            //Only RP for Arius UDO segments have Tag i.e TagGUID values
            UID = (xProject == null ? Guid.NewGuid().ToString() : xProject.Tag);

            // Created before the method view models and the model, so any serializer registered
            // while loading has a list to join.
            _delayedSerializers = new List<IDelayedSerializer>();
            // Each method view model receives this segment, so they are built before the model
            // they may later use.
            Data = new Data(this);
            ODPBootstrap = new ODPBootstrap(this);
            HayneMLE = new HayneMLE(this);
            Mack = new Mack(this);
            GLM = new GLM(this);

            // An existing project brings its own extrapolation count. A new segment uses 1, set
            // through the property while segmentModel is still null, so only the field changes.
            if (xProject != null)
            {
                _numberOfExtrapolationPeriods = xProject.NumberOfExtrapolationPeriods;
            }
            else
            {
                NumberOfPeriodsForPaymentPatternExtrapolation = 1;
            }

            // Creates _rpProject and segmentModel. The subscription below dereferences
            // segmentModel, so this call must come first.
            InitRPObjects(xProject);
            // Model header changes are forwarded to PassHeaderUpdate until Dispose releases this
            // subscription.
            _compositeDisposable = new CompositeDisposable(segmentModel.HeaderUpdate.Subscribe(PassHeaderUpdate));

            // Starts empty. One of the InititalizeDimensionsValues overloads fills it once the
            // owning project's dimensions are known.
            DimensionInfo = new DimensionInfo();
        }

        /// <summary>
        /// Rebuilds DimensionInfo from the owning project's dimension list. Only the dimension
        /// named "Segment" gets a value, which is the segment Name; every other dimension is
        /// defined with an empty string. For dimensions ["Segment", "Region"] and Name "Auto", the
        /// result is Segment=Auto and Region="".
        /// </summary>
        public void InititalizeDimensionsValues()
        {
            DimensionInfo = new DimensionInfo();
            foreach (var segmentDimension in Owner.Dimensions)
            {
                if(segmentDimension == "Segment")
                {
                    DimensionInfo.Define(segmentDimension, Name);
                }
                else
                {
                    DimensionInfo.Define(segmentDimension, string.Empty);
                }
            }
        }

        /// <summary>
        /// Rebuilds DimensionInfo from a DTO. System entries are defined first, then user-defined
        /// ones, and any entry whose key is null, empty or whitespace is skipped.
        /// </summary>
        public void InititalizeDimensionsValues(DimensionValuesDto dimensionValuesDto)
        {
            DimensionInfo = new DimensionInfo();
            foreach (var systemDimension in dimensionValuesDto.System)
            {
                if (!string.IsNullOrWhiteSpace(systemDimension.Key))
                {
                    DimensionInfo.Define(systemDimension.Key, systemDimension.Value);
                }
            }
            // User-defined values are applied after system values. How a key present in both is
            // resolved depends on DimensionInfo.Define.
            foreach (var userDefinedDimension in dimensionValuesDto.UserDefined)
            {
                if (!string.IsNullOrWhiteSpace(userDefinedDimension.Key))
                {
                    DimensionInfo.Define(userDefinedDimension.Key, userDefinedDimension.Value);
                }
            }
        }

        /// <summary>
        /// Get all dimension values beside those used for MI
        /// </summary>
        /// <returns>Dimension Values Dto</returns>
        public DimensionValuesDto GetDimensionValues()
        {
            // Only dimensions listed by the owning project and already defined here are returned.
            // "Segment" goes into System and everything else into UserDefined. With project
            // dimensions ["Segment", "Region", "Line"] and only Segment and Region defined, System
            // gets Segment and UserDefined gets Region, and Line is left out.
            var dtoToReturn = new DimensionValuesDto();
            foreach (var segmentDimension in Owner.Dimensions)
            {
                if (DimensionInfo.ContainsKey(segmentDimension))
                {
                    string dimensionValue = DimensionInfo[segmentDimension];
                    if (segmentDimension == "Segment")
                    {
                        dtoToReturn.System.Add(segmentDimension, dimensionValue);
                    }
                    else
                    {
                        dtoToReturn.UserDefined.Add(segmentDimension, dimensionValue);
                    }
                }
            }
            return dtoToReturn;
        }

        public DimensionInfo DimensionInfo { get; set; }

        /// <summary>
        /// Keeps the "Segment" dimension equal to Name when the model reports a Name header change.
        /// Other property names are ignored, and nothing happens if the dimension was never
        /// defined.
        /// </summary>
        private void PassHeaderUpdate(string propertyName)
        {
            if (propertyName != "Name") return;
            if (!DimensionInfo.ContainsKey("Segment")) return;
            DimensionInfo["Segment"] = Name;
        }

        public Dictionary<int, ExhibitViewState> ExhibitViewStates
        {
            get
            {
                return _exhibitViewStates;
            }
            set
            {
                _exhibitViewStates = value;
            }
        }

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        // Notice that this does not fire the ExhibitChanged event for exhibits.
        internal void SetColumnData(ReservePro.Inputs rpid, double[] data)
        {
            // The enum value is used as the RP id of an input table in the catalog.
            var inputRef = LookupTable((int)rpid, DataObjectType.ReservePro_InputVM);
            // A non-zero result means the model routes this input to a summary report. The data
            // then goes into that report's manual override column rather than the input itself,
            // but only when the project has summary reports enabled.
            int summaryRptRpid = segmentModel.GetTargetSummaryReport(inputRef.CatalogRef);
            if (summaryRptRpid != 0 && Owner.SummaryReportsEnabled)
            {
                // The summary report's id is taken from the catalog entry looked up as a
                // formula-driven ultimate table.
                var table = segmentModel.GetReport(LookupTable(summaryRptRpid, DataObjectType.ReservePro_FDUltimate_Loss).Id);
                DataTableHelper.SetValues(table.AutoSelector.Override, data);
            }
            else
            {
                IInputDataModel rpInput = segmentModel.GetInput(inputRef.Id);
                // Otherwise the values replace the input's cumulative column.
                DataTableHelper.SetColumn(rpInput.Cumulative, data);
            }
        }

        /// <summary>
        /// Before the model exists the value lives only in the field. Afterwards it lives in the
        /// model's ExtendedPeriodCount, and the setter keeps both in step.
        /// </summary>
        public int NumberOfPeriodsForPaymentPatternExtrapolation
        {
            get => segmentModel != null ? segmentModel.ExtendedPeriodCount : _numberOfExtrapolationPeriods;
            set
            {
                _numberOfExtrapolationPeriods = value;
                if(segmentModel != null) segmentModel.ExtendedPeriodCount = value;
            }
        }

        /// <summary>
        /// Method form of the property setter. ImportRpProjectFromAriusProject uses it to take the
        /// count from the source project.
        /// </summary>
        public void SetNumberOfPeriodsForPaymentPatternExtrapolation(int number)
        {
            NumberOfPeriodsForPaymentPatternExtrapolation = number;
        }

        #endregion Constructor and Initialization Code

        #region Properties

        public Data Data { get; set; }

        public ExternalDataReference DataLink { get; set; }
        public StringRecordSet IncludedDataTypes { get; set; }

        public ODPBootstrap ODPBootstrap { get; set; }
        public HayneMLE HayneMLE { get; set; }
        public Mack Mack { get; set; }
        public GLM GLM { get; set; }

        ///// <summary>
        ///// Retrieve the name of the segment.
        ///// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                // The model is updated only when SetProperty reports a change, and only once the
                // model exists. Initialize relies on the null check when it sets Name before
                // InitModels.
                if (SetProperty(ref _Name, value, "Name"))
                    {
                        if (segmentModel != null)
                        {
                            segmentModel.Name = value;
                        }

                    }
            }
        }

        /// <summary>
        /// Every segment shares the one ObjectManager instance, and Owner is read from it on each
        /// access.
        /// </summary>
        private ObjectManager ObjectManager { get => ObjectManager.Instance; }

        /// <summary>
        /// Looked up on each access, so it follows whatever project the ObjectManager currently
        /// holds.
        /// </summary>
        public ProjectViewModel Owner { get => ObjectManager.ProjectModel; }

        /// <summary>
        ///Description
        /// </summary>
        public string Description
        {
            get { return _description; }
            set {
                if 
                    ( SetProperty(ref _description, value, "Description"))
                    {
                        if (segmentModel != null)
                        {
                            segmentModel.Description = value;
                        }
                   }
            }
        }

        /// <summary>
        /// Unique ID of segment in the project file.
        /// </summary>
        public string UID { get; set; }

        /// <summary>
        /// The segment as the calculated-segment dialog lists it: UID holds its Guid.
        /// </summary>
        Guid ISegmentDescriptor.Id => Guid.Parse(UID);

        /// <summary>
        /// Read-only access to the segment model. Replacing it is only possible through Initialize
        /// and Dispose.
        /// </summary>
        public ISegmentModel Model { get => segmentModel; }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Looks up an object registered in the ObjectManager under this segment's UID and the
        /// given export type.
        /// </summary>
        public VMBase FindObjectFromExportID(eDataObjectType type)
        {
            return ObjectManager.FindObjectFromExportId(UID, type);
        }

        /// <summary>
        /// Both Hoerl-curve and Cape Cod model option types resolve to the Cape Cod export object.
        /// Every other type yields null.
        /// </summary>
        public VMBase GetViewModelForConversion(eDataObjectType eType)
        {
            switch(eType)
            {
                case eDataObjectType.ODP_Bootstrap_Model_Options_Hoerl_Curve:
                case eDataObjectType.ODP_Bootstrap_Model_Options_Cape_Cod:
                    {
                        return(FindObjectFromExportID(eDataObjectType.ODP_Bootstrap_Model_Options_Cape_Cod));
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// Returns null for any type not in summaryReportMap, which lets FindSerializerFromExportId
        /// fall back to the ObjectManager lookup.
        /// </summary>
        private FormulaDrivenUltimateSerializer GetSummaryReportSerializer(eDataObjectType type)
        {
            if (!summaryReportMap.TryGetValue(type, out SummaryReport reportType))
            {
                return null;
            }
            return new FormulaDrivenUltimateSerializer(segmentModel.GetReport((int)reportType), type, this);
        }
				 
        /// <summary>
        /// Picks a serializer for an export type while a file is being read. Exhibit serializers
        /// register themselves once their data is loaded, through the ExhibitDataLoaded callback.
        /// Trend-index and comparison-column serializers are queued right away.
        /// </summary>
        public ISpecialSerializer FindSerializerFromExportId(eDataObjectType type)
        {
            switch (type)
            {
                case eDataObjectType.ReservePro_Exhibit:
                    return new ExhibitSerializer(this, ExhibitDataLoaded);
                case eDataObjectType.RpTrendIndex:
                    return CreateTrendIndexLoader();
                case eDataObjectType.RpComparisonColumn:
                    return GetComparisonColumnSerializer(null);
                default:
                    // Summary report serializers are queued for delayed apply.
                    // RegisterDelayedSerializer passes a null through unchanged, so any other type
                    // falls through to the ObjectManager's object for this UID.
                    return (RegisterDelayedSerializer(GetSummaryReportSerializer(type)) ?? (this.ObjectManager.FindObjectFromExportId(this.UID, type)));
            }
        }

        private ISpecialSerializer CreateTrendIndexLoader()
        {
            var ts = new TrendIndexSerializer(this);
            RegisterDelayedSerializer(ts);
            return ts;
        }

        /// <summary>
        /// Returns its argument so it can be used inline. Once ExecuteDelayedSerializers has nulled
        /// the list, the serializer is still returned but is no longer queued.
        /// </summary>
        private ISpecialSerializer RegisterDelayedSerializer(IDelayedSerializer serializer)
        {
            if (serializer != null)
            {
                _delayedSerializers?.Add(serializer);
            }
            return serializer;
        }

        /// <summary>
        /// Only serializers that also implement IDelayedSerializer are queued. For anything else
        /// the cast yields null and nothing is registered.
        /// </summary>
        public void AddTrendIndexSerializer(ISpecialSerializer trendIndexSerializer)
        {
            var ts = trendIndexSerializer as IDelayedSerializer;
            RegisterDelayedSerializer(ts);
        }

        /// <summary>
        /// Callback given to ExhibitSerializer. Queues the exhibit serializer once its data has
        /// been read.
        /// </summary>
        private void ExhibitDataLoaded(ExhibitSerializer s)
        {
            RegisterDelayedSerializer(s);
        }


        /// <summary>
        /// Builds the full set of serializers for saving. It starts with the ObjectManager objects
        /// for this UID in single-LOB scope.
        /// </summary>
        internal IEnumerable<ISpecialSerializer> GetSerializers()
        {
            IEnumerable<ISpecialSerializer> result = ObjectManager.GetObjects(ObjectManager.BehaviorScope.SINGLE_LOB, UID);
            if (Owner.SummaryReportsEnabled)
            {

                // With summary reports enabled, it appends one formula-driven ultimate serializer
                // per summaryReportMap key, exhibit serializers for loaded exhibits, and
                // trend-index and comparison-column serializers for loaded tables. Null entries
                // are then dropped, and that filter covers the whole concatenated sequence.
                result = result.Concat(
                    summaryReportMap.Keys.Select(GetSummaryReportSerializer))
                    .Concat(segmentModel.GetLoadedExhibits().Select(GetExhibitSerializer))
                    .Concat(GetTrendIndexTables().Select(GetTrendIndexSerializer))
                    .Concat(GetComparisonColumnTables().Select(GetComparisonColumnSerializer))
                    .Where(s => s != null);
            }

            return result;
        }
 
        private ISpecialSerializer GetExhibitSerializer(IExhibitModel exhibit)
        {
            // Ignore exhibits that do not have any sort of factors selected
            if (exhibit.Selected == null)
            {
                return null;
            }

            // A serializer with no load callback, filled from the exhibit's current state, so it
            // is used for writing and is not queued.
            var ex = new ExhibitSerializer(this, null);
            ex.LoadFrom(exhibit);
            return ex;
        }

        /// <summary>
        /// Keeps only serializers that expose an export id and whose id is one of GreenBoxTypes.
        /// </summary>
        internal IEnumerable<ISpecialSerializer> GetReserveProSerializers()
        {
            return GetSerializers().OfType<IDataObjectSerializer>().Where(s => GreenBoxTypes.Contains(s.GetObjectExportID()));
        }

        /// <summary>
        /// Trend-index serializers are built from every loaded adjustment table in the model.
        /// </summary>
        private IEnumerable<IAdjustmentModel> GetTrendIndexTables()
        {
            return segmentModel.GetLoadedTables<IAdjustmentModel>();
        }

        private ISpecialSerializer GetTrendIndexSerializer(IAdjustmentModel model)
        {
            return TrendIndexSerializer.Load(this, model);
        }

        /// <summary>
        /// Comparison-column serializers are built from every loaded method table in the model.
        /// </summary>
        private IEnumerable<IMethodModel> GetComparisonColumnTables()
        {
            return segmentModel.GetLoadedTables<IMethodModel>();
        }

        /// <summary>
        /// With a null model the serializer is created empty for loading and is queued for delayed
        /// apply. With a model it wraps existing data for saving and is not queued.
        /// </summary>
        private ISpecialSerializer GetComparisonColumnSerializer(IMethodModel model)
        {
            var sr = new ComparisonColumnSerializer(model, this);
            if (model == null)
            {
                RegisterDelayedSerializer(sr);
            }
            return sr;
        }

        /// <summary>
        /// Returns every ObjectManager object registered under this UID with the given export type.
        /// </summary>
        public virtual List<VMBase> FindObjectsFromExportID(eDataObjectType type)
        {
            return ObjectManager.FindObjectsFromExportId(UID, type);
        }

        /// <summary>
        /// Identifies the primary segmentation dimension associated for the overarching segments in the project. May be empty.
        /// </summary>
        public string BusinessUnit { get; set; }

        /// <summary>
        /// Identifies a secondary component for the overarching segment ID.
        /// </summary>
        
        public string Description2 { get; set; }

        /// <summary>
        /// Setting true copies the project's default model selections onto the ODP, Mack, Hayne MLE
        /// and GLM view models at once. Setting false leaves the current selections as they are.
        /// </summary>
        public bool UseDefaultModelSelections
        { 
            get { return _useDefaultModelSelections; }
            set
            {
                _useDefaultModelSelections = value;
                //added code below to initially set model selections with default setting below 
                if (this._useDefaultModelSelections == true)
                {
                    DefaultSegmentModelOptionsFromProjectSettings();
                }
            }
        }
        private bool _useDefaultModelSelections;

        /// <summary>
        /// The setter replaces the whole set and passes it to the model when one exists.
        /// </summary>
        public HashSet<int> LockedTables
        {
            get { return _lockedTables; }
            set
            {
                _lockedTables = value;
                segmentModel?.SetLockedTables(_lockedTables);
            }
        }

        #endregion

        #region Model Runner Methods

        /// <summary>
        /// On object creation, necessary to default the Settings to when a new segment is added.
        /// </summary>
        private void DefaultSegmentModelOptionsFromProjectSettings()
        {
            // Does nothing when the project has no settings. Otherwise each run-include and enable
            // flag is overwritten from the project's default selections.
            var projSettings = this.Owner.Settings;
            if (projSettings != null)
            {
                this.ODPBootstrap.ModelSelections.PaidCLEnable      = projSettings.DefaultModelSelections.ODP_PaidCLEnable;
                this.ODPBootstrap.ModelSelections.IncdCLEnable      = projSettings.DefaultModelSelections.ODP_IncdCLEnable;
                this.ODPBootstrap.ModelSelections.PaidBFEnable      = projSettings.DefaultModelSelections.ODP_PaidBFEnable;
                this.ODPBootstrap.ModelSelections.IncdBFEnable      = projSettings.DefaultModelSelections.ODP_IncdBFEnable;
                this.ODPBootstrap.ModelSelections.PaidCCEnable      = projSettings.DefaultModelSelections.ODP_PaidCCEnable;
                this.ODPBootstrap.ModelSelections.IncdCCEnable      = projSettings.DefaultModelSelections.ODP_IncdCCEnable;

                this.Mack.PaidUltimate.RunInclude                   = projSettings.DefaultModelSelections.Mack_PaidUltimate_RunInclude;
                this.Mack.PaidTimeHorizon.RunInclude = projSettings.DefaultModelSelections.Mack_PaidTimeHorizon_RunInclude;

                this.HayneMLE.BQ.Severity.RunInclude                = projSettings.DefaultModelSelections.HayneMLE_BQ_Severity_RunInclude;
                this.HayneMLE.BQ.Frequency.RunInclude               = projSettings.DefaultModelSelections.HayneMLE_BQ_Frequency_RunInclude;
                this.HayneMLE.CC.Severity.RunInclude                = projSettings.DefaultModelSelections.HayneMLE_CC_Severity_RunInclude;
                this.HayneMLE.CC.Frequency.RunInclude               = projSettings.DefaultModelSelections.HayneMLE_CC_Frequency_RunInclude;
                this.HayneMLE.CL.Severity.RunInclude                = projSettings.DefaultModelSelections.HayneMLE_CL_Severity_RunInclude;
                this.HayneMLE.CL.Frequency.RunInclude               = projSettings.DefaultModelSelections.HayneMLE_CL_Frequency_RunInclude;
                this.HayneMLE.HC.Severity.RunInclude                = projSettings.DefaultModelSelections.HayneMLE_HC_Severity_RunInclude;
                this.HayneMLE.HC.Frequency.RunInclude               = projSettings.DefaultModelSelections.HayneMLE_HC_Frequency_RunInclude;

                this.GLM.PaidUltimate.RunInclude                    = projSettings.DefaultModelSelections.GLM_PaidUltimate_RunInclude;
            }
        }

        /// <summary>
        /// This is the source of the methods that are run for segment optimization.
        /// Converts the current segment selections for a model/method into boolean name values, based on the name of the models.
        /// </summary>
        /// <returns></returns>
        public ModelExecutionTypes[] RequestedServicesForSegment()
        {
            // Builds the list in a fixed order: ODP paid then incurred, Hayne MLE pairs, Mack time
            // horizon then ultimate, then GLM. With only ODP PaidCLEnable and Mack PaidUltimate
            // selected, the result is [Paid_ODP_Chain_Ladder, MackBootstrap_Ultimate]. With
            // nothing selected it is an empty array.
            var model = new List<ModelExecutionTypes>();

            if (this.ODPBootstrap.ModelSelections.PaidCLEnable)     model.Add(ModelExecutionTypes.Paid_ODP_Chain_Ladder);
            if (this.ODPBootstrap.ModelSelections.PaidBFEnable)     model.Add(ModelExecutionTypes.Paid_ODP_BF);
            if (this.ODPBootstrap.ModelSelections.PaidCCEnable)     model.Add(ModelExecutionTypes.Paid_ODP_CAPE_COD);
            if (this.ODPBootstrap.ModelSelections.IncdCLEnable)     model.Add(ModelExecutionTypes.Incurred_ODP_ChainLadder);
            if (this.ODPBootstrap.ModelSelections.IncdBFEnable)     model.Add(ModelExecutionTypes.Incurred_ODP_BF);
            if (this.ODPBootstrap.ModelSelections.IncdCCEnable)     model.Add(ModelExecutionTypes.Incurred_ODP_Cape_Cod);

            if (this.HayneMLE.BQ.Severity.RunInclude)               model.Add(ModelExecutionTypes.HayneMLE_IncServerityBS);
            if (this.HayneMLE.BQ.Frequency.RunInclude)              model.Add(ModelExecutionTypes.HayneMLE_IncFrequencyBS);
            if (this.HayneMLE.CC.Severity.RunInclude)               model.Add(ModelExecutionTypes.HayneMLE_IncServerityCC);
            if (this.HayneMLE.CC.Frequency.RunInclude)              model.Add(ModelExecutionTypes.HayneMLE_IncFrequencyCC);
            if (this.HayneMLE.CL.Severity.RunInclude)               model.Add(ModelExecutionTypes.HayneMLE_IncServerityCL);
            if (this.HayneMLE.CL.Frequency.RunInclude)              model.Add(ModelExecutionTypes.HayneMLE_IncFrequencyCL);
            if (this.HayneMLE.HC.Severity.RunInclude)               model.Add(ModelExecutionTypes.HayneMLE_IncServerityHC);
            if (this.HayneMLE.HC.Frequency.RunInclude)              model.Add(ModelExecutionTypes.HayneMLE_IncFrequencyHC);

            if (this.Mack.PaidTimeHorizon.RunInclude)                model.Add(ModelExecutionTypes.MackBootstrap_TimeHorizon);
            if (this.Mack.PaidUltimate.RunInclude) model.Add(ModelExecutionTypes.MackBootstrap_Ultimate);

            if (this.GLM.PaidUltimate.RunInclude)                   model.Add(ModelExecutionTypes.GLM_Model_Assumptions);

            return model.ToArray();
        }

        /// <summary>
        /// Orders model to recalculate and notifies viewmodel.
        /// Errors are reported and result in false being returned.
        /// </summary>
        /// <returns></returns>
        public bool ReCalculate()
        {

            try
            {
                // The recalculation goes through the ObjectManager with the ALL scope and an empty
                // id, not with this segment's UID.
                return ObjectManager.ReCalculate(ObjectManager.BehaviorScope.ALL, "");
            }
            catch (Exception e)
            {
                ErrorHandler.Report("Unspecified exception recalculating segment " + Name, e);
            }
            return false;
        }
#endregion

        public override string ToString()
        {
            return Name;
        }

        public string Title
        {
            get
            {
                return Name;
            }
        }

        public Solrotec.LossReserving.UI.ViewModel.ReservePro.Project Project
        {
            get
            {
                return _rpProject;
            }
        }

        /// <summary>
        /// Conversion for data link in certain formats.
        /// </summary>
        internal string SerializedDataLink
        {
            // DataLink round-trips through Json.NET under the "DataLink" field. A value that fails
            // to deserialize is logged and the current DataLink is kept.
            get => JsonConvert.SerializeObject(DataLink);
            set
            {
                try
                {
                    DataLink = JsonConvert.DeserializeObject<ExternalDataReference>(value);
                }
                catch (Exception e)
                {
                    ErrorHandler.Log($"Cannot load DataLink: {e.Message}", nameof(SerializedDataLink));
                }
            }
        }

        internal string SerializedClasses
        {
            // Same pattern for IncludedDataTypes, saved under the "IncludedClasses" field. A
            // failed parse is logged and leaves the old value in place.
            get => JsonConvert.SerializeObject(IncludedDataTypes);
            set
            {
                try
                {
                    IncludedDataTypes = JsonConvert.DeserializeObject<StringRecordSet>(value);
                }
                catch(Exception e)
                {
                    ErrorHandler.Log($"Cannot load included classes: {e.Message}", nameof(SerializedClasses));
                }
            }
        }

        internal string SerializedTodMappings
        {
            // JSON form of the TOD measure map. A parse failure is logged and the existing map is
            // kept.
            get => JsonConvert.SerializeObject(_todMapRpidToMeasure);
            set
            {
                try
                {
                    _todMapRpidToMeasure = JsonConvert.DeserializeObject<Dictionary<int, string>>(value);
                }
                catch (Exception e)
                {
                    ErrorHandler.Log($"Cannot load TOD measure mappings for tables: {e.Message}", nameof(SerializedTodMappings));
                }
            }
        }

        /// <summary>
        /// Serialize objects that do not use the delayed serialization mechanism. Called by the OBJ serializer, when
        /// importing the project file, to hydrate Mack and HayneMLE objects
        /// </summary>
        /// <param name="file"></param>
        public void SerializeMacAndHayneMle(NovusFile file)
        {
            // Only reads. When the file is being saved this returns at once, because Serialize
            // writes Mack and HayneMLE itself.
            if (!file.IsLoading)
            {
                return;
            }

            Serializer s = file.GetSerializer(this);
            s.Serialize(() => this.Mack);
            s.Serialize(() => HayneMLE);
        }

        /// <summary>
        /// Saves generic segment settings.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="isLoading"></param>
        public void Serialize(Serializer s, bool isLoading)
        {
            // Each s.Serialize call names a member through a lambda, so the same call writes the
            // value when saving and assigns it when loading, as LoadString relies on. The field
            // names used here must stay the same for older files to load.
            s.Serialize(() => DisplayOrder);
            s.Serialize(() => Mack);
            s.Serialize(() => HayneMLE);
            s.Serialize(() => GLM);
            s.Serialize(() => BusinessUnit, nameof(BusinessUnit));
            s.Serialize(() => Description2, nameof(Description2));
            s.Serialize(() => UseDefaultModelSelections, nameof(UseDefaultModelSelections));
            s.Serialize(() => SerializedDataLink, nameof(DataLink));
            s.Serialize(() => SerializedClasses, "IncludedClasses");
            // Files written without this attribute load with the flag off. The backing field is
            // set directly, so the setter does not apply project defaults.
            if (isLoading)
            {
                if (!s.AttrExists(() => UseDefaultModelSelections, nameof(UseDefaultModelSelections)))
                {
                    _useDefaultModelSelections = false;
                }
            }
            // On save these locals carry the model's current payment-pattern shape. On load the
            // serializer overwrites them, and the pair is then applied to the model without the
            // refresh that SetPaymentPatternDevPrdLen requests.
            int extrapolationColumnCount = segmentModel.PaymentPatternNumExtrapolation;
            var increment = segmentModel.PaymentPatternAgeIncrement;

            s.Serialize(() => extrapolationColumnCount, "PaymentPatternNumExtrapolation");
            s.Serialize(() => increment, "PaymentPatternAgeIncrement");
            if(isLoading)
            {
                segmentModel.SetPaymentPatternStructure(extrapolationColumnCount, increment, false);
            }
            // The calculated-segment definition is stored as compact JSON under "Calculation".
            s.Serialize(() => SerializedCalculationDefinition, "Calculation");

            if (isLoading)
            {
                // Graph options and cell notes are stored as strings. The load side parses them
                // into stores and the model, and the save side asks each for its serialized text.
                LoadExhibitGraphOptions(LoadString(s, "ExhibitGraphOptions"));
                LoadCustomGraphOptions(LoadString(s,"ChartOptions"));
                LoadCellNotes(LoadString(s,"CellNotes"));
            }
            else
            {
                StoreString(s, "ExhibitGraphOptions", SaveExhibitGraphOptions());
                StoreString(s, "ChartOptions", SaveCustomGraphOptions());
                StoreString(s, "CellNotes", SaveCellNotes());
            }
            // View states and locked table ids are saved as JSON. On load the new locked set is
            // passed to the model, since reading the field alone does not reach it.
            s.SerializeJson(() => _exhibitViewStates, nameof(ExhibitViewState));
            s.SerializeJson(() => LockedTables, nameof(LockedTables));
            if(isLoading)
            {
                segmentModel.SetLockedTables(LockedTables);
            }

            // TOD measure associations are saved as JSON under "TodMeasureAssociations".
            s.SerializeJson(() => _todMapRpidToMeasure, "TodMeasureAssociations");
            if(isLoading)
            {
                // The older "FormulaDrivenAssociations" id-to-id map is only read, never written,
                // and is applied only when the file contains it.
                Dictionary<int, int> fdaAssocations = null;
                s.SerializeJson(() => fdaAssocations, "FormulaDrivenAssociations");
                if(fdaAssocations != null)
                {
                    segmentModel.SetInputSourceDictionary(fdaAssocations);
                }
            }
            // The newer association format. On save the model fills the local first and then the
            // serializer writes it. On load the serializer fills it first and then the model reads
            // it, so the newer map is applied after any older one.
            Dictionary<int, FormulaDrivenSourceSetting> fdaAssocations2 = null;
            if (!isLoading)
            {
                segmentModel.LoadOrSaveInputSourceDictionary(false, ref fdaAssocations2);
            }

            s.SerializeJson(() => fdaAssocations2, "FormulaDrivenAssociations2");
            if (isLoading)
            {
                segmentModel.LoadOrSaveInputSourceDictionary(true, ref fdaAssocations2);
            }
        }

        public void SerializeForDataOnly(Serializer s, bool isLoading)
        {
            // Data-only files carry just the GLM settings.
            s.Serialize(() => GLM);
        }

        #region Manage Serialization of User Settings

        /// <summary>
        /// Reads a string field through the same lambda-based call, with a local variable as the
        /// target. The result stays null if the serializer assigns nothing.
        /// </summary>
        private string LoadString(Serializer serializer, string fieldName)
        {
            string serialized = null;
            serializer.Serialize(() => serialized, fieldName);
            return serialized;
        }

        /// <summary>
        /// Writes a string field through a local variable so the serializer has a member expression
        /// to name.
        /// </summary>
        private void StoreString(Serializer serializer, string fieldName, string value)
        {
            string serialized = value;
            serializer.Serialize(() => serialized, fieldName);
        }

        #endregion


        /// <summary>
        /// Applies each queued serializer to the model in the order it was registered, then drops
        /// the list. A second call, or a call when nothing was queued, does nothing.
        /// </summary>
        private void ExecuteDelayedSerializers()
        {
            if (_delayedSerializers == null)
            {
                return;
            }

            foreach(var serializer in _delayedSerializers)
            {
                serializer.Apply(segmentModel);
            }

            _delayedSerializers = null;
        }

        /// <summary>
        /// Must be called after the file is fully read, because queued table data reaches the model
        /// only here.
        /// </summary>
        public void CompleteFileLoading()
        {
            ExecuteDelayedSerializers();
        }

        #region Serialization of CalculatedSegmentDefinition
        private string SerializedCalculationDefinition
        {
            get
            {
                // Returns null when there is no definition, because the null-conditional skips
                // ToString.
                var jo = CalculatedSegmentDefinitionSerializer.Serialize(CalculatedSegmentDefinition);
                return jo?.ToString(Newtonsoft.Json.Formatting.None);
            }
            set
            {
                // Catalog ids stored in the JSON are mapped back to catalog references through the
                // model. Ids the model does not know become null, because of the null-conditional.
                // A null or malformed string makes JObject.Parse throw.
                var def = CalculatedSegmentDefinitionSerializer.Deserialize(JObject.Parse(value),
                    (id) => segmentModel.GetReference(id)?.CatalogRef);
                CalculatedSegmentDefinition = def;
            }
        }
        #endregion // Serialization of CalculatedSegmentDefinition

        private void LoadExhibitGraphOptions(string serialized)
        {
            if (!string.IsNullOrWhiteSpace(serialized))
            {
                // A blank string leaves the existing legacy options unchanged.
                var reader = new JsonTextReader(new StringReader(serialized));
                // Json.NET returns a JObject for an object at the top level, which implements this
                // dictionary interface. Any other top-level JSON gives null through the as cast,
                // which the overload ignores.
                IDictionary<string, JToken> data = JsonSerializer.Create().Deserialize(reader) as IDictionary<string, JToken>;
                LoadExhibitGraphOptions(data);
            }
        }

        /// <summary>
        /// Load exhibit graph options from the given deserialized object.
        /// </summary>
        /// <param name="data"></param>
        internal void LoadExhibitGraphOptions(IDictionary<string, JToken> data)
        {
            // Each key is the exhibit id as text. int.Parse throws on a key that is not a whole
            // number.
            if (data != null)
            {
                foreach (var item in data)
                {
                    var id = int.Parse(item.Key);
                    // Entries without a SelectedSeries array, or with an empty one, get options
                    // with no selected series.
                    var selectedSeries = item.Value.SelectToken("SelectedSeries") as JArray;
                    IEnumerable<GraphSeriesEntry> list = null;
                    if (selectedSeries != null && selectedSeries.Count > 0)
                    { 
                        // If the object in first element has "Kind" property, new object model format is used; if not, it's the old one
                        if (selectedSeries[0].SelectToken("Kind") != null)
                        {                   
                            // The two stored shapes are told apart by a "Kind" property on the
                            // first element only. Each series reference is then wrapped in a
                            // GraphSeriesEntry.
                            list = selectedSeries.ToObject<List<GraphSeriesRef>>()
                                .Select(a => new GraphSeriesEntry {Reference = a});
                        }
                        else
                        {
                            list = selectedSeries.ToObject<List<GraphSeriesEntry>>();
                        }
                    }
                    // The project's chart palette is applied to each entry as it is loaded.
                    // Repeated ids overwrite earlier ones.
                    var gco = new GraphOptions(list ?? Enumerable.Empty<GraphSeriesEntry>()) {Palette = ProjectViewModel.ChartPalette};
                    _exhibitGraphOptions[id] = gco;
                }
            }
        }

        /// <summary>
        /// Saves serializable version of exhibit graph options.
        /// </summary>
        /// <returns></returns>
        internal string SaveExhibitGraphOptions()
        {
            var writer = new StringWriter();
            var jsonWriter = new Newtonsoft.Json.JsonTextWriter(writer);
            // Json.NET writes the integer keys as property-name strings, which is the form
            // LoadExhibitGraphOptions parses back with int.Parse.
            JsonSerializer.Create().Serialize(jsonWriter, _exhibitGraphOptions);
            jsonWriter.Flush();
            return writer.ToString();
        }

        /// <summary>
        /// Getter builds one JSON property per chart option store, keyed by chart type. Setter
        /// replaces all stores from such an object.
        /// </summary>
        internal JToken ChartOptionsSerializer
        {
            get
            {
                var token = new JObject();
                foreach (var store in _chartOptionStores)
                {
                    token.Add(store.Key, store.Value.ToJson());
                }

                return token;
            }
            set
            {
                // JObject.Load requires the token to be an object, otherwise it throws.
                using (var reader = new JTokenReader(value))
                {
                    LoadCustomGraphOptions(JObject.Load(reader));
                }
            }
        }

        /// <summary>
        /// Saves serializable version of custom graph options.
        /// </summary>
        /// <returns></returns>
        internal string SaveCustomGraphOptions()
        {
            // Serializes the getter's JObject to text, which is what the "ChartOptions" field
            // stores.
            var writer = new StringWriter();
            var jsonWriter = new JsonTextWriter(writer);
            JsonSerializer.Create().Serialize(jsonWriter, ChartOptionsSerializer);
            jsonWriter.Flush();
            return writer.ToString();
        }


        internal void LoadCustomGraphOptions(string serialized)
        {
            // A blank string returns before the stores are cleared, so any existing stores are
            // kept.
            if (string.IsNullOrWhiteSpace(serialized))
            {
                return;
            }

            // Invalid JSON makes JObject.Parse throw here.
            var deserialized = JObject.Parse(serialized);
            LoadCustomGraphOptions(deserialized);
        }

        /// <summary>
        /// Load custom graph options from the given deserialized object.
        /// </summary>
        /// <param name="chartOptions"></param>
        internal void LoadCustomGraphOptions(JObject chartOptions)
        {
            // Every existing store is discarded first, so chart types missing from chartOptions
            // end up with no store.
            _chartOptionStores.Clear();
            foreach (var chartType in chartOptions)
            {
                // GetChartOptionsStore recreates the store with its comparison provider before the
                // saved JSON is applied.
                GetChartOptionsStore(chartType.Key).FromJson(chartType.Value);
            }
        }

        /// <summary>
        /// Cell notes are serialized by the model. The null filter used on load means notes for
        /// every table are accepted.
        /// </summary>
        private string SaveCellNotes()
        {
            return segmentModel.SaveDeterministicCellNotes();
        }

        private void LoadCellNotes(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return;
            }

            segmentModel.LoadDeterministicCellNotes(json, null);
        }

        #region RP's Model
        /// <summary>
        /// Initialize objects dependant on Xengine Project
        /// </summary>
        private void InitRPObjects(Solrotec.ReservePro.ObjectModel.Project xProject)
        {
            // The wrapper receives the given project, which may be null.
            _rpProject = new Solrotec.LossReserving.UI.ViewModel.ReservePro.Project(this, xProject);
            // With no project given, the project the wrapper exposes through GetRPProject is used
            // to build the model.
            InitModels(xProject ?? _rpProject.GetRPProject());
        }

        /// <summary>
        /// Separate part that can be called later on for already created segments.
        /// </summary>
        private void InitModels(Solrotec.ReservePro.ObjectModel.Project xProject)
        {
            // Table data-status changes in the project are republished as a
            // ReserveProDataChangedEvent.
            xProject.DataStatusChanged.Subscribe(OnTableDataStatusChanged);
            // The adapter lets the model ask this segment for external factor series. Name and
            // Description were already set by Initialize, so they are copied in here.
            segmentModel = new SegmentModel(
                xProject,
                Owner,
                new ExternalFactorsLibraryAdapter(this))
                {
                    Name = Name,
                    Description = Description,
                };
            // The field initializer makes LockedTables a non-null empty set at this point.
            // Historical-factor interpolation is taken from the owning project.
            segmentModel.SetLockedTables(LockedTables);
            SetInterpolationForHistoricalFactors(Owner.InterpolationSelectionForHistoricals);
        }

        private void OnTableDataStatusChanged(RpDataStatus args)
        {
            try
            {
                // The event aggregator is resolved through the service locator on each call, and a
                // null event payload is published.
                IEventAggregator eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                if (eventAggregator != null)
                {
                    var dataChangedEvent = eventAggregator.GetEvent<ReserveProDataChangedEvent>();
                    if (dataChangedEvent != null)
                    {
                        // Any exception from the lookup or the publish is caught and not rethrown.
                        dataChangedEvent.Publish(null);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion // RP's Model

        #region VM Interface

        // Notice that the VM always uses RP Ids, but code that refers directly to the segment model (such as serialization) must use catalog ids.

        public bool HasSelections()
        {
            // Consults ODP bootstrap selections, Hayne MLE and Mack only.
            return ODPBootstrap.ModelSelections.HasSelections ||
                HayneMLE.HasSelections() ||
                Mack.HasSelections();
        }

        /// <summary>
        /// Return the input with the given RP id. This must be an inline input; UDOs will not be returned.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IInputModel GetInputModel(int id)
        {
            // Ids here are RP ids. The model resolves them to the input.
            return segmentModel.GetInput(id);
        }
        public void RemoveFromInputsCache(int rpid)
        {
            segmentModel.RemoveFromInputsCache(rpid);
        }
        // Used as part of the Share/PasteFromClipboard functionality.
        public void CreateAndInitializeFormulaDrivenAssumption(int id)
        {
            // Prepares a comparison-column model for the given id in the segment model.
            segmentModel.InitializeComparisonColumnModel(id);
        }

        /// <summary>
        /// Returns a parked input model or, if no such model exists, a UDO model. This method never returns null.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IInputModel GetInputOrUltimate(int id)
        {
            IInputModel inputModel = GetInputModel(id);
            var summaryReport = segmentModel.GetSummaryReportForInput(id);
            // When the input has no summary report, or the report has no auto-selector, the plain
            // input is returned.
            if (summaryReport?.AutoSelector == null)
            {
                return inputModel;
            }

            // Otherwise the summary report's manual override column is wrapped so callers can
            // treat it as an input, keeping the input's catalog reference.
            return new MethodColumnToInputAdapter(summaryReport, summaryReport.AutoSelector.Override, null, null, inputModel.CatalogRef);
        }

        /// <summary>
        /// Return the scalar with the given id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IScalarModel GetScalarModel(int id)
        {
            return segmentModel.GetScalar(id);
        }

        /// <summary>
        /// Return the method with the given id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IMethodModel GetMethodModel(int id)
        {
            return segmentModel.GetMethod(id);
        }

        /// <summary>
        /// Return the report with the given id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IMethodModel GetReportModel(int id)
        {
            return segmentModel.GetReport(id);
        }

        /// <summary>
        /// Return the exhibit with the given id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IExhibitModel GetExhibitModel(int id)
        {
            return segmentModel.GetExhibit(id);
        }

        /// <summary>
        /// Lazily creates a default view state the first time an exhibit is asked for and stores
        /// it, so later calls and Serialize see the same instance.
        /// </summary>
        public ExhibitViewState GetExhibitViewState(int id)
        {
            bool addViewState = false;

            ExhibitViewState exhibitState;
            if (!_exhibitViewStates.TryGetValue(id, out exhibitState))
            {
                exhibitState = new ExhibitViewState();
                addViewState = true;
            }

            // If we did not have a view state for this exhibit, save it now.
            if (addViewState)
            {
                _exhibitViewStates.Add(id, exhibitState);
            }

            return exhibitState;
        }

        /// <summary>
        /// Replaces or adds one view state per entry. Exhibits not in newState keep their current
        /// state, and a null argument does nothing.
        /// </summary>
        public void UpdateExhibitViewState(IEnumerable<KeyValuePair<int, ExhibitViewState>> newState)
        {
            if (newState == null)
            {
                return;
            }

            foreach (var item in newState)
            {
                _exhibitViewStates[item.Key] = item.Value;
            }
        }
        /// <summary>
        /// Lookup the catalog id for a given calculated segment token. The token must not be an input source (i.e., not a rpid < 1000).
        /// </summary>
        /// <param name="ft"></param>
        /// <returns></returns>
        public CatalogItem LookupTable(FormulaToken ft)
        {
            // Tokens without a reference id resolve to null. Otherwise the id is looked up as a
            // source table in the RP project.
            if (!ft.RefId.HasValue)
            {
                return null;
            }
            return Project.GetRPProject().GetSourceTable(ft.RefId.Value);
        }

        /// <summary>
        /// Resolves an id through the owning project's catalog. DataObjectType.Any is passed when
        /// no type is given.
        /// </summary>
        public CatalogItem LookupTable(int id, DataObjectType tableType = DataObjectType.Any)
        {
            return Owner.ObjectDefinitionManager.GetCatalogEntry(id, tableType);
        }

        #endregion

        #region External Factors Members

        public ObservableCollection<ExternalFactorsSet> ExternalFactorsSets
        {
            get
            {
                return _externalFactorsSets;
            }
        }

        /// <summary>
        /// Gives the model a series library backed by this segment's external factors sets.
        /// </summary>
        class ExternalFactorsLibraryAdapter : Prirebex.Model.Interface.ISeriesLibrary
        {
            private readonly Solrotec.LossReserving.UI.ViewModel.Segment _owner;

            public ExternalFactorsLibraryAdapter(Segment owner)
            {
                this._owner = owner;
            }
            public IEnumerable<ISeriesModel> GetSeries(CatalogItemReference catalogRef)
            {
                // A set matches when it is valid and its ExhibitName equals the table's short
                // name, ignoring case. The Where is lazy, so it reads the collection each time the
                // result is enumerated.
                return _owner.ExternalFactorsSets.Where(f => f.IsValid && string.Equals(f.ExhibitName, catalogRef.ShortName, StringComparison.InvariantCultureIgnoreCase));
            }
        }

        /// <summary>
        /// Keeps, in their original order, only the sets that belong to other libraries.
        /// </summary>
        public void RemoveExternalFactorsSets(Guid libraryId)
        {
            var setsToKeep = new List<ExternalFactorsSet>();
            foreach (var set in ExternalFactorsSets)
            {
                if (set.ExternalFactorsLibrary.Id != libraryId)
                {
                    setsToKeep.Add(set);
                }
            }

            // The collection is cleared and refilled rather than edited in place, so observers
            // receive a reset followed by one add per kept set.
            ExternalFactorsSets.Clear();
            foreach (var set in setsToKeep)
            {
                ExternalFactorsSets.Add(set);
            }
        }
#endregion 

        /// <summary>
        /// Indicates that the segment was loaded from the xEngine database.
        /// </summary>
        public bool IsLoadedFromServer => DataLink != null && !string.IsNullOrWhiteSpace(DataLink.QueryRef);

        /// <summary>
        /// IsLoadedFromServer is computed from DataLink, and nothing else raises its change
        /// notification. Callers invoke this after changing DataLink.
        /// </summary>
        public void OnDataLinkUpdated()
        {
            OnPropertyChanged(nameof(IsLoadedFromServer));
        }

        /// <summary>
        /// Data types are available only for segments linked to a server query.
        /// </summary>
        public bool HasDataTypes => IsLoadedFromServer;

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Forwards to the model, which stores its current selected and interpolated factors.
        /// </summary>
        public void SaveExhibitSelectedAndInterpolatedDevelopmentFactors()
        {
            segmentModel.SaveCurrentFactors();
        }

        public IEnumerable<Tuple<string, HistoricalFactor>> GetAllFactors()
        {
            return segmentModel.GetCurrentFactors();
        }

        /// <summary>
        /// Merges this segment's historical factors into a shared two-level dictionary. The outer
        /// key is the scale, made of first period and development length, and the inner key is
        /// valuation date and type. Only missing entries are added; existing libraries are left
        /// untouched, so segments sharing a scale and date share one library entry.
        /// </summary>
        public void UpdateHistoricalFactorsDictionary(Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> hflDictionary)
        { 
            foreach (var f in segmentModel.GetHistoricalFactors(null))
            {
                // The scale key uses only first period and development length, so factor sets that
                // differ in period count share an outer entry.
                var hfs = new HistoricalFactorScale
                {
                    FirstPeriod = f.Item2.FirstPeriod,
                    LengthOfDevelopmentPeriod = f.Item2.LengthOfDevelopmentPeriod
                };
                if (!hflDictionary.TryGetValue(hfs, out var rpHistoricalFactorsVmDictionary))
                {
                    rpHistoricalFactorsVmDictionary = new Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>();
                    hflDictionary.Add(hfs, rpHistoricalFactorsVmDictionary);
                }
                var vmFactorsTuple = Tuple.Create(f.Item2.ValuationDate, f.Item2.Type);
                if (!rpHistoricalFactorsVmDictionary.TryGetValue(vmFactorsTuple, out HistoricalFactorsLibrary vmFactorsLibrary))
                {
                    // The library name comes from the owning project when it has one for this
                    // scale, date and type.
                    string libraryName = Owner.GetHistoricalFactorsLibraryName(hfs, f.Item2.ValuationDate, f.Item2.Type);
                    if (string.IsNullOrWhiteSpace(libraryName))
                    {
                        // Fallback name. In a .NET custom format the "/" is the current culture's
                        // date separator, so the text depends on culture.
                        libraryName = $"Selections at {f.Item2.ValuationDate:M/dd/yyyy}";
                    }
                    // The new library records the period shape and valuation date of the first
                    // factor set seen for this key.
                    vmFactorsLibrary = new HistoricalFactorsLibrary
                    {
                        Display = true,
                        Name = libraryName,
                        FirstPeriod = f.Item2.FirstPeriod,
                        NumberOfPeriods = f.Item2.NumberOfDevelopmentPeriods,
                        PeriodName = DevelopmentPeriodHelper.GetFixedDevelopmentPeriodLengthAsString(f.Item2.LengthOfDevelopmentPeriod),
                        SdfType = HistoricalFactorsLibrary.SdfTypeOf(f.Item2.Type),
                        ValuationDate = f.Item2.ValuationDate,
                        Comments = string.Empty
                    };
                    rpHistoricalFactorsVmDictionary.Add(vmFactorsTuple, vmFactorsLibrary);
                }
            }
        }

        /// <summary>
        /// The library's Matches filter decides which historical factors the model deletes.
        /// </summary>
        public void DeleteHistoricalFactorsLibrary(HistoricalFactorsLibrary hfl)
        {
            segmentModel.DeleteHistoricalFactors(hfl.Matches);
        }

        /// <summary>
        /// Appends one view model per matching factor set to the caller's list. The library's
        /// IsValid flag and this segment's Name are copied into each.
        /// </summary>
        public void GetHistoricalFactors(HistoricalFactorScale hfs, HistoricalFactorsLibrary hfl, List<HistoricalFactorsVM> factors)
        {
            factors.AddRange(segmentModel.GetHistoricalFactors(hfl.Matches).Select(
                hf => new HistoricalFactorsVM(hfl.IsValid, Name, hf.Item1, hf.Item2.NumberOfDevelopmentPeriods, hf.Item2.LengthOfDevelopmentPeriod, hf.Item2.FirstPeriod)));
        }
        /// <summary>
        /// A null filter returns every historical factor set in the model.
        /// </summary>
        public IEnumerable<Tuple<string, HistoricalFactor>> GetHistoricalFactorsWithData()
        {
            return segmentModel.GetHistoricalFactors(null);
        }
        /// <summary>
        /// Walks every exhibit leaf in the owning project's catalog. When source is null this
        /// segment's own RP project is used.
        /// </summary>
        public void GetHistoricalFactorsFromXEngine(Solrotec.ReservePro.ObjectModel.Project source, IDictionary<int, DateTime> historyMap)
        {
            foreach (var exhibit in Owner.ObjectDefinitionManager.GetCatalogRoot().TraverseLeafs().Where(ci => ci.DataObjectType == DataObjectType.ReservePro_Exhibit))
            {
                GetExhibitHistoricalSelectedFactorsFromXEngine(exhibit, historyMap, source ?? Project.GetRPProject());
            }
        }
        public void GetExhibitHistoricalSelectedFactorsFromXEngine(CatalogItem exhibit, IDictionary<int, DateTime> hsflvdList, Solrotec.ReservePro.ObjectModel.Project source)
        {
            // Graph ids are skipped.
            if (Solrotec.ReservePro.Services.XEngine.IsIDForGraph(exhibit.Id))
                return;

            var HistoricalFactorsList = new List<Belnevan.Client.Common.ExhibitHistoricalFactors>();

            // The source fills the list. An exhibit with no historical factors leaves the
            // segment's exhibit unchanged.
            source.GetExhibitHistoricalSelectedFactors(exhibit.Id, HistoricalFactorsList);

            if (HistoricalFactorsList.Count == 0)
                return;
            
            // Initializes the exhibit with a config in which only the historical factors argument
            // is set.
            this.segmentModel.InitializeExhibit(exhibit.Id,
                new ExhibitConfig(null, null, null, null, ConvertFactors(hsflvdList, HistoricalFactorsList), null));
        }

        /// <summary>
        /// A lazy iterator, so the conversion runs when InitializeExhibit enumerates it. An index
        /// missing from the map gives default(DateTime) as the valuation date, because TryGetValue
        /// sets its out value to the default.
        /// </summary>
        private IEnumerable<HistoricalFactor> ConvertFactors(IDictionary<int, DateTime> hsflvdList, List<Belnevan.Client.Common.ExhibitHistoricalFactors> factors)
        {
            foreach (var f in factors)
            {
                hsflvdList.TryGetValue(f.Index, out DateTime date);
                // Factor values are copied into a new nullable array, one slot per source factor.
                var factorValues = new double?[f.Factors.Count];
                for (int i = 0; i < f.Factors.Count; i++)
                    factorValues[i] = f.Factors[i];
                // Every converted set is tagged as plain factors with an "Accident Period"
                // exposure type.
                yield return new HistoricalFactor
                {
                    Type = HistoricalFactorsType.Factors,
                    ValuationDate = date,
                    NumberOfDevelopmentPeriods = f.NumberOfDevelopmentPeriods,
                    NumberOfExposurePeriods = f.NumberOfExposurePeriods,
                    LengthOfDevelopmentPeriod = f.LengthOfDevelopmentPeriod,
                    LengthOfExposurePeriod = f.LengthOfExposurePeriod,
                    ExposureType = "Accident Period",
                    FirstPeriod = f.FirstPeriod,
                    Factors = factorValues
                };
            }
        }
#region RP Methods
        /// <summary>
        /// Import a set of data tables from an RP 8 project file. Import will not succeed if one or more tables
        /// are missing from this segment.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="layer"></param>
        /// <param name="historyMap"></param>
        /// <param name="copyFootnotes"></param>
        /// <returns>A list of problems that were encountered. The list will be empty if the import succeeded with no problems.</returns>
        public IList<TableError> ImportReservePro(string fileName, string layer, IDictionary<int, DateTime> historyMap, bool copyFootnotes = true)
        {
            // Errors are collected per table, so a failing table does not stop the import of the
            // others.
            var errors = new List<TableError>();
            var rpProject = Project.GetRPProject();
            // The source project is disposed once copying and historical factor loading are done.
            using( var src = Solrotec.ReservePro.ObjectModel.Project.LoadFile(fileName, layer))
            {
                // The segment's description is replaced by the source's description, which also
                // reaches the model through the Description setter.
                Description = src.GetDescription();
                CopyTables(src, rpProject, errors, copyFootnotes);
                // Historical factors are read only when a history map is given and the source has
                // libraries.
                if (historyMap != null && src.HasHistoricalSelectedFactordsLibraries())
                    GetHistoricalFactorsFromXEngine(src, historyMap);
            }
            return errors;
        }

        /// <summary>
        /// Copies every catalog leaf of src into dest and returns the ids whose copy action
        /// reported success. Problems are turned into TableError entries in errors.
        /// </summary>
        private HashSet<int> CopyTables(Solrotec.ReservePro.ObjectModel.Project src, Solrotec.ReservePro.ObjectModel.Project dest, List<TableError> errors, bool copyFootnotes)
        { 

            var details = new List<TableErrorDetail>();
            var ids = src.GetCatalog().TraverseLeafs().ToList();
            // Catalog entry 803 is always added to the list of ids. When XEngine's catalog lacks
            // it, a new scale catalog item is used.
            ids.Add(XEngine.GetCatalogEntry(803, DataObjectType.ReservePro_Scale) ??
                                             new CatalogItem(803, "Scale factor", DataObjectType.ReservePro_Scale, null));
            // Input ids whose values have already been written into summary report overrides.
            // Their plain input copy is skipped later.
            var ultimatesCopied = new HashSet<int>(new ReserverProIdComparer());

            var actuallyCopied = new HashSet<int>(new ReserverProIdComparer());
            // Summary reports are handled before the per-table loop. Report options are copied,
            // and each report's target input values go into its manual override column.
            foreach (var report in segmentModel.GetSummaryReports())
            {
                int reportRpid = report.CatalogRef.RPID;
                dest.SetSummaryReportOptions(reportRpid, src.GetSummaryReportOptions(reportRpid));
                ultimatesCopied.Add(CopyManualSelections(src, report.AutoSelector));
            }
            // Tables are processed in DataObjectType enum order.
            foreach( var ci in ids.OrderBy(a => a.DataObjectType) )
            {
                try
                {
                    // The details list is reused for each table, so it is emptied here and copied
                    // with ToArray before it goes into errors.
                    details.Clear();
                    bool copied = false;
                    switch ( ci.DataObjectType )
                    {
                        case DataObjectType.ReservePro_Scale:
                            copied =
                                 CopyTableAdapter(ci, src.GetScalar(ci), dest.GetScalar(ci),
                                     CopyInputAdapter, details, false);
                            break;
                        case DataObjectType.ReservePro_InputVM:
                            {
                                var input = src.GetInput(ci);
                                var destInput = dest.GetInput(ci);
                                // For inputs already copied into a summary override, a null copy
                                // action is passed. CopyTableAdapter then copies only the
                                // footnote, reports false, and the id stays out of the returned
                                // set.
                                copied =
                                     CopyTableAdapter(ci, input, destInput,
                                         ultimatesCopied.Contains(ci.Id)
                                             ? null
                                             : (Func<IInputAdapter, IInputAdapter, IList<TableErrorDetail>, bool>)CopyInputAdapter, details, copyFootnotes);
                                // Legacy cell notes are loaded from the source input whether or
                                // not values were copied. They are skipped only when
                                // CopyTableAdapter threw.
                                segmentModel.GetInput(ci.Id).LoadLegacyCellNotes(input);
                            }
                            break;
                        case DataObjectType.ReservePro_Exhibit:
                            {
                                var ex = src.GetExhibit(ci);
                                copied =
                                     CopyTableAdapter(ci, ex, dest.GetExhibit(ci),
                                         (CopyExhibit), details, copyFootnotes);
                                segmentModel.GetExhibit(ci.Id).LoadLegacyCellNotes(ex);
                            }
                            break;
                        case DataObjectType.ReservePro_Method:
                            copied =
                                 CopyTableAdapter(ci, src.GetMethod(ci), dest.GetMethod(ci), CopyMethod, details, copyFootnotes);
                            break;
                        case DataObjectType.ReservePro_FDUltimate_Loss:
                            copied =
                                 CopyTableAdapter(ci, src.GetReport(ci),
                                     dest.GetReport(ci), CopyReport, details, copyFootnotes);
                            // Report cell notes are loaded after the report copy. CopyReport
                            // itself reports nothing copied.
                            segmentModel.GetReport(ci.Id).LoadLegacyCellNotes();
                            break;
                    }
                    if (copied)
                    {
                        actuallyCopied.Add(ci.Id);
                    }
                }
                catch (ArgumentException e)
                {
                    // ArgumentException marks data loss for this table only. CopyTableAdapter
                    // throws it when the destination table is missing, and CopyInputAdapter throws
                    // it when the table types differ.
                    details.Add(new TableErrorDetail
                    {
                        Severity = TableErrorSeverity.DataLoss,
                        Message = e.Message
                    });

                }
                catch (Exception e)
                {
                    // Any other exception is fatal for this table and is also logged. An example
                    // is the InvalidOperationException thrown for a missing source table or a
                    // destination too small to resize.
                    details.Add(new TableErrorDetail
                    {
                        Severity = TableErrorSeverity.Fatal,
                        Message = "Unexpected error: "+e.Message
                    });
                    ErrorHandler.Log("Error loading data from RP5 file", e, nameof(CopyTables));
                }
                // One TableError is produced per table that has at least one detail, including
                // warnings such as a different table name.
                if (details.Count > 0)
                {
                    errors.Add(new TableError
                    {
                        Original = ci,
                        Details = details.ToArray()
                    });
                }
            }
            return actuallyCopied;
        }

        /// <summary>
        /// Copies manual selections from other projects to methods.
        /// </summary>
        /// <param name="src"></param>
        /// <param name="autoSelector"></param>
        /// <returns></returns>
        private int CopyManualSelections(Solrotec.ReservePro.ObjectModel.Project src, IAutoSelector autoSelector)
        {
            // The override column receives the first column of the report's target input in the
            // source project, one value per override row. The input's RP id is returned so
            // CopyTables can skip that input later.
            int input = autoSelector.TargetCatalogRef.RPID;
            var inputSegment = src.GetInput(input);

            for (int i = 0; i < autoSelector.Override.GetCount(); i++)
            {
                autoSelector.Override.SetValue(i, inputSegment.GetValue(i, 0));
            }

            return input;
        }

        /// <summary>
        /// Import a set of data tables and cell notes from an R' project file. Import will not succeed if one or more tables
        /// are missing from this segment.
        /// </summary>
        /// <param name="rpProject"></param>
        /// <param name="cellNotes"></param>
        /// <param name="copyFootnotes"></param>
        /// <returns>A list of problems that were encountered. The list will be empty if the import succeeded with no problems.</returns>
        public IList<TableError> ImportRpProjectFromAriusProject(Solrotec.ReservePro.ObjectModel.Project rpProject, string cellNotes, bool copyFootnotes = true)
        {
            var errors = new List<TableError>();
            var destProject = Project.GetRPProject();

            // The extrapolation count is taken from the source before tables are copied.
            SetNumberOfPeriodsForPaymentPatternExtrapolation(rpProject.NumberOfExtrapolationPeriods);
            HashSet<int> copied = CopyTables(rpProject, destProject, errors, copyFootnotes);
            if (cellNotes != null)
            {
                // Cell notes are accepted only for tables whose values were actually copied.
                segmentModel.LoadDeterministicCellNotes(cellNotes, id => copied.Contains(id));
            }

            return errors;
        }

        /// <summary>
        /// Runs copyAction, then copies the footnote when asked. src null throws
        /// InvalidOperationException, which CopyTables treats as fatal. dst null throws
        /// ArgumentException, which CopyTables treats as data loss.
        /// </summary>
        protected virtual bool CopyTableAdapter<T>(CatalogItem ci, T src, T dst, Func<T, T, IList<TableErrorDetail>, bool> copyAction, IList<TableErrorDetail> errors, bool copyFootnotes = true) where T : class, ITableAdapter
        {
            if (src == null)
                throw new InvalidOperationException("Cannot open source table");
            if (dst == null)
                throw new ArgumentException("Could not copy data because the table does not exist in this project");
            // Stays null when there is no copy action or when the action throws. The finally block
            // and the return value treat null differently.
            bool? copied = null;
            try
            {
                if (copyAction != null)
                {
                    copied = copyAction(src, dst, errors);
                }

                if (copyFootnotes)
                {
                    // A blank source footnote is filled from the project's imported global
                    // footnotes for this table id. This changes the source adapter.
                    if (string.IsNullOrWhiteSpace(src.Footnote)
                        && Owner.ImportedAriusSourceFileGlobalFootnotesDictionary != null
                        && Owner.ImportedAriusSourceFileGlobalFootnotesDictionary.Keys.Contains(ci.Id))
                    {
                        src.Footnote = Owner.ImportedAriusSourceFileGlobalFootnotesDictionary[ci.Id];
                    }

                    // If the footnote is already marked as applying to this segment only, it is
                    // just copied. Otherwise the project applies it to this segment before it is
                    // copied.
                    var tbl = new TableIdentifier(ci.DataObjectType, ci.Id);
                    // This flag is temporarily needed to set this segment's footnote as project's global footnote if there is no global footnote yet
                    if(Owner.FootnoteIsAppliedToCurrentSegmentOnly(tbl))
                    {
                        dst.Footnote = src.Footnote;

                    }
                    else
                    {
                        Owner.ApplyFootnoteToCurrentSegment(this, tbl, src.Footnote);
                        dst.Footnote = src.Footnote;
                    }                                        
                }                
            }
            finally
            {
                // Null counts as true here, so the name check also runs when no action was given
                // or when the action threw. In the throwing case the warning is added before the
                // exception reaches CopyTables.
                if (copied.GetValueOrDefault(true))
                {
                    // Name or short name that differ, ignoring case under the current culture, add
                    // a warning naming the destination table. The copy still counts.
                    if (!string.Equals(src.CatalogRef.Name, dst.CatalogRef.Name, StringComparison.CurrentCultureIgnoreCase)
                        || !string.Equals(src.CatalogRef.ShortName, dst.CatalogRef.ShortName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        errors.Add(new TableErrorDetail
                        {
                            Severity = TableErrorSeverity.Warning,
                            Message = $"Different table name: \"{GetFullName(dst)}\""
                        });
                    }
                }
            }

            // Null becomes false, so a table with only footnotes copied is not reported as copied.
            return copied.GetValueOrDefault();
        }

        /// <summary>
        /// Returns "Name|ShortName" when the short name is non-blank and differs from Name ignoring
        /// case, and just Name otherwise.
        /// </summary>
        private string GetFullName(ITableAdapter tbl)
        {
            if(!string.IsNullOrWhiteSpace(tbl.CatalogRef.ShortName) && !string.Equals(tbl.CatalogRef.ShortName, tbl.CatalogRef.Name, StringComparison.OrdinalIgnoreCase))
            {
                return tbl.CatalogRef.Name + "|" + tbl.CatalogRef.ShortName;
            }
            return tbl.CatalogRef.Name;
        }

        private bool CopyInputAdapter(IInputAdapter src, IInputAdapter dst, IList<TableErrorDetail> errors)
        {
            // && binds tighter than ||. Absent sources are skipped, and insufficient-data sources
            // are skipped unless they are historical arrays. Returning false leaves the table out
            // of the copied set without an error.
            if (src.Status == DataObjectStatus.Absent || src.Status == DataObjectStatus.InsufficientData && !src.IsHistoricalArray)
            {
                return false;
            }
            if (src.CatalogRef.ObjectType != dst.CatalogRef.ObjectType)
            {
                throw new ArgumentException($"Could not copy data from a {src.CatalogRef.ShortName} into a {dst.CatalogRef.ShortName}");
            }
            try
            {
                // BeginUpdate and EndUpdate bracket the copy, and the finally block closes the
                // update even when resizing or a SetValue throws.
                dst.BeginUpdate();
                if (src.IsResizable)
                {
                    // Resizing is asked for only when the source is resizable and larger in either
                    // dimension. For a 10 x 10 source and an 8 x 12 destination, the destination
                    // is resized to 10 x 10.
                    if (src.ExposureCount > dst.ExposureCount ||
                        src.DevelopmentCount > dst.DevelopmentCount)
                    {
                        if (!dst.IsResizable)
                        {
                            throw new InvalidOperationException(
                                "The table in the project is smaller than in RP5 file and is not resizable");
                        }
                        dst.Resize(src.ExposureCount, src.DevelopmentCount);
                    }
                }

                // Only the source's exposure by development extent is written. Destination cells
                // outside it keep their values.
                for (int e = 0; e < src.ExposureCount; e++)
                {
                    for (int d = 0; d < src.DevelopmentCount; d++)
                    {
                        dst.SetValue(e, d, src.GetValue(e, d));
                    }
                }

                return true;
            }
            finally
            {
                dst.EndUpdate();
            }

        }

        /// <summary>
        /// Copies selected and interpolated factors for each source development column, then
        /// outlier marks. Returns true when the source has either factor vector, even if the
        /// destination could not take it and a data-loss detail was recorded.
        /// </summary>
        private bool CopyExhibit(IExhibitAdapter src, IExhibitAdapter dst, IList<TableErrorDetail> errors)
        {
            bool selectedFactorsSet = false;
            try
            {
                dst.BeginUpdate();

                var srcSelected = src.Selected;
                if (srcSelected != null)
                {
                    if (dst.Selected != null)
                    {
                        for (int d = 0; d < src.DevelopmentCount; d++)
                        {
                            dst.Selected.SetValue(d, src.Selected.GetValue(d));
                        }
                    }
                    else
                    {
                        errors.Add(new TableErrorDetail
                        {
                            Severity = TableErrorSeverity.DataLoss,
                            Message = "SDFs were not imported because the exhibit in the current project does not support factor selections"
                        });
                    }
                    selectedFactorsSet = true;
                }
                var srcInterpolated = src.SelectedInterpolated;
                if (srcInterpolated != null)
                {
                    if (dst.SelectedInterpolated != null)
                    {
                        for (int d = 0; d < src.DevelopmentCount; d++)
                        {
                            dst.SelectedInterpolated.SetValue(d, src.SelectedInterpolated.GetValue(d));
                        }
                    }
                    else
                    {
                        errors.Add(new TableErrorDetail
                        {
                            Severity = TableErrorSeverity.DataLoss,
                            Message = "Interpolated SDFs were not imported because the exhibit in the current project does not support factor selections"
                        });
                    }
                    selectedFactorsSet = true;
                }

                // Copy outlier markings
                CopyOutliers(src, dst);
            }
            finally
            {
                dst.EndUpdate();
            }

            return selectedFactorsSet;
       
        }

        /// <summary>
        /// Only sets exclusions. Destination cells already excluded stay excluded even where the
        /// source cell is not.
        /// </summary>
        private void CopyOutliers(IExhibitAdapter src, IExhibitAdapter dst)
        {
            for (int i = 0; i < src.ExposureCount; i++)
            {
                for (int j = 0; j < src.DevelopmentCount; j++)
                {
                    if(src.IsExcluded(i, j))
                    {
                        dst.SetExcluded(i, j, true);
                    }
                }
            }
        }

        private bool CopyMethod(IMethodAdapter src, IMethodAdapter dst, IList<TableErrorDetail> errors)
        {
            return false;
        }

        private bool CopyReport(IMethodAdapter src, IMethodAdapter dst, IList<TableErrorDetail> errors)
        {

            return false;
        }

        private string BuildMissingMethodsWarning(IList<CatalogItemReference> unavailable)
        {
            if (unavailable == null || unavailable.Count == 0)
            {
                return null;
            }
            bool first = true;

            var sb = new StringBuilder();
            sb.Append("The following UDO ultimates are not available in the project and were removed from this report: ");
            foreach (var umAttr in unavailable)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.Append(", ");

                }
                sb.Append('\'').Append(umAttr.Name).Append('(').Append(umAttr.RPID % 1000).Append(")'");
            }

            return sb.ToString();
        }

        private IList<CatalogItemReference> FilterUnavailableUltimates(SummaryReportOptions sumOpt, IEnumerable<CatalogItemReference> availableUltimates)
        {
            HashSet<CatalogItemReference> priceableMethodUltimates = new HashSet<CatalogItemReference>(availableUltimates, new CatalogRefSimilarityComparer());
            List<SelectedUltimate> toBeKept = new List<SelectedUltimate>();
            var toBeDeleted = new List<CatalogItemReference>();
            foreach (var ultimate in sumOpt.IncludedUltimates)
            {
                if (priceableMethodUltimates.Contains(ultimate.Ultimate))
                {
                    toBeKept.Add(ultimate);
                }
                else
                {
                    toBeDeleted.Add(ultimate.Ultimate);
                }
            }

            if (toBeDeleted.Count > 0)
            {
                sumOpt.IncludedUltimates = toBeKept.ToArray();
            }

            return toBeDeleted;
        }
#endregion

        /// <summary>
        /// Reads and writes the all-prior row flag on the RP project directly.
        /// </summary>
        public bool HasAllPriorRow
        {
            get => Project.GetRPProject().HasAllPrior();
            set => Project.GetRPProject().SetHasAllPrior(value);
        }

        /// <summary>
        /// Null when the segment has no owning project.
        /// </summary>
        public IObjectDefinitionManager ObjectDefinitionManager 
        { get { return Owner?.ObjectDefinitionManager; } }

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Disposes the subscription before the model it listens to, then the project wrapper. The
        /// flag makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    DisposeHelper.DisposeAndClear(ref _compositeDisposable);                    
                    DisposeHelper.DisposeAndClear(ref segmentModel);
                    DisposeHelper.DisposeAndClear(ref _rpProject);
                    HayneMLE = null;
                    ODPBootstrap = null;
                    Mack = null;
                    Data = null;
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        /// <summary>
        /// Every structure edit follows this pattern: unlock all tables and refresh them, then
        /// clear weights and change the shape inside the model's DelayedDispatcher scope.
        /// </summary>
        public bool AppendAllPriorRow(bool clearSdfs = false)
        {
            UnlockAllTables();
            using (segmentModel.DelayedDispatcher())
            {
                segmentModel.ClearWeights();
                return segmentModel.AppendAllPriorRow(clearSdfs);
            }
        }

        /// <summary>
        /// Same unlock, clear-weights and delayed-dispatch pattern as AppendAllPriorRow.
        /// </summary>
        public bool RemoveAllPriorRow(bool clearSdfs = false)
        {
            UnlockAllTables();
            using (segmentModel.DelayedDispatcher())
            {
                segmentModel.ClearWeights();
                return segmentModel.RemoveAllPriorRow(clearSdfs);
            }
        }

        /// <summary>
        /// Adds one evaluation, with optional extra exposure and development periods, after
        /// unlocking and clearing weights.
        /// </summary>
        public void AddNewEval(bool addExposures, bool addDevelopments, bool clearSdfs = false)
        {
            UnlockAllTables();
            using (segmentModel.DelayedDispatcher())
            {
                segmentModel.ClearWeights();
                segmentModel.AddNewEval(addExposures, addDevelopments, clearSdfs);
            }
        }

        /// <summary>
        /// Removes count evaluations one at a time inside a single delayed-dispatch scope. A count
        /// of zero or less only unlocks and clears weights.
        /// </summary>
        public void DelLastEval(int count)
        {
            UnlockAllTables();
            using (segmentModel.DelayedDispatcher())
            {
                segmentModel.ClearWeights();
                for (int i = 0; i < count; i++)
                {
                    segmentModel.DelLastEval();
                }
            }
        }

        /// <summary>
        /// Adds a prior exposure after unlocking and clearing weights.
        /// </summary>
        public void AppendPriorExp()
        {
            UnlockAllTables();
            using (segmentModel.DelayedDispatcher())
            {
                segmentModel.ClearWeights();
                segmentModel.AppendPriorExp();
            }
        }

        /// <summary>
        /// Removes count oldest exposures, each with the same prior-row algorithm.
        /// </summary>
        public void RemoveOldestExp(int count, PriorRowAlgorithm priorOption)
        {
            UnlockAllTables();
            using (segmentModel.DelayedDispatcher())
            {
                segmentModel.ClearWeights();
                for (int i = 0; i < count; i++)
                {
                    segmentModel.RemoveOldestExp(priorOption);
                }
            }
        }
        /// <summary>
        /// Returns whatever the model's column compression returns.
        /// </summary>
        public int CompressCols(int newDevPrdLen, bool leaveCol1, bool clearSdf)
        {
            UnlockAllTables();
            using (segmentModel.DelayedDispatcher())
            {
                segmentModel.ClearWeights();
                return segmentModel.CompressCols(newDevPrdLen, leaveCol1, clearSdf);
            }
        }

        public void SetPaymentPatternDevPrdLen(int newDevPrdLen)
        {
            // The integer is converted to AgeIncrementEnum by its numeric value, so it must match
            // one of that enum's underlying values.
            var ageIncrement = (AgeIncrementEnum) Enum.ToObject(typeof(AgeIncrementEnum), newDevPrdLen);
            // The extrapolation count is kept, only the age increment changes, and formula-driven
            // payment patterns are refreshed afterwards.
            segmentModel.SetPaymentPatternStructure(segmentModel.PaymentPatternNumExtrapolation, ageIncrement, true);
            segmentModel.RefreshAllFormulaDrivenPaymentPatterns();
        }

        public void PreCompressRows()
        {
            // Formula-driven rpids in this list are skipped. Every other formula-driven input that
            // is a comparison model gets PreCompressRows.
            var fdaRpIds = new List<int>(){7,61,62,63,64};
            foreach (var rpid in ObjectDefinitionManager.GetFdaRpids())
            {
                if (fdaRpIds.IndexOf(rpid) == -1)
                {
                    var model = GetInputModel(rpid) as IComparisonModel;
                    model?.PreCompressRows();
                }
            }
        }

        /// <summary>
        /// Returns whatever the model's row compression returns.
        /// </summary>
        public int CompressRows(int newExpPrdLen, int startRow, int stopRow, int numRowsPerComp, bool clearManual)
        {
            UnlockAllTables();
            using (segmentModel.DelayedDispatcher())
            {
                segmentModel.ClearWeights();
                return segmentModel.CompressRows(newExpPrdLen, startRow, stopRow, numRowsPerComp, clearManual);
            }
        }

        public string[] GetEvaluationPeriodLabels()
        {
            List<string> evaluationPeriodsList = new List<string>();
           
                // All labels are measured from the first exposure period's start date.
                var start = segmentModel.ExposureAxis.GetStartDate(0); // this is the dates model start date - and is based on a pretty deterministic calculation
                var developementAxis = segmentModel.DevelopmentAxis;//DevelopmentAxis is based off the size of the DevelopmentCount (number of fdf columns)
                var format = Owner.Settings.DisplaySettings.DateFormatString;
                // Labels run from the last development column down to the first. With 3 columns
                // the order is index 2, then 1, then 0.
                for (int i = developementAxis.Count - 1; i >= 0; i--)
                {
                    // Dates use the project's display date format with the current culture.
                    var edt = developementAxis.GetAbsoluteDate(start, i).ToString(format, CultureInfo.CurrentCulture);
                    evaluationPeriodsList.Add(edt);
                }
            
            return evaluationPeriodsList.ToArray();
        }

        /// <summary>
        /// Labels come from the RP project. When the all-prior row is present, its first label is
        /// dropped unless includePrior is true.
        /// </summary>
        public string[] GetExposurePeriodLabels(bool includePrior = false)
        {
            string[] retVal = Project.GetRPProject().GetExposures();
            if (!this.HasAllPriorRow || includePrior)
            {
                return retVal;
            }
            return retVal.Skip(1).ToArray();
        }

        public void SetExhibitHistoricalFactors(int rpid, System.Xml.Linq.XElement historicalFactors)
        {
            // Only the first child element is read. Its children are converted one by one through
            // ExhibitSerializer.FromXml, and an element with no children leaves the exhibit
            // unchanged.
            var firstChild = historicalFactors.Elements().FirstOrDefault();
            if (firstChild == null) return;
            this.segmentModel.InitializeExhibit(
                rpid,
                new ExhibitConfig(
                    null,
                    null,
                    null,
                    null,
                    firstChild.Elements().Select(ExhibitSerializer.FromXml),
                    null
                ));
        }

        /// <summary>
        /// After something triggers the segment's model to refresh, this can be called to refresh a deterministic method that uses this segment as a data source.
        /// </summary>
        public void RefreshDeterministic()
        {
            // Invalidates the RP project's objects so deterministic methods that draw on this
            // segment recalculate.
            _rpProject.GetRPProject().InvalidateObjects();
        }

        #region Chart Customization

        /// <summary>
        /// Looks up the proper graph options given a deterministic method/exhibit id. Right now this is only concerned with the exhibit options.
        /// </summary>
        /// <param name="token">An (exhibit) token.</param>
        /// <param name="chartType"></param>
        /// <returns>A possibly null GraphOptions object. Null means no customized options are registered for this table id. Callers
        /// can pass this to Project's GetGraphOptions method to obtain the default configuration.</returns>
        public IChartConfiguration GetChartConfiguration(RPToken token, string chartType = null)
        {
            // The token's graph type is used when no chart type is given.
            if (chartType == null)
            {
                chartType = token.GraphType;
            }
            var ci = Owner.ObjectDefinitionManager.GetCatalogEntry(token.Id);

            // Segment-local stores are used for most tables. Methods, and formula-driven ultimates
            // that are not summary reports, use the owning project's store.
            var chartOptionsStore = IsChartSegmentLocal(ci, chartType ?? token.GraphType) ? GetChartOptionsStore(chartType) : Owner.GetChartOptionsStore(chartType);

            var configuration = chartOptionsStore.GetDefaultInstance(token.Id);

            // Temporary workaround: originally chart options were stored in _exhibitGraphOptions by exhibit Id. Eventually save them in _chartOptionStores first chart instance for backward compatibility
            if (configuration == null && _exhibitGraphOptions.TryGetValue(token.Id, out configuration))
            {
                // Older per-exhibit options move into the store the first time they are needed and
                // are then removed, so the move happens once.
                chartOptionsStore.AddInstance(configuration, token.Id);
                _exhibitGraphOptions.Remove(token.Id);
            }

            if (configuration == null)
            {
                // With no stored options, defaults are created and saved in the store, so later
                // calls get the same instance.
                configuration = GetDefaultChartOptions(ci, token.GraphType);
                if (configuration != null) // GraphType can't be anything else then GraphOptions atm but just to be safe
                {
                    chartOptionsStore.AddInstance(configuration, token.Id);
                }
            }

            // The recent-row count comes from project chart defaults, or else is the exposure
            // count capped at 20. With 12 exposure periods and no setting this gives 12, and with
            // 35 it gives 20.
            int numRecent = Owner.ChartDefaultOptions.GetSetting(chartType, ci.DataObjectType) ?? Math.Min(this.Model.ExposureAxis.Count, 20);

            // A missing configuration is replaced by empty GraphOptions. Style, palette and
            // recent-row count are applied on every call.
            return UpdateGlobalOptions(configuration ?? new GraphOptions(null), Owner.GetChartStyle(ci, chartType), numRecent);
        }

        private IChartConfiguration UpdateGlobalOptions(IChartConfiguration config, IChartStyleProvider style, int numRecent)
        {
            if (config is GraphOptions gco)
            {
                gco.Palette = ProjectViewModel.ChartPalette;
                gco.SetStyleProvider(style);
                // -1 means no limit on recent rows and is stored as null.
                gco.NumChartRecentRows = numRecent != -1 ? numRecent : (int?) null;
            }

            return config;
        }

        private bool IsChartSegmentLocal(CatalogItem ci, string chartType)
        {
            // Methods are never segment-local. Formula-driven ultimates are local only when they
            // are summary reports, and all other table types are local.
            return (ci.DataObjectType != DataObjectType.ReservePro_Method) && (ci.DataObjectType != DataObjectType.ReservePro_FDUltimate_Loss || _rpProject.GetRPProject().IsSummaryReport(ci.Id));
        }

        public IChartOptionsStore GetChartOptionsStore(string chartType)
        {
            // Null becomes "" and other keys are trimmed, so the key matches the case-insensitive
            // dictionary.
            chartType = chartType == null ? string.Empty : chartType.Trim();
            if (!_chartOptionStores.TryGetValue(chartType, out IChartOptionsStore store))
            {
                // New stores get a comparison provider that asks the owning project for comparison
                // tables of this chart type.
                store = new ChartOptionsStore(null)
                {
                    ComparisonProvider = (id) => GetComparisonTables(id, chartType),
                };
                _chartOptionStores[chartType] = store;
            }
            return store;

        }

        IObservableTableSet GetComparisonTables(int id, string chartType)
        {
            return Owner.GetComparisonTables(id, chartType);
        }

        /// <summary>
        /// Obtain the default vintage options that should be used for a table of the given kind.
        /// </summary>
        /// <param name="ci"></param>
        /// <param name="graphType"></param>
        /// <returns></returns>
        private GraphOptions GetDefaultChartOptions(CatalogItem ci, string graphType)
        {
            List<GraphSeriesEntry> selected = null;

            var numRecent = Owner.ChartDefaultOptions.GetSetting(graphType, ci.DataObjectType);

            GraphOptions configuration = null;
            // Defaults exist only for inputs, exhibits, methods and formula-driven ultimates. For
            // other types this returns null.
            if (ci.DataObjectType == DataObjectType.ReservePro_InputVM || ci.DataObjectType == DataObjectType.ReservePro_Exhibit || ci.DataObjectType == DataObjectType.ReservePro_Method || ci.DataObjectType == DataObjectType.ReservePro_FDUltimate_Loss)
            {
                configuration = new GraphOptions(selected);
            }

            if (configuration != null)
            {
                configuration.Palette = ProjectViewModel.ChartPalette;
                // A null setting compares false, so NumChartRecentRows is left as GraphOptions'
                // own default.
                if (numRecent >= 0)
                {
                    configuration.NumChartRecentRows = numRecent;                
                }
            }
            return configuration;
        }

        /// <summary>
        /// Refreshes the recent-row defaults in every segment-local store after project chart
        /// defaults change.
        /// </summary>
        public void ResetChartRowSelections(ChartDefaultOptions newOptions)
        {
            foreach (var store in _chartOptionStores)
            {
                ResetRecentPeriodsOption(newOptions, store.Value, store.Key);
            }
        }

        private void ResetRecentPeriodsOption(ChartDefaultOptions newOptions, IChartOptionsStore store, string chartType)
        {
            store.UpdateDefaults(tables =>
            {
                CatalogItem ci = this.ObjectDefinitionManager.GetCatalogEntry(tables.First());
                // The first table id of each store instance picks the table type. An id missing
                // from the catalog gives null.
                return ci == null ? (int?)null : newOptions.GetSetting(chartType, ci.DataObjectType);
            });

        }
        #endregion // Chart Customization

        /// <summary>
        /// Statistics flags are set on this segment's RP project through XEngine.
        /// </summary>
        public void SetStatisticsFlags(bool excludePriorRowFromAllStatistics, bool abbreviateStatLabels)
        {
            XEngine.SetStatisticsFlags(Project.GetRPProject(),
                excludePriorRowFromAllStatistics, abbreviateStatLabels);
        }

        /// <summary>
        /// Forwards both dates to the model's historical factor update.
        /// </summary>
        public void SendPriorSdfsToXEngine(DateTime priorDateTime, DateTime curValDate)
        {
            segmentModel.UpdateHistoricalFactors(priorDateTime, curValDate);
        }

        public void ResetPriorFactors()
        {
            segmentModel.ResetHistoricalFactors();
        }

        public bool HasHistoricalSelectedFactorsLibraries()
        {
            return Project.GetRPProject().HasHistoricalSelectedFactordsLibraries();
        }

        public void GetHistoricalSelectedFactorsLibrariesValuationDates(IList<HistoricalSelectedFactorsLibraryValuationDate> hsflvdList)
        {
            Project.GetRPProject().GetHistoricalSelectedFactorsLibrariesValuationDates(hsflvdList);
        }

        /// <summary>
        /// Update the segment model's last calendar period.
        /// </summary>
        /// <param name="lcp"></param>
        public void RefreshLastCalendarPeriod(int lcp)
        {
            // Keeps the project's first development period and changes only the last calendar
            // period.
            var rpProject = _rpProject.GetRPProject();
            rpProject.UpdateShape(rpProject.FirstDevelopmentPeriod, lcp);
        }

        internal void UpdateFootnote(TableIdentifier tableIdentifier, string footnote)
        {
            switch (tableIdentifier.TableType)
            {
                case DataObjectType.ReservePro_InputVM:
                    GetInputModel(tableIdentifier.Id).Footnote = footnote;
                    break;
                case DataObjectType.ReservePro_Method:
                    GetMethodModel(tableIdentifier.Id).Footnote = footnote;
                    break;
                case DataObjectType.ReservePro_FDUltimate_Loss:
                    GetReportModel(tableIdentifier.Id).Footnote = footnote;
                    break;
                // Table types other than inputs, methods and formula-driven ultimates are treated
                // as exhibits.
                default:
                    GetExhibitModel(tableIdentifier.Id).Footnote = footnote;
                    break;
            }
        }

        protected eDataObjectType MapToDataObjectType(DataObjectType type)
        {
            switch (type)
            {
                case DataObjectType.ReservePro_InputVM:
                    return eDataObjectType.ReservePro_InputVM;
                case DataObjectType.ReservePro_Exhibit:
                    return eDataObjectType.ReservePro_Exhibit;
                case DataObjectType.ReservePro_Method:
                // Methods and formula-driven ultimates both map to the method export type.
                // Unlisted types give Not_Set.
                case DataObjectType.ReservePro_FDUltimate_Loss:
                    return eDataObjectType.ReservePro_Method;
                default:
                    return eDataObjectType.Not_Set;
            }
        }

        /// <summary>
        /// Reference comparison against this segment's own model.
        /// </summary>
        internal bool Matches(ISegmentModel segmentModel)
        {
            return segmentModel == this.segmentModel;
        }

        internal void SetSummaryReportOptions(ITableReference tableRef, SummaryReportOptions options, bool isProjectClosing = false)
        {
            segmentModel.SetSummaryReportOptions(tableRef, options, isProjectClosing);
        }

        internal void SetSummaryReportMethods(ITableReference tableRef, SummaryReportOptions options, bool isProjectClosing = false)
        {
           segmentModel.SetSummaryReportMethods(tableRef, options, isProjectClosing);
        }

        internal void UpdateExhibitStatistics(ExhibitType exhibitType, StatOptions statOptions)
        {
            segmentModel.UpdateExhibitStatistics(exhibitType, statOptions);
        }

        #region Calculated Segments

        public bool IsCalculatedSegment => CalculatedSegmentDefinition != null;

        /// <summary>
        /// Stored on the model, so Serialize, IsCalculatedSegment and IsTableCalculated all read
        /// the model's value.
        /// </summary>
        public CalculatedSegmentDefinition CalculatedSegmentDefinition
        {
            get => segmentModel.CalculatedSegmentDefinition;
            set
            {
                segmentModel.CalculatedSegmentDefinition = value;
                // Setting the definition raises the change notification for IsCalculatedSegment.
                OnPropertyChanged(nameof(IsCalculatedSegment));
            }
        }
        #endregion // Calculated Segments

        #region Settings
        /// <summary>
        /// Null when there is no owning project.
        /// </summary>
        public ProjectSettings ProjectSettings
        {
            get
            {
                var model = Owner;
                return model?.Settings;
            }
        }

        #endregion

        #region Calculation Management

        /// <summary>
        /// Return true if the segment has been executed with success.
        /// </summary>
        /// <returns></returns>
        public bool Calculate()
        {
            // Runs the calculation on this segment's model only, unlike ReCalculate.
            return (segmentModel.Calculate());
        }

        /// <summary>
        /// Resolves each catalog item to its exhibit model in list order.
        /// </summary>
        private List<IExhibitModel> GetExhibitModels(List<CatalogItem> exhibits)
        {
            var exhibitModels = new List<IExhibitModel>();
            foreach (var exhibit in exhibits)
            {
                var em = GetExhibitModel(exhibit.Id);
                exhibitModels.Add(em);
            }

            return exhibitModels;
        }
        
        /// <summary>
        /// Resolves each catalog item to its report model in list order.
        /// </summary>
        private List<IMethodModel> GetComparisonOfUltimatesModels(List<CatalogItem> comparisonOfUltimates)
        { 
            var comparisonOfUltimatesModels = new List<IMethodModel>();
            foreach (var report in comparisonOfUltimates)
            {
                var rm = GetReportModel(report.Id);
                comparisonOfUltimatesModels.Add(rm);
            }

            return comparisonOfUltimatesModels;
        }

        public async Task ApplyDefaultStatisticsToExhibits(List<CatalogItem> exhibits, ExhibitType exhibitType, int position)
        {
            var exhibitModels = GetExhibitModels(exhibits);
            // Only exhibits of the requested type receive the default statistics. The other Apply
            // methods pass every listed exhibit.
            var filteredExhibitModels = exhibitModels.Where(em => em.ExhibitType == exhibitType).ToList();
            await segmentModel.ApplyDefaultStatisticsToExhibits(filteredExhibitModels, position);
        }

        /// <summary>
        /// Forwards all listed exhibits to the model's default historical factor apply.
        /// </summary>
        public async Task ApplyDefaultHistoricalFactorsToExhibits(List<CatalogItem> exhibits, int position)
        {
            var exhibitModels = GetExhibitModels(exhibits);
            await segmentModel.ApplyDefaultHistoricalFactorsToExhibits(exhibitModels, position);
        }

        public async Task ApplyDefaultExternalFactorsToExhibits(List<CatalogItem> exhibits, int position)
        {
            var exhibitModels = GetExhibitModels(exhibits);
            await segmentModel.ApplyDefaultExternalFactorsToExhibits(exhibitModels, position);
        }

        /// <summary>
        /// Clears manual overrides on all listed exhibits.
        /// </summary>
        public void ClearExhibitsManualOverrides(List<CatalogItem> exhibits)
        {
            var exhibitModels = GetExhibitModels(exhibits);
            segmentModel.ClearExhibitsManualOverrides(exhibitModels);
        }

        public async Task ApplyExhibitInterpolatedSelectedDefaults(List<CatalogItem> exhibits, int position)
        {
            var exhibitModels = GetExhibitModels(exhibits);
            await segmentModel.ApplyExhibitInterpolatedSelectedDefaults(exhibitModels, position);
        }

        public void ClearExhibitsInterpolatedManualOverrides(List<CatalogItem> exhibits)
        {
            var exhibitModels = GetExhibitModels(exhibits);
            segmentModel.ClearExhibitsInterpolatedManualOverrides(exhibitModels);
        }

        /// <summary>
        /// Clears manual selections on each listed comparison-of-ultimates report.
        /// </summary>
        public void ClearComparisonOfUltimatesManualSelections(List<CatalogItem> comparisonOfUltimates)
        {
            var comparisonOfUltimatesModels = GetComparisonOfUltimatesModels(comparisonOfUltimates);
            segmentModel.ClearComparisonOfUltimatesManualSelections(comparisonOfUltimatesModels);
        }
        
        /// <summary>
        /// Visits every formula-driven input that is a comparison model. Those with columns get
        /// their summary report settings reset.
        /// </summary>
        public void CleanFormulaDrivenAssumptions()
        {
            foreach (var rpid in ObjectDefinitionManager.GetFdaRpids())
            {
                if (GetInputModel(rpid) is IComparisonModel rpTable)
                {
                    rpTable.Dispose();
                    if (rpTable.Columns.Count > 0)
                    {
                        Owner.ObjectDefinitionManager.GetAvailableFloorTables();
                        var tableRef = rpTable.Segment.GetReference(rpTable.CatalogRef.RPID);
                        var options = rpTable.Segment.GetSummaryReportOptions(tableRef);
                        // Averages are hidden and the ultimate list is emptied, then the options
                        // are written back with the closing flag set.
                        options.ShowAverage = false;
                        options.ShowWeightedAverage = false;
                        options.IncludedUltimates = new SelectedUltimate[0];
                        rpTable.Segment.SetSummaryReportMethods(tableRef, options, true);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Replaces a null set through the property setter, which also hands the new set to the
        /// model, before adding the id.
        /// </summary>
        public void LockTable(int id)
        {
            if( LockedTables == null )
            {
                LockedTables = new HashSet<int>();
            }
            LockedTables.Add(id);
        }

        /// <summary>
        /// Does nothing when there is no set or the id is absent.
        /// </summary>
        public void UnlockTable(int id)
        {
            if(LockedTables == null)
            {
                return;
            }
            LockedTables.Remove(id);
        }

        /// <summary>
        /// Returns the same result as IsTableLocked: true only when the id is in the locked set.
        /// </summary>
        public bool IsFromTOD(int id)
        {
            if(LockedTables == null)
            {
                return false;
            }
            return LockedTables.Contains(id);
        }

        /// <summary>
        /// Input models are looked up before the set is cleared, then each is refreshed. A
        /// data-changed event is published only when something was locked.
        /// </summary>
        public void UnlockAllTables()
        {
            if(LockedTables == null)
            {
                return;
            }
            if(LockedTables.Count > 0)
            {
                var ss = LockedTables.Select((id)=>{return GetInputModel(id);}).ToList();
                LockedTables.Clear();
                foreach(var s in ss)
                {
                    s.Refresh();
                }
                OnTableDataStatusChanged(null);
            }
        }

        /// <summary>
        /// A table counts as calculated when the definition has a non-default rule for it. Without
        /// a definition this is false.
        /// </summary>
        public bool IsTableCalculated(CatalogItemReference itemRef)
        {
            var calcDef = CalculatedSegmentDefinition;
            if (calcDef == null) return false;
            return (calcDef.GetTableRule(itemRef) != default(SourceSegmentReference));
        }


        public bool IsTableLocked(int id)
        {
            if( LockedTables == null || LockedTables.Count == 0 )
            {
                return false;
            }
            return LockedTables.Contains(id);
        }

        /// <summary>
        /// Passes the sign value to XEngine for this segment's RP project.
        /// </summary>
        public void UpdateSalvageAndSubrogationSign(double val)
        {
            XEngine.SetSalvageAndSubrogationSignOneOrMinusOne(Project.GetRPProject(), val);
        }

        public void AdjustSmoothingRangesForPartialPeriod()
        {
            segmentModel.AdjustSmoothingRangesForPartialPeriod();
        }

        #region Serialized RP-Specific Settings

        /// <summary>
        /// Overwrites any measure already stored for the id.
        /// </summary>
        public void SetTodMeasureForTable(int id, string measureName)
        {
            _todMapRpidToMeasure[id] = measureName;
        }

        /// <summary>
        /// Returns null for ids with no stored measure.
        /// </summary>
        public string GetTodMeasureForTable(int id)
        {
            if (_todMapRpidToMeasure.TryGetValue(id, out string s))
            {
                return s;
            }
            return null;
        }

        /// <summary>
        /// Applies only when the model is the concrete SegmentModel. Otherwise nothing happens.
        /// </summary>
        public void SetInterpolationForHistoricalFactors(Solrotec.ReservePro.ObjectModel.InterpolationSelection selection)
        {
            (segmentModel as SegmentModel)?.SetInterpolationForHistoricalFactors(selection);
        }
        #endregion

        #region Table Weights

        /// <summary>
        /// Weights go straight to the RP project for the given pair of ids.
        /// </summary>
        public void SetWeights(int id1, int id2, IEnumerable<double> values)
        {
            _rpProject.GetRPProject().SetWeights(id1, id2, values);
        }

        /// <summary>
        /// Clears all weights in the RP project, the same call the model makes at the start of each
        /// structure edit.
        /// </summary>
        public void ClearWeights()
        {
            _rpProject.GetRPProject().ClearWeights();
        }
        
        /// <summary>
        /// Asks the RP project to refresh every formula that uses the get-weights function.
        /// </summary>
        public void RefreshFormulasWithGetWeightsFunction()
        {
            _rpProject.GetRPProject().RefreshFormulasWithGetWeightsFunction();
        }
#endregion

    }
}
