/*
 * Rebuilds an open ReservePro project's segments, tables and exhibits from server DTOs, and
 * reports its checkout and read-only state. CreateSegments parses each segment's settings JSON
 * into a dictionary, creates the segment through a cloner, then sends each table DTO by its data
 * type to a per-kind update method. Exhibit-model tables go through UpdateExhibit, which builds an
 * ExhibitConfig with LoadExhibitConfig and GetReference and then applies footnotes, cell notes,
 * exclusions and tail analysis. JSON fields stored as strings are expanded in place by
 * DeserializeStrings before typed conversion. InitializeDimensions fills Dimensions from the
 * workspace JSON and then resets every segment's dimension values.
 */
using ZentaBex.DesktopIntegration.Dtos;
using ZentaBex.DesktopIntegration.WebApi.Sdk;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Prirebex.ViewModel;
using Solrotec.LossReserving;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Events;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Solrotec.LossReserving.UI.ViewModel.Serialization;
using Solrotec.ReservePro.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Prism.Commands;
using Prism.Events;
using Syncfusion.PivotAnalysis.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json.Serialization;
using HistoricalFactorsLibrary = Solrotec.LossReserving.UI.ViewModel.Model.HistoricalFactorsLibrary;
using ExternalFactorsLibrary = Solrotec.LossReserving.UI.ViewModel.Model.ExternalFactorsLibrary;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// ProjectViewModel handles the functionality and maintains the state of the currently open ReservePro project in the Replacement project.
    /// </summary>
    public partial class ProjectViewModel : VMBase, INavigationSource, ISegmentManager, IProjectViewModel, IProjectModel
    {
        private int? _tableLibraryVersion;
        private int _id;

        DelegateCommand _recalculateSegmentCommand;
        DelegateCommand _recalculateAllSegmentsCommand;
        DelegateCommand _togglePreviewPaneCommand;
        private bool _isReadOnly;

        #region Protected/Internal Fields

        private readonly IEventAggregator _eventAggregator;
        private readonly SegmentChangedEvent segmentChangedEvent;
        private Func<IObjectDefinitionManager, IEnumerable<int>> _tableLibraryInitializer;
        private readonly ISystemDefaultSettings _systemDefaults;
        /// <summary>
        /// Two-level lookup: the outer key is the scale, the inner key pairs a date with a factors
        /// type.
        /// </summary>
        Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> _historicalFactorsLibraryDictionary;
        /// <summary>
        /// Lazy defers building the ObjectDefinitionManager until Value is first read.
        /// </summary>
        private Lazy<ObjectDefinitionManager> lazyOdm;
        private IDictionary<int, ValueShape> _extendedShapes;
        private IDictionary<int, bool> _fdaDisplayTotals;
        private PrintingPageSetupItem _defaultPrintingPageSetupItem;
        private PrintingPageTitlesItem _defaultPrintingPageTitlesItem;
        private PrintingPrintOptionsItem _defaultPrintingPrintOptionsItem;
        private PrintJobOptions _printOptionsItem;
        private Dictionary<int, string> _globalFootnotesDictionary;
        /// <summary>
        /// Readonly fixes only the dictionary reference, so its entries can still change.
        /// </summary>
        readonly Dictionary<int, bool> _footnotesApplicationDictionary;
        private string _ProjectSaveFilePath;
        private Structure _structure;
        private ProjectSettings _settings;
        private ObservableCollection<Segment> _orderedSegments;
        private readonly ICollectionView _segmentsCollView;
        private Segment _selectedSegment;
        private InterpolationSelection _interpolationSelectionForHistoricals;
        private string _completeProjectFileName;
        private string _folderPath;
        private string _folderName;
        private string _lastExportToPdfFolder;
        private string _lastExportToPdfFileName;

        /// <summary>
        /// Rx subject that pushes each string passed to OnNext to its current subscribers.
        /// </summary>
        private Subject<string> propertyObservable;

        #endregion Protected/Internal Fields

        public int SourceProjectId { get; set; }
        public ProjectMode ProjectMode { get; set; } = ProjectMode.Unknown;

        /// <summary>
        /// Read-only depends on ProjectMode alone, and the default Unknown does not count as
        /// read-only.
        /// </summary>
        public bool IsReadOnlyMode() => (ProjectMode == ProjectMode.ReadOnly);

        public InterimProjectFileDescriptor Descriptor { get; set; }

        /// <summary>
        /// Returns false in read-only mode or with no Descriptor; otherwise returns
        /// Descriptor.CheckedOut, and a null value there counts as checked out.
        /// </summary>
        public bool IsProjectCheckedOutForCurrentUser()
        {
            if (IsReadOnlyMode()) return false;
            if (Descriptor == null) return false;
            return Descriptor.CheckedOut ?? true;
        }

        /// <summary>
        /// Ignores Descriptor and looks only at the mode and whether CheckedOutUser holds
        /// non-whitespace text.
        /// </summary>
        public bool IsProjectCheckedOut()
        {
            if (IsReadOnlyMode()) return false;
            if (string.IsNullOrWhiteSpace(CheckedOutUser)) return false;
            return true; 
        }

        /// <summary>
        /// True when a checkout user is recorded, whoever it is, or when the project is read-only.
        /// </summary>
        public bool IsInterimProject => IsProjectCheckedOut() || IsReadOnlyMode();

        public string CheckedOutUser { get; set; }
        public string CheckedOutTimestamp { get; set; }

        public List<string> Dimensions { get; set; }
        public bool HasInitializedDimensions { get; set; }

        /// <summary>
        /// Dimensions must already be non-null because it is cleared rather than replaced. System
        /// names come first, then user-defined ones, and blank entries are dropped: System ["A",""]
        /// with UserDefined [" ","B"] gives ["A","B"]. If deserialization throws, the flag stays
        /// unchanged.
        /// </summary>
        public void InitializeDimensions(ProjectController projectController)
        {
            var dimensions = JsonConvert.DeserializeObject<DimensionsDto>(projectController.SelectedWorkspace.WorkspaceDimensions);
            Dimensions.Clear();
            foreach (var systemDimension in dimensions.System)
            {
                if (!string.IsNullOrWhiteSpace(systemDimension))
                {
                    Dimensions.Add(systemDimension);
                }
            }
            foreach (var customDimension in dimensions.UserDefined)
            {
                if (!string.IsNullOrWhiteSpace(customDimension))
                {
                    Dimensions.Add(customDimension);
                }
            }

            // Segments reinitialize only after the full list is built, so each one sees every
            // dimension.
            foreach (var segment in Segments)
            {
                segment.InititalizeDimensionsValues();
            }
            // Set last, so it becomes true only after every segment has been reinitialized.
            HasInitializedDimensions = true;
        }

        /// <summary>
        /// For each named property whose value is a JSON string, that string is parsed and the
        /// token replaced in place. For example {"TableData":"{\"X\":1}"} becomes
        /// {"TableData":{"X":1}}. Missing or non-string properties are left alone, and the same
        /// mutated token is returned.
        /// </summary>
        JToken DeserializeStrings(JToken t, params string[] properties)
        {
            foreach (var property in properties)
            {
                var jValue = t[property];
                if (jValue?.Type == JTokenType.String)
                {
                    jValue.Replace(JToken.Parse(jValue.Value<string>()));
                }
            }

            return t;
        }

        /// <summary>
        /// The set is replaced rather than merged, and null simply clears it. The
        /// TableLibraryChanged notification is raised even when the contents did not change.
        /// </summary>
        private void UpdateChangedTables(IEnumerable<int> tableIds)
        {
            _changedTables.Clear();
            if (tableIds != null)
            {
                _changedTables.UnionWith(tableIds);
            }
            OnPropertyChanged(nameof(TableLibraryChanged));
        }

        /// <summary>
        /// An array token is converted element by element with the given serializer, and this is
        /// deferred until the result is enumerated. Any other token has its text deserialized as a
        /// List&lt;T&gt; with JsonConvert's default settings, for example a string token that holds
        /// array JSON.
        /// </summary>
        private IEnumerable<T> LoadArray<T>(JToken token, JsonSerializer serializer)
        {
            var array = token as JArray;
            if (array == null)
            {
                return JsonConvert.DeserializeObject<List<T>>(token.ToString());
            }
            return array.Select(i => i.ToObject<T>(serializer));
        }

        /// <summary>
        /// Tables arrive either as an array or as a string holding array JSON; a blank string
        /// yields no tables. Each element has its TableData string expanded before conversion, and
        /// that conversion is deferred until the caller enumerates the result.
        /// </summary>
        private IEnumerable<TableDataDto> LoadTables(JsonSerializer serializer, JToken tables)
        {
            JArray tablesArray = null;
            if (tables.Type == JTokenType.String)
            {
                string tablesString = tables.ToString();
                if (string.IsNullOrWhiteSpace(tablesString))
                {
                    return Enumerable.Empty<TableDataDto>();
                }
                tablesArray = JArray.Parse(tablesString);
            }
            else if (tables.Type == JTokenType.Array)
            {
                tablesArray = (JArray)tables;
            }

            return tablesArray.Select(a => DeserializeStrings(a, nameof(TableDataDto.TableData)).ToObject<TableDataDto>(serializer));
        }

        /// <summary>
        /// Segments are handled in DTO order, and each one has its own try, so a failure only stops
        /// the remaining steps for that segment.
        /// </summary>
        public async Task CreateSegments(ProjectDto projectDto, ProjectSettingsDto projectSettingsDto)
        {
            // IgnoreAndPopulate fills missing members from their DefaultValue attributes during
            // ToObject calls.
            var serializer = new JsonSerializer() { DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate };
            bool hasInitializedInterpolatedFactors = false;
            // The cloner is disposed at the end of this block, before RefreshOrderedSegments and
            // the selection of the current segment.
            using (var segmentCloner = CreateSegmentCloner())
            {
                foreach (var segmentDto in projectDto.Segments)
                {
                    try
                    {
                        // Nested objects and arrays in the settings come back as JToken values
                        // from Newtonsoft, which the JToken casts below rely on. Keys read with
                        // the indexer are required: a missing one throws KeyNotFoundException into
                        // the segment's catch.
                        var segmentSettingsJson = JsonConvert.DeserializeObject<Dictionary<string, object>>(segmentDto.SegmentSettings);
                        Guid uid = Guid.Parse((string)segmentSettingsJson["Uid"]);
                        var newSegment = segmentCloner.AddSegment(segmentDto.SegmentName, segmentDto.SegmentDescription, uid);
                        newSegment.UseDefaultModelSelections = (bool)segmentSettingsJson["UseDefaultModelSelections"];
                        newSegment.SerializedDataLink = (string)segmentSettingsJson["SerializedDataLink"];
                        newSegment.SerializedClasses = (string)segmentSettingsJson["SerializedClasses"];
                        if (segmentSettingsJson.TryGetValue("SerializedMeasureMappingsForTables", out object serializedMappings))
                        {
                            newSegment.SerializedTodMappings = (string)serializedMappings;
                        }

                        newSegment.Id = segmentDto.SegmentId;

                        // The count is stored as a string, so "12" parses to 12; a non-numeric
                        // value throws.
                        var numberOfPeriodsForPaymentPatternExtrapolation = int.Parse((string)segmentSettingsJson["NumberOfPeriodsForPaymentPatternExtrapolation"]);
                        newSegment.SetNumberOfPeriodsForPaymentPatternExtrapolation(numberOfPeriodsForPaymentPatternExtrapolation);
                        if (segmentSettingsJson.ContainsKey("ExhibitHeatMaps"))
                        {
                            var heatMaps = (JToken)segmentSettingsJson["ExhibitHeatMaps"];
                            // The result is keyed by Rpid, so [{Rpid:5, ShowHeatMap:true}] gives
                            // {5: ShowHeatMap=true}. A duplicate Rpid makes ToDictionary throw.
                            var exhibitViewStates = LoadArray<ExhibitHeatMap>(heatMaps, serializer).ToDictionary(i => i.Rpid, i => new ExhibitViewState { ShowHeatMap = i.ShowHeatMap });
                            newSegment.UpdateExhibitViewState(exhibitViewStates);
                        }

                        // Dimensions are stored as a JSON string nested inside the settings. Saved
                        // values are used when either list has entries; otherwise the segment gets
                        // its default initialization.
                        var dimensionValuesDto = JsonConvert.DeserializeObject<DimensionValuesDto>((string)segmentSettingsJson["Dimensions"]);
                        if (dimensionValuesDto.UserDefined.Count > 0 || dimensionValuesDto.System.Count > 0)
                        {
                            newSegment.InititalizeDimensionsValues(dimensionValuesDto);
                        }
                        else
                        {
                            newSegment.InititalizeDimensionsValues();
                        }


                        var chartOptionsSerializer = segmentSettingsJson.TryGetValue("ChartOptions", out object chartOptions) ? (JToken)chartOptions : null;
                        if (chartOptionsSerializer != null)
                        {
                            newSegment.ChartOptionsSerializer = chartOptionsSerializer;
                        }

                        // Runs once per call, on the first segment that gets this far. If every
                        // segment fails earlier, it never runs.
                        if (!hasInitializedInterpolatedFactors)
                        {
                            InitializeInterpolatesStatistics(projectSettingsDto);
                            hasInitializedInterpolatedFactors = true;
                        }

                        // Nothing is converted here; each table is materialized as the loop below
                        // pulls it.
                        var tables = LoadTables(serializer, segmentDto.Tables);

                        if (segmentSettingsJson.TryGetValue("Calculation", out object calc))
                        {
                            // The resolver maps a triangle uid to its catalog reference through
                            // the segment's model, giving null when no reference is found. A null
                            // definition leaves the segment's existing one in place.
                            var calculatedSegmentDefinition = CalculatedSegmentDefinitionSerializer.Deserialize(calc as JObject, triUid => newSegment.Model.GetReference(triUid)?.CatalogRef);
                            if (calculatedSegmentDefinition != null)
                            {
                                newSegment.CalculatedSegmentDefinition = calculatedSegmentDefinition;
                            }
                        }


                        foreach (var tableDto in tables)
                        {
                            try
                            {
                                // Exhibit maps to UpdateReport, Report to UpdateComparisonReport
                                // and ExhibitModel to UpdateExhibit. Data types not listed here
                                // are ignored.
                                switch (tableDto.TableData.DataType)
                                {
                                    case DataTypeDto.Output:
                                        UpdateMethod(newSegment, tableDto);
                                        break;
                                    case DataTypeDto.Exhibit:
                                        UpdateReport(newSegment, tableDto);
                                        break;
                                    case DataTypeDto.Report:
                                        UpdateComparisonReport(newSegment, tableDto);
                                        break;
                                    case DataTypeDto.Scalar:
                                        UpdateScalar(newSegment, tableDto);
                                        break;
                                    case DataTypeDto.Input:
                                        UpdateInput(newSegment, tableDto);
                                        break;
                                    case DataTypeDto.ExhibitModel:
                                        UpdateExhibit(newSegment, tableDto);
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed table is logged and the loop moves on to the next table
                                // in the same segment.
                                ErrorHandler.Log("Error loading table data from Enterprise server", ex, nameof(CreateSegments));
                            }

                            // Yielding after each table lets other queued work, such as UI
                            // messages under a dispatcher context, run while a large project
                            // loads.
                            await Task.Yield();
                        }

                        //we no longer need this data
                        segmentDto.Tables = null;

                        var segmentLockedTables = segmentSettingsJson.TryGetValue("LockedTables", out object lockedTables) ? (JToken)lockedTables : null;
                        if (segmentLockedTables != null)
                        {
                            // Stored as a set of table ids, so duplicate ids collapse to one.
                            newSegment.LockedTables = segmentLockedTables.ToObject<HashSet<int>>();
                        }
                        UpdateSegmentStocasticData(newSegment, segmentSettingsJson);

                        if (segmentSettingsJson.TryGetValue("PaymentPatternAgeIncrement", out object inc))
                        {
                            // Convert.ToInt32 accepts the boxed integer types that JSON numbers
                            // deserialize to before the cast to the enum.
                            newSegment.Model.PaymentPatternAgeIncrement = (Prirebex.Model.ReservePro.AgeIncrementEnum)Convert.ToInt32(inc);
                        }

                        if (segmentSettingsJson.TryGetValue("PaymentPatternNumExtrapolation", out object num))
                        {
                            newSegment.Model.PaymentPatternNumExtrapolation = Convert.ToInt32(num);
                        }

                        // Runs even when neither payment-pattern key was present, and then uses
                        // the model's current values.
                        newSegment.Model.SetPaymentPatternStructure(newSegment.Model.PaymentPatternNumExtrapolation, newSegment.Model.PaymentPatternAgeIncrement, true);

                        if (segmentSettingsJson.ContainsKey("FormulaDrivenAssociations2"))
                        {
                            // Keys are converted to int table ids, and the dictionary is passed by
                            // ref with the flag set to true.
                            var fdAssociations = ((JToken)segmentSettingsJson["FormulaDrivenAssociations2"]).ToObject<Dictionary<int, FormulaDrivenSourceSetting>>();
                            newSegment.Model.LoadOrSaveInputSourceDictionary(true, ref fdAssociations);
                        }

                        if (segmentSettingsJson.TryGetValue("DisplayOrder", out object displayOrder))
                        {
                            newSegment.DisplayOrder = Convert.ToInt32(displayOrder);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while rebuilding one segment is logged here, so the loop
                        // goes on with the next segment and a bad segment leaves only whatever the
                        // cloner had already added for it.
                        string message = ex.Message;
                        ErrorHandler.Log("Error loading segment data from Enterprise server", ex, nameof(CreateSegments));
                    }
                }
            }

            // The ordered view is rebuilt once, after every segment has been added.
            RefreshOrderedSegments();

            // The segment with the lowest DisplayOrder is selected, and ties keep Segments' order
            // because OrderBy is stable. With no segments, CurrentLOB is left unchanged.
            var selectedSegment = Segments.OrderBy(a => a.DisplayOrder).FirstOrDefault();
            if (selectedSegment != null)
            {
                CurrentLOB = selectedSegment;
            }
        }

        /// <summary>
        /// An exhibit payload is turned into a config and initialized on the model first, so the
        /// lookup below finds it. With no payload and no footnote there is nothing to apply; a
        /// footnote alone is still applied to the existing exhibit.
        /// </summary>
        private static void UpdateExhibit(Segment segment, TableDataDto table)
        {
            var data = table.TableData;
            int tableId = table.TableId;
            var exhibitData = data.Exhibit;
            ExhibitConfig config = null;
            if (exhibitData != null)
            {
                config = LoadExhibitConfig(exhibitData);

                segment.Model.InitializeExhibit(tableId, config);
            }
            else
            {
                if (string.IsNullOrWhiteSpace(data.Footnote))
                {
                    return;
                }
            }

            //Once initialized or not found, look up the exhibit and set additional properties based on what's available
            using (var exhibitLock = TableUpdateLock.LazyLock<IExhibitModel>(() => segment.GetExhibitModel(tableId)))
            {
                if (!string.IsNullOrWhiteSpace(data.Footnote))
                {
                    exhibitLock.Model.Footnote = data.Footnote;
                }

                // This is the footnote-only case: after the footnote is set there is nothing more
                // to load.
                if (exhibitData == null)
                {
                    return;
                }

                if (exhibitData.FactorsCellNotes != null)
                {
                    // Cached notes are appended to the model's existing note collection, mapping
                    // each note's row, column and sub-column to CellIndexes.
                    var cellNotes = exhibitLock.Model.GetCellNotes(ExhibitBlockType.Factors);
                    var cachedCellNotes = exhibitData.FactorsCellNotes.Select(cn => new KeyValuePair<CellIndexes, string>(new CellIndexes { Row = cn.Row, Col = cn.Column, SubCol = cn.SubColumn }, cn.Note));
                    cellNotes.AddRange(cachedCellNotes);
                }

                if (exhibitData.ExcludedFactors != null)
                {
                    foreach (var excluded in exhibitData.ExcludedFactors)
                    {
                        // Only the listed cells are marked excluded; cells not listed are not
                        // cleared here.
                        exhibitLock.Model.SetExcluded(excluded.RowIndex, excluded.ColumnIndex, true);
                    }
                }

                if (exhibitData.TfaAnalysis != null)
                {
                    var tailFactorAnalysisList = new List<TFACurveData>();
                    // GetLength(0) is the number of curve entries, and each one becomes one
                    // TFACurveData in the same order.
                    for (var i = 0; i < exhibitData.TfaAnalysis.GetLength(0); i++)
                    {
                        var tailFactorAnalysis = new TFACurveData();
                        var item = exhibitData.TfaAnalysis[i];
                        // An unrecognized curve type name leaves CurveType at the new object's
                        // default instead of throwing.
                        if (Enum.TryParse<TFACurveType>(item.CurveType, out var curveType))
                        {
                            tailFactorAnalysis.CurveType = curveType;
                        }
                        tailFactorAnalysis.NumPoints = item.NumPoints;
                        tailFactorAnalysis.InitialAge = item.InitialAge;
                        tailFactorAnalysis.AgeInc = item.AgeInc;
                        tailFactorAnalysis.ActualPoints = item.ActualPoints;
                        tailFactorAnalysis.ModifiedPoints = item.ModifiedPoints;
                        tailFactorAnalysis.Exclude = item.Exclude;
                        tailFactorAnalysis.Cutoff = item.Cutoff;
                        tailFactorAnalysis.Constant = item.Constant;
                        tailFactorAnalysis.Enabled = item.Enabled;
                        tailFactorAnalysis.FitNegative = item.FitNegative;
                        tailFactorAnalysisList.Add(tailFactorAnalysis);
                    }

                    // The config is non-null here because exhibitData is, but its
                    // TailAnalysisSource is null when the DTO has none.
                    exhibitLock.Model.SetTailFactorAnalysis(tailFactorAnalysisList, config?.TailAnalysisSource);
                }

                if (exhibitData.SelectedManualOverrideCellNotes != null)
                {
                    var cellNotes = exhibitLock.Model.GetCellNotes(ExhibitBlockType.SelectedManualOverride);
                    var cachedCellNotes = exhibitData.SelectedManualOverrideCellNotes.Select(cn => new KeyValuePair<CellIndexes, string>(new CellIndexes { Row = cn.Row, Col = cn.Column, SubCol = cn.SubColumn }, cn.Note));
                    cellNotes.AddRange(cachedCellNotes);
                }

                if (exhibitData.InterpolatedSelectedManualOverrideCellNotes != null)
                {
                    var cellNotes = exhibitLock.Model.GetCellNotes(ExhibitBlockType.InterpolatedSelectedManualOverride);
                    var cachedCellNotes = exhibitData.InterpolatedSelectedManualOverrideCellNotes.Select(cn => new KeyValuePair<CellIndexes, string>(new CellIndexes { Row = cn.Row, Col = cn.Column, SubCol = cn.SubColumn }, cn.Note));
                    cellNotes.AddRange(cachedCellNotes);
                }
            }
        }

        /// <summary>
        /// Null DTO lists stay null in the config rather than becoming empty collections.
        /// Selections are keyed by column index, so a later box for the same column replaces an
        /// earlier one: boxes (col 2, Factors, row 3) then (col 2, Factors, row 5) give {2: Factors
        /// row 5}.
        /// </summary>
        private static ExhibitConfig LoadExhibitConfig(ExhibitDto exhibitData)
        {
            List<HistoricalFactor> historicalFactors = null;
            IDictionary<int, ExhibitReference> editedDevelopmentSelections = null;
            IDictionary<int, ExhibitReference> editedExposureSelections = null;
            if (exhibitData.SelectedGreenBoxes != null)
            {
                editedExposureSelections = new Dictionary<int, ExhibitReference>();
                foreach (var box in exhibitData.SelectedGreenBoxes)
                {
                    ExhibitBlockType blockType;
                    // Boxes whose block type name does not parse are skipped.
                    if (Enum.TryParse(box.BlockType, out blockType))
                    {
                        var reference = new ExhibitReference(blockType, box.RowIndex);
                        editedExposureSelections[box.ColumnIndex] = reference;
                    }
                }
            }

            // Interpolated boxes fill the development selections, while plain boxes above fill the
            // exposure selections.
            if (exhibitData.InterpolatedSelectedGreenBoxes != null)
            {
                editedDevelopmentSelections = new Dictionary<int, ExhibitReference>();
                foreach (var box in exhibitData.InterpolatedSelectedGreenBoxes)
                {
                    ExhibitBlockType blockType;
                    if (Enum.TryParse(box.BlockType, out blockType))
                    {
                        var reference = new ExhibitReference(blockType, box.RowIndex);
                        editedDevelopmentSelections[box.ColumnIndex] = reference;    
                    }
                }
            }

            if (exhibitData.HistoricalFactors != null)
            {
                historicalFactors = new List<HistoricalFactor>();
                foreach (var historicalFactorsData in exhibitData.HistoricalFactors)
                {
                    // Enum.Parse throws on an unknown type name, unlike the TryParse used for the
                    // boxes, so one bad name fails the whole exhibit.
                    var historicalFactor = new HistoricalFactor
                    {
                        Type = (HistoricalFactorsType)Enum.Parse(typeof(HistoricalFactorsType), historicalFactorsData.Type),
                        ValuationDate = historicalFactorsData.ValuationDate,
                        NumberOfDevelopmentPeriods = historicalFactorsData.NumberOfDevelopmentPeriods,
                        NumberOfExposurePeriods = historicalFactorsData.NumberOfExposurePeriods,
                        LengthOfDevelopmentPeriod = historicalFactorsData.LengthOfDevelopmentPeriod,
                        LengthOfExposurePeriod = historicalFactorsData.LengthOfExposurePeriod,
                        ExposureType = historicalFactorsData.ExposureType,
                        FirstPeriod = historicalFactorsData.FirstPeriod,
                        Factors = historicalFactorsData.Factors
                    };

                    historicalFactors.Add(historicalFactor);
                }
            }

            IList<ExhibitSmoothingRange> ranges = null;
            if (exhibitData.SmoothingRanges != null)
            {
                // ToList materializes the ranges now, and an unknown smoothing or block type name
                // throws here.
                ranges = exhibitData.SmoothingRanges.Select(r => new ExhibitSmoothingRange
                {
                    SmoothingType = (ExhibitSmoothingType)Enum.Parse(typeof(ExhibitSmoothingType), r.SmoothingType),
                    BlockType = (ExhibitBlockType)Enum.Parse(typeof(ExhibitBlockType), r.BlockType),
                    Row = r.Row,
                    StartingColumn = r.StartingColumn,
                    EndingColumn = r.EndingColumn
                }).ToList();
            }

            // Argument order matters: manual override, exposure selections, interpolated manual
            // override, development selections, historical factors, smoothing ranges.
            var config = new ExhibitConfig(
                exhibitData.SelectedManualOverride,
                editedExposureSelections,
                exhibitData.InterpolatedSelectedManualOverride,
                editedDevelopmentSelections,
                historicalFactors,
                ranges)
            {
                DefaultFactor = exhibitData.DefaultFactor,
                Ceiling = exhibitData.Ceiling,
                Floor = exhibitData.Floor,
                TailAnalysisSource = GetReference(exhibitData.TailAnalysisSource)
            };
            return config;
        }

        /// <summary>
        /// A missing source gives null. Otherwise the block name is parsed, throwing on an unknown
        /// name, and the reference carries the DTO's row and Auto flag.
        /// </summary>
        private static ExhibitReference GetReference(ExhibitReferenceDto tailAnalysisSource)
        {
            if (tailAnalysisSource == null)
            {
                return null;
            }
            var block = (ExhibitBlockType)Enum.Parse(typeof(ExhibitBlockType), tailAnalysisSource.Block);
            return new ExhibitReference(block, tailAnalysisSource.Row, tailAnalysisSource.Auto);
        }
    }
}
