/*
 * Rebuilds a loss-reserving project view model from a saved project DTO and workspace DTO, whose
 * settings and dimensions arrive as JSON text. CreateProjectViewModel clears the shared
 * ObjectManager singleton and then fills the view model in a fixed order: project settings,
 * dimensions, exhibit statistics, segments, engine statistics options, graph options, libraries,
 * then stochastic tables. A structure check at the end decides whether the model is returned or
 * discarded. The stochastic helpers find target tables in that same singleton by export ID and
 * write JSON into them through StochasticDataJsonSerializer, after ConvertToJObject has normalized
 * each token. The table library is not processed during the load; it is wrapped in a closure that
 * the view model receives and calls with an IObjectDefinitionManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Solrotec.LossReserving.UI.ViewModel.Templates;
using Solrotec.ReservePro.ObjectModel;
using Solrotec.ReservePro.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using DefaultModelSelections = Solrotec.LossReserving.UI.ViewModel.Model.DefaultModelSelections;
using TermDiscount = Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models.TermDiscount;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration {
    public static class ProjectViewModelFactory {
        /// <summary>
        /// Returns the filled view model, or null when the closing structure check fails, so
        /// callers must handle a null result. Exceptions from JSON parsing or enum parsing inside
        /// the helpers propagate out of this method.
        /// </summary>
        public static async Task<ProjectViewModel> CreateProjectViewModel(ProjectDto projectDto, WorkspaceDto workspaceDto,
                                                                          ISystemDefaultSettings systemDefaults) {
            var objectManager = ObjectManager.Instance;
            // The manager is reset before anything for this project is created in it; every later
            // lookup by export ID goes through this same instance.
            objectManager.ClearAll();

            // The table library is handed over as a function rather than processed here; see
            // InitTableLibrary for what it does when it is called.
            var projectViewModel = new ProjectViewModel(systemDefaults, InitTableLibrary(projectDto.TableLibrary, projectDto.TableLibraryChanged)) {
                Id = projectDto.ProjectId,
                Name = projectDto.ProjectName,
                CheckedOutUser = projectDto.CheckedOutUser,
                CheckedOutTimestamp = projectDto.CheckedOutTimestamp,
                TableLibraryVersion = projectDto.TableLibraryVersion,
                Locked = projectDto.Locked,
                SourceProjectId = projectDto.SourceProjectId
            };

            // ProjectSettings is JSON text, and most of the remaining steps read from this single
            // deserialized settings object.
            var settings = JsonConvert.DeserializeObject<ProjectSettingsDto>(projectDto.ProjectSettings);

            InitializeProjectSettings(projectViewModel, settings);
            // A project without a stored uniqueness value records its current data structure
            // instead; otherwise the stored value is kept unchanged.
            if (projectDto.ProjectUniqueness == null) {
                projectViewModel.StoreCurrentDataStructure();
            }
            else {
                projectViewModel.ProjectUniqueness = projectDto.ProjectUniqueness;
            }
            var dimensionsDto = JsonConvert.DeserializeObject<DimensionsDto>(workspaceDto.WorkspaceDimensions);

            // System dimensions are added before user-defined ones, so Dimensions keeps that
            // order; blank or whitespace names are skipped, e.g. ["LOB", " ", "State"] adds two
            // entries.
            foreach (var system in dimensionsDto.System.Where(system => !string.IsNullOrWhiteSpace(system))) {
                projectViewModel.Dimensions.Add(system);
            }
            foreach (var userDefined in dimensionsDto.UserDefined.Where(userDefined => !string.IsNullOrWhiteSpace(userDefined))) {
                projectViewModel.Dimensions.Add(userDefined);
            }
            // Set only after both loops have run, so the flag marks a complete dimension list.
            projectViewModel.HasInitializedDimensions = true;

            // Update structure properties that are not saved directly in the ASFProject
            projectViewModel.Settings.UpdateProjectFromStructureChanges();
            ConfigureExhibits(projectViewModel, settings);

            // Segments are created after exhibits are configured and before statistics options are
            // read back and pushed to the engine.
            // Each segment follows the saved stochastic input choices (read above) as
            // InternalAddSegment adds it; its tables are written by id, not through the mapping.
            await projectViewModel.CreateSegments(projectDto, settings);

            // Initialize statistics options
            var statisticsOptions = projectViewModel.GetExhibitTypesStatistics(ExhibitType.All);
            statisticsOptions.AbbreviateLabels = settings.ExhibitSettings.AbbreviateStatisticsLabels;
            statisticsOptions.ExcludeAPInStats = settings.ExhibitSettings.ExcludeAllPriorRowInStatistics;
            XEngine.SetStatOptions(statisticsOptions);

            // Modify the look and feel of the graphs.
            InitializeGraphOptions(projectViewModel, settings);

            //Populate navigation
            projectViewModel.NavigationDefinition = settings.Navigation.ToString();

            //Populate factor libraries
            projectViewModel.HistoricalFactorsLibrariesAsString = settings.HistoricalFactorsLibrary.ToString();
            // Factor libraries are kept as JSON text produced by ToString on the settings tokens,
            // not as parsed objects.
            projectViewModel.ExternalFactorsLibrariesAsString = settings.ExternalFactorsLibrary.ToString();
            projectViewModel.SegmentExternalFactorsSetsAsString = settings.SegmentExternalFactorsSets.ToString();

            // Set exhibit defaults
            projectViewModel.ExhibitDefaultsSerializer = settings.ExhibitSettings?.ExhibitDefaults;

            // Set interpolation selections
            var interpolationSelection = settings.ExhibitSettings?.InterpolationSelectionForHistoricalFactors;
            // The historical interpolation selection is assigned only when the saved settings
            // contain one; otherwise the view model keeps its current value.
            if (interpolationSelection != null) {
                projectViewModel.InterpolationSelectionForHistoricals =
                    interpolationSelection.ToObject<InterpolationSelection>();
            }

            // Set the term discount
            if (ConvertToJObject(settings.TermDiscount) is JToken termDiscount) {
                // Reached only when ConvertToJObject returned an object; a blank term discount
                // gives null, the pattern match fails, and the term discount on the stochastic
                // tables is left as it was.
                projectViewModel.ProjectViewModelStochasticTables.SetTermDiscount(termDiscount.ToObject<TermDiscount>());
            }

            // Update stochastic tables as required
            UpdateAggregationStochasticData(settings);
            // Compilations are written as one collection, not table by table through export IDs
            // like the aggregation data above.
            UpdateCompilationStochasticData(projectViewModel.Compilations, settings);

            // Labels are refreshed once, after every stochastic table above has been written.
            ObjectManager.Instance.RefreshLabels();

            // If no object is registered under the structure export ID, or it is not a Structure,
            // structureChanged stays false and the load is treated as failed.
            var structure = objectManager.FindObjectFromExportID(eDataObjectType.Project_Structure) as Structure;
            var structureChanged = false;
            if (structure != null) {
                structureChanged = structure.StructureChanged();
            }

            if (structureChanged) {
                // Every object is resized first and then recalculated with an empty second
                // argument.
                objectManager.Resize(ObjectManager.BehaviorScope.ALL);
                objectManager.ReCalculate(ObjectManager.BehaviorScope.ALL, "");
            }
            else {
                // On failure the error is reported and null is returned, but navigation is still
                // refreshed below.
                ErrorHandler.Report("Failed to update structure information - project not loaded.");
                projectViewModel = null;
            }

            // Runs on both the success and failure paths, because it is a static call and does not
            // use the local view model.
            ProjectViewModel.RefreshNavigation();

            return projectViewModel;
        }

        /// <summary>
        /// Writes each aggregation-level stochastic token from the settings into the table
        /// registered under the matching export ID, with one call per table, 17 in all; the graph
        /// data goes to the unpaid graph table. It is public, so any caller must run it after those
        /// tables exist in the shared ObjectManager.
        /// </summary>
        public static void UpdateAggregationStochasticData(ProjectSettingsDto settings) {
            UpdateStochasticTable(settings.AggUserSelectedCorrelation,
                                  eDataObjectType.Aggregation_Assumptions_User_Selected_Correlation);
            UpdateStochasticTable(settings.AggRankCorrelation, eDataObjectType.Aggregation_Assumptions_Rank_Correlation);
            UpdateStochasticTable(settings.AggMlePaidPrior, eDataObjectType.Aggregation_Assumptions_MLE_PaidPrior);
            UpdateStochasticTable(settings.AggMlePaidAfter, eDataObjectType.Aggregation_Assumptions_MLE_PaidAfter);
            UpdateStochasticTable(settings.AggMleIncdPrior, eDataObjectType.Aggregation_Assumptions_MLE_IncdPrior);
            UpdateStochasticTable(settings.AggMleIncdAfter, eDataObjectType.Aggregation_Assumptions_MLE_IncdAfter);
            UpdateStochasticTable(settings.AggPairWisePaidPrior,
                                  eDataObjectType.Aggregation_Assumptions_PairWise_PaidPrior);
            UpdateStochasticTable(settings.AggPairWisePaidAfter,
                                  eDataObjectType.Aggregation_Assumptions_PairWise_PaidAfter);
            UpdateStochasticTable(settings.AggPairWiseIncdPrior,
                                  eDataObjectType.Aggregation_Assumptions_PairWise_IncdPrior);
            UpdateStochasticTable(settings.AggPairWiseIncdAfter,
                                  eDataObjectType.Aggregation_Assumptions_PairWise_IncdAfter);
            UpdateStochasticTable(settings.AggUnpaid, eDataObjectType.Aggregation_Unpaid);
            UpdateStochasticTable(settings.AggCashFlow, eDataObjectType.Aggregation_Cash_Flow);
            UpdateStochasticTable(settings.AggCdr, eDataObjectType.Aggregation_CDR);
            UpdateStochasticTable(settings.AggRunOff, eDataObjectType.Aggregation_RunOff);
            UpdateStochasticTable(settings.AggLossRatio, eDataObjectType.Aggregation_Loss_Ratios);
            UpdateStochasticTable(settings.AggMeanIncrementals, eDataObjectType.Aggregation_Mean_Incrementals);
            UpdateStochasticTable(settings.AggGraphData, eDataObjectType.UnpaidGraph_Graph);
        }

        /// <summary>
        /// The settings token goes through the same JObject conversion as the per-table path, so a
        /// blank compilations value reaches the serializer as null.
        /// </summary>
        private static void UpdateCompilationStochasticData(CompilationCollection compilations,
                                                            ProjectSettingsDto settings) {
            var compilationJsonSerializer = new StochasticDataJsonSerializer(true);
            compilationJsonSerializer.Deserialize(compilations, ConvertToJObject(settings.Compilations));
        }

        /// <summary>
        /// The table is found in the shared ObjectManager by export ID, so it has to be registered
        /// there before this is called; a blank token reaches Deserialize as null.
        /// </summary>
        public static void UpdateStochasticTable(JToken data, eDataObjectType exportId) {
            var stochasticTable = ObjectManager.Instance.FindObjectFromExportID(exportId);
            var stochasticTableDeserializer = new StochasticDataJsonSerializer(true);
            var value = ConvertToJObject(data);
            stochasticTableDeserializer.Deserialize(stochasticTable, value);
        }

        /// <summary>
        /// Normalizes a settings token that can hold either an embedded JSON object or a string
        /// containing JSON. For example, an object token comes back as a JObject directly, a string
        /// token holding {"rate":0.05} is parsed into a JObject, and a whitespace-only string
        /// yields null so that callers can skip it.
        /// </summary>
        private static JObject ConvertToJObject(JToken data) {
            // Value<T> tries to get the value and returns null if the data does not exist
            if (data.Type == JTokenType.Object) {
                return data.Value<JObject>();
            }

            var value = data.ToString();
            // Any non-blank text must be valid JSON object text, because JObject.Parse throws
            // otherwise.
            return string.IsNullOrWhiteSpace(value) ? null : JObject.Parse(value);
        }

        /// <summary>
        /// Captures the template and the modified flag in a closure instead of processing them now;
        /// the caller supplies the IObjectDefinitionManager when it invokes the closure. The
        /// closure merges the template into that manager and returns the IDs of changed tables, or
        /// null.
        /// </summary>
        internal static Func<IObjectDefinitionManager, IEnumerable<int>> InitTableLibrary(JObject template, bool isModified) {
            return (IObjectDefinitionManager odm) => {
                var tpl = new TemplateProcessor(odm);
                // The template has to be set on the processor before MergeTemplate runs against
                // the definition manager.
                tpl.SetUdoLibraryTemplate(template);
                tpl.MergeTemplate(false);

                // An explicit "changed" list in the template takes precedence over isModified,
                // even when isModified is false. Without that list, a modified library reports
                // every user-defined leaf of a primary type in the catalog, and an unmodified one
                // returns null. Example: {"changed":[4,9]} gives [4,9]; no "changed" key with
                // isModified true gives all user-defined primary leaf IDs.
                return GetChangedTables(template) ?? (isModified
                    ? odm.GetCatalogRoot()
                         .TraverseLeafs()
                         .Where(ci => ci.IsUserDefined && ci.DataObjectType.IsPrimaryType())
                         .Select(ci => ci.Id)
                    : null);
            };
        }

        private static IEnumerable<int> GetChangedTables(JObject template) {
            // A missing "changed" key yields null so that the caller's ?? fallback applies; a
            // present key is converted to a list of ints.
            return !template.TryGetValue("changed", out var changed) ? null : changed.ToObject<List<int>>();
        }

        /// <summary>
        /// Copies the deserialized settings onto the view model and its Settings object field by
        /// field, with no validation. ID here comes from the settings JSON, separate from the Id
        /// set from projectDto when the view model was constructed.
        /// </summary>
        public static void InitializeProjectSettings(ProjectViewModel projectViewModel, ProjectSettingsDto settings) {
            // Fill project settings
            projectViewModel.ID = settings.Id;
            projectViewModel.Settings.ProjectName = settings.ProjectName;
            projectViewModel.Settings.CompanyName = settings.CompanyName;
            projectViewModel.Settings.PrimaryAnalyst = settings.PrimaryAnalyst;
            projectViewModel.Settings.Description = settings.Description;
            projectViewModel.Settings.History = settings.History;
            //Populate the number of expoure and development periods along with the length.
            projectViewModel.Settings.nExpoPeriods = settings.NumberOfExposurePeriods;
            projectViewModel.Settings.nDevlPeriods = settings.NumberOfDevelopmentPeriods;
            // The exposure period length is stored as text, while the development period length is
            // assigned as is.
            projectViewModel.Settings.LenExpoPeriods = settings.LengthOfExposurePeriods.ToString();
            projectViewModel.Settings.LenDevlPeriods = settings.LengthOfDevelopmentPeriods;

            //Populate the ystart, mstart and last year + period criteria
            projectViewModel.Settings.FirstExposurePeriodYear = settings.YearOfFirstExposurePeriod;
            projectViewModel.Settings.FirstExposurePeriodEndMonth = settings.EndingMonthOfFirstExposurePeriod;
            projectViewModel.Settings.FirstDevelopmentMonth = settings.FirstDevelopmentAgeInMonths;
            projectViewModel.Settings.LenLastCalPeriod = settings.LengthOfLastCalendarPeriodInMonths;

            projectViewModel.ValuationDate = settings.DataSourceValuationDate;

            // The type name gets " Period" appended, e.g. "Accident" becomes "Accident Period".
            projectViewModel.Settings.ExpoTypeName = settings.ExposurePeriodType + " Period";
            projectViewModel.Settings.IsFirstExpPerIncAllPrior = settings.FirstExposurePeriodIncludesAllPrior;

            // Display/format settings
            InitializeProjectDisplayFormatSettings(projectViewModel.Settings.DisplaySettings, settings.ProjectDisplayFormatSettings);

            //Populate simulation options
            projectViewModel.Settings.nSimulations = settings.NumberOfSimulations;
            projectViewModel.Settings.Seed = settings.Seed;
            projectViewModel.Settings.EnDiscRate = settings.EnableDiscountRate;
            projectViewModel.Settings.SaveResultsOpt = settings.SaveResultsOpt;
            // ToArray copies the percentiles into a new array, so later changes to the DTO's
            // collection do not reach Settings.
            projectViewModel.Settings.Percentiles = settings.Percentiles.ToArray();

            //Populate with the valuation time horizon and correlation options
            projectViewModel.Settings.Horizon = settings.Horizon;
            projectViewModel.Settings.CorrType = settings.ResidCorrMethod;

            // The DTO flags are mapped into the view model's own DefaultModelSelections type, not
            // assigned directly.
            projectViewModel.Settings.DefaultModelSelections = CreateDefaultModelSelections(settings.DefaultModelSelections);

            projectViewModel.Settings.ProjectStatus = settings.ProjectStatus;
            projectViewModel.Settings.LastActivity = settings.LastActivity;
            projectViewModel.Settings.RunLocal = settings.RunLocal;
            projectViewModel.Settings.ModelName = settings.ModelName;
            projectViewModel.Settings.DiscountRate = settings.DiscountRate;

            projectViewModel.SourceDataServer = settings.SourceDataServer;
            projectViewModel.DataSourceRef = settings.DataSourceRef;
            projectViewModel.SerializedMeasureMap = settings.SerializedMeasureMap;
            projectViewModel.TreatMissingDataAsZero = settings.TreatMissingDataAsZero;
            projectViewModel.FillBlanksSerializer = settings.FillBlanks;
            projectViewModel.Settings.AllPriorAlgorithmSerializer = settings.AllPriorAlgorithm;
            projectViewModel.Settings.HideCollectionPreviewPane = settings.HideCollectionPreviewPane;

            projectViewModel.Settings.StochasticTableMapper.Serialized = settings.StochasticTableMapper;
        }

        /// <summary>
        /// Builds per-exhibit-type statistics in two passes, first into a dictionary keyed by
        /// ExhibitType and then into the view model. Statistic visibility is applied before either
        /// pass.
        /// </summary>
        internal static void ConfigureExhibits(ProjectViewModel projectViewModel, ProjectSettingsDto settings) {
            var statisticsOptions = new Dictionary<ExhibitType, StatOptions>();

            // Each display entry becomes an (Rpid, Displays) pair, the shape that
            // UpdateStatisticsVisibility takes.
            var displayStatistics = settings.ExhibitSettings.DisplaysStatistics.Select(displayStatistic =>
                new Tuple<int, bool>(displayStatistic.Rpid, displayStatistic.Displays)).ToList();
            projectViewModel.UpdateStatisticsVisibility(displayStatistics);

            foreach (var exhibitTypeStatistics in settings.ExhibitSettings.StatisticSettings) {
                var statOptions = new StatOptions();
                var statItems = new List<StatItem>();
                var exhibitTypeString = exhibitTypeStatistics.ExhibitType;
                // Enum.Parse throws on a name that is not an ExhibitType member, and the exception
                // propagates out of the project load; an exact member name such as "All" parses.
                var exhibitType = (ExhibitType)(Enum.Parse(typeof(ExhibitType), exhibitTypeString));

                foreach (var statistic in exhibitTypeStatistics.Statistics) {
                    var statItem = new StatItem();

                    // TryParse does not throw on an unknown statistic or weight name; the StatItem
                    // keeps whatever value it was constructed with.
                    if (Enum.TryParse(statistic.StatisticType, out StatTypeEnum statType))
                        statItem.StatType = statType;

                    if (Enum.TryParse(statistic.Weight, out StatWeightEnum statWeight))
                        statItem.Weight = statWeight;

                    statItem.ExclFirst = statistic.ExclFirst;
                    statItem.ExclLast = statistic.ExclLast;
                    statItem.InclZeros = statistic.InclZeros;
                    statItem.UseLast = statistic.UseLast;
                    statItem.ExclHiLow = statistic.ExclHiLow;

                    statItems.Add(statItem);
                }

                statOptions.Stats = statItems;

                statOptions.AbbreviateLabels = settings.ExhibitSettings.AbbreviateStatisticsLabels;
                statOptions.ExcludeAPInStats = settings.ExhibitSettings.ExcludeAllPriorRowInStatistics;

                // Dictionary.Add throws if the same exhibit type appears twice in
                // StatisticSettings.
                statisticsOptions.Add(exhibitType, statOptions);
            }

            // Only the Stats list is carried into the options handed to the view model; the two
            // flags set in the first pass are applied for all types at once by SetStatisticsFlags
            // below.
            foreach (var exhibitType in statisticsOptions.Keys) {
                var statOptions = new StatOptions {
                    Stats = statisticsOptions[exhibitType].Stats
                };

                projectViewModel.SetExhibitTypesStatistics(exhibitType, statOptions);
            }

            // Sets stat keys: ExcludeAPInStats, and AbbreviateLabels
            projectViewModel.SetStatisticsFlags(settings.ExhibitSettings.ExcludeAllPriorRowInStatistics,
                                                settings.ExhibitSettings.AbbreviateStatisticsLabels);
        }

        /// <summary>
        /// ChartDefaultOptions falls back to a fresh instance when the settings have none, while
        /// the style, option and assignment serializers are assigned as they come, nulls included.
        /// </summary>
        public static void InitializeGraphOptions(ProjectViewModel projectViewModel, ProjectSettingsDto settings) {
            projectViewModel.ChartDefaultOptions = settings.ChartDefaultOptions?.ToObject<ChartDefaultOptions>() ??
                                                   new ChartDefaultOptions();

            projectViewModel.ChartStylesSerializer = settings.ChartStyles;
            projectViewModel.ChartOptionsSerializer = settings.ChartOptions;
            projectViewModel.ChartStyleAssignmentSerializer = settings.ChartStyleAssignment;

            projectViewModel.ComparisonCharts = settings.ComparisonCharts;
        }

        /// <summary>
        /// Maps one flag from the DTO onto each field; the GLM paid-ultimate flag is taken from
        /// GeneralizedLinearModel rather than from a RunInclude-named field.
        /// </summary>
        public static DefaultModelSelections CreateDefaultModelSelections(
            DefaultModelSelectionsDto defaultModelSelectionsDto) {
            return new DefaultModelSelections {
                ODP_PaidCLEnable = defaultModelSelectionsDto.OdpPaidClEnable,
                ODP_IncdCLEnable = defaultModelSelectionsDto.OdpIncdClEnable,
                ODP_PaidBFEnable = defaultModelSelectionsDto.OdpPaidBfEnable,
                ODP_IncdBFEnable = defaultModelSelectionsDto.OdpIncdBfEnable,
                ODP_PaidCCEnable = defaultModelSelectionsDto.OdpPaidCcEnable,
                ODP_IncdCCEnable = defaultModelSelectionsDto.OdpIncdCcEnable,
                Mack_PaidUltimate_RunInclude = defaultModelSelectionsDto.MackPaidUltimateRunInclude,
                Mack_PaidTimeHorizon_RunInclude = defaultModelSelectionsDto.MackPaidTimeHorizonRunInclude,
                HayneMLE_BQ_Severity_RunInclude = defaultModelSelectionsDto.HayneMleBqSeverityRunInclude,
                HayneMLE_BQ_Frequency_RunInclude = defaultModelSelectionsDto.HayneMleBqFrequencyRunInclude,
                HayneMLE_CC_Severity_RunInclude = defaultModelSelectionsDto.HayneMleCcSeverityRunInclude,
                HayneMLE_CC_Frequency_RunInclude = defaultModelSelectionsDto.HayneMleCcFrequencyRunInclude,
                HayneMLE_CL_Severity_RunInclude = defaultModelSelectionsDto.HayneMleClSeverityRunInclude,
                HayneMLE_CL_Frequency_RunInclude = defaultModelSelectionsDto.HayneMleClFrequencyRunInclude,
                HayneMLE_HC_Severity_RunInclude = defaultModelSelectionsDto.HayneMleHcSeverityRunInclude,
                HayneMLE_HC_Frequency_RunInclude = defaultModelSelectionsDto.HayneMleHcFrequencyRunInclude,
                GLM_PaidUltimate_RunInclude = defaultModelSelectionsDto.GeneralizedLinearModel
            };
        }

        /// <summary>
        /// Writes onto the settings instance that was passed in rather than replacing it; the
        /// negative-number format is rebuilt as a new object by CreateNegativeNumberPatternColor.
        /// </summary>
        public static void InitializeProjectDisplayFormatSettings(ProjectDisplayFormatSettings projectDisplayFormatSettings,
                                                                  ProjectDisplayFormatSettingsDto projectDisplayFormatSettingsDto) {
            projectDisplayFormatSettings.NrOfDecimalPlaces = projectDisplayFormatSettingsDto.NrOfDecimalPlaces;
            projectDisplayFormatSettings.NrOfPercentDecimalPlaces = projectDisplayFormatSettingsDto.NrOfPercentDecimalPlaces;
            projectDisplayFormatSettings.Use1000Separator = projectDisplayFormatSettingsDto.Use1000Separator;
            projectDisplayFormatSettings.NegativeNumbersFormat =
                CreateNegativeNumberPatternColor(projectDisplayFormatSettingsDto.NegativeNumberPatternColor);
            projectDisplayFormatSettings.CurrencySymbol = projectDisplayFormatSettingsDto.CurrencySymbol;
            projectDisplayFormatSettings.CurrencySymbolPosition = projectDisplayFormatSettingsDto.CurrencySymbolPosition;
            projectDisplayFormatSettings.RowFormatDate = projectDisplayFormatSettingsDto.RowFormatDate;
            // IsRed is set on the display settings here and separately on the negative-number
            // pattern, each from its own DTO field.
            projectDisplayFormatSettings.IsRed = projectDisplayFormatSettingsDto.IsRed;
        }

        /// <summary>
        /// Builds a new pattern from the DTO's label, value and red flag, so the display settings
        /// do not hold the DTO itself.
        /// </summary>
        public static ProjectDisplayFormatSettings.NegativeNumberPatternColor CreateNegativeNumberPatternColor(
            NegativeNumberPatternColorDto negativeNumberPatternColorDto) {
            return new ProjectDisplayFormatSettings.NegativeNumberPatternColor {
                Label = negativeNumberPatternColorDto.Label,
                Value = negativeNumberPatternColorDto.Value,
                IsRed = negativeNumberPatternColorDto.IsRed
            };
        }
    }
}
