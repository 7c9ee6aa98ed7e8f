/*
 * Converts the in-memory project and segment view models into the DTOs used by the desktop
 * integration layer, flattening most settings into JSON strings or Json.NET tokens.
 * CreateProjectDto builds a ProjectSettingsDto through CreateProjectSettingsDto, then a chain of
 * Set* methods fills its JSON-valued members, and finally the whole settings object is serialized
 * into ProjectDto.ProjectSettings. CreateSegmentDto does the same per segment, using a
 * string-keyed dictionary instead of a typed settings object. Stochastic assumptions and results
 * are not read from the view models; they are fetched from the shared ObjectManager.Instance by
 * export id (and, for segments, by segment UID) and turned into JObjects by
 * StochasticDataJsonSerializer. Both DTOs capture their settings in one serialization step at the
 * end, so every member must be set before that call. The table shape descriptor takes its row and
 * column calendars from the segment model with the most extended periods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaBex.DesktopIntegration.Dtos;
using Prirebex.Model.Interface;
using Solrotec.ReservePro.Services;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models;
using Newtonsoft.Json;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Newtonsoft.Json.Linq;
using ExhibitType = Prirebex.Model.Interface.ExhibitType;
using InterpolationOptions = Solrotec.ReservePro.ObjectModel.InterpolationOptions;
using Solrotec.LossReserving.UI.ViewModel.Serialization;
using Solrotec.LossReserving.UI.ViewModel.Utility;
using Prirebex.Model.ReservePro;
using DefaultModelSelections = Solrotec.LossReserving.UI.ViewModel.Model.DefaultModelSelections;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration
{
    /// <summary>
    /// Holds no state of its own. Everything it reads comes from the view models passed in, or from
    /// the ObjectManager.Instance singleton, which the stochastic helpers query.
    /// </summary>
    public static class DtoFactory
    {
        /// <summary>
        /// The workspace id is passed through unchanged, and the identity, checkout and
        /// source-project fields are copied directly from the view model. All remaining project
        /// configuration ends up inside the single JSON string in ProjectSettings. Some of its
        /// values are also copied out to top-level DTO fields.
        /// </summary>
        public static ProjectDto CreateProjectDto(int workspaceId, ProjectViewModel projectViewModel)
        {
            var projectDto = new ProjectDto
            {
                WorkspaceId = workspaceId,
                ProjectId = projectViewModel.Id,
                ProjectName = projectViewModel.Name,
                TableLibraryVersion = projectViewModel.TableLibraryVersion,
                CheckedOutUser = projectViewModel.CheckedOutUser,
                CheckedOutTimestamp = projectViewModel.CheckedOutTimestamp,
                SourceProjectId = projectViewModel.SourceProjectId
            };

            // Starts from the plain field mapping and then attaches the exhibit settings, which
            // need their own lookups per exhibit type on the view model.
            var settingsDto = CreateProjectSettingsDto(projectViewModel);
            settingsDto.ExhibitSettings = CreateExhibitSettingsDto(projectViewModel);

            // Each footnote entry becomes one FootnoteDto with the dictionary key as Rpid. The
            // array follows the dictionary's enumeration order, and an empty dictionary gives an
            // empty array.
            settingsDto.GlobalFootnotes = projectViewModel.GlobalFootnotesDictionary
                .Select(f => new FootnoteDto() {Rpid = f.Key, Footnote = f.Value}).ToArray();

            // Each Set* call below writes a different member of settingsDto, so their order among
            // themselves does not matter. All of them must run before the SerializeObject call
            // further down, because anything assigned after it is not part of the saved JSON.
            SetGraphOptions(projectViewModel, settingsDto);
            SetNavigationDefinitions(projectViewModel, settingsDto);
            SetHistoricalFactorsLibrary(projectViewModel, settingsDto);
            SetExternalFactorsLibrary(projectViewModel, settingsDto);
            SetSegmentExternalFactorsSets(projectViewModel, settingsDto);
            SetTermDiscount(projectViewModel, settingsDto);
            // Unlike its neighbours, this call gets no view model. It pulls the project-level
            // aggregation objects straight from ObjectManager.Instance, so it saves whatever that
            // singleton currently holds.
            SetStochasticAggragationData(settingsDto);
            // The compilations come from the view model, but they are serialized with the same
            // StochasticDataJsonSerializer used for stochastic data.
            SetCompilationData(settingsDto, projectViewModel.Compilations);

            // Uses Json.NET's default settings, with property names as declared and no type names.
            // SetTermDiscount uses different serializer settings for its own nested string.
            projectDto.ProjectSettings = JsonConvert.SerializeObject(settingsDto);
            // These three values now appear twice: inside the ProjectSettings JSON and as separate
            // DTO fields. They are read from settingsDto, so they match the serialized copy.
            projectDto.ProjectDescription = settingsDto.Description;
            projectDto.Author = settingsDto.PrimaryAnalyst;
            projectDto.Notes = settingsDto.History;

            // Both audit fields are deliberately set to empty strings rather than left null.
            projectDto.CreatedBy = string.Empty;
            projectDto.UpdatedBy = string.Empty;

            return projectDto;
        }

        /// <summary>
        /// A mostly one-to-one copy from projectViewModel.Settings into DTO property names. A few
        /// values (data source, measure map, fill blanks, extended shapes) come from the view model
        /// itself rather than its Settings object. Nested DTOs for display format, default model
        /// selections and table shape are built by the helper methods below.
        /// </summary>
        public static ProjectSettingsDto CreateProjectSettingsDto(ProjectViewModel projectViewModel)
        {
            var projectSettings = projectViewModel.Settings;

            // ExposurePeriodType stores only the Name of ExpoType. Percentiles is materialized
            // into a new List with ToList. TableShape can be null when the project has no segments
            // (see BuildTableShapeDescriptor). StochasticTableMapper is stored in its already
            // serialized form.
            var projectSettingsDto = new ProjectSettingsDto
            {
                Id = projectViewModel.ID,
                ProjectName = projectSettings.ProjectName,
                CompanyName = projectSettings.CompanyName,
                PrimaryAnalyst = projectSettings.PrimaryAnalyst,
                Description = projectSettings.Description,
                History = projectSettings.History,
                NumberOfExposurePeriods = projectSettings.nExpoPeriods,
                NumberOfDevelopmentPeriods = projectSettings.nDevlPeriods,
                LengthOfExposurePeriods = projectSettings.ExpoPeriodLength,
                LengthOfDevelopmentPeriods = projectSettings.LenDevlPeriods,
                YearOfFirstExposurePeriod = projectSettings.FirstExposurePeriodYear,
                EndingMonthOfFirstExposurePeriod = projectSettings.FirstExposurePeriodEndMonth,
                FirstDevelopmentAgeInMonths = projectSettings.FirstDevelopmentMonth,
                LengthOfLastCalendarPeriodInMonths = projectSettings.LenLastCalPeriod,
                FirstDevelopmentAgeOfLastCalendarPeriod = projectSettings.LastDevPerOfLastExpoPer,
                ValuationDate = projectSettings.AsOfDateAsDateTime,
                LastDiagonalIsAPartialPeriod = projectSettings.IsLastDiagonalPartialPer,
                ExposurePeriodType = projectSettings.ExpoType.Name,
                FirstExposurePeriodIncludesAllPrior = projectSettings.IsFirstExpPerIncAllPrior,
                ProjectDisplayFormatSettings = CreateProjectDisplayFormatSettingsDto(projectSettings.DisplaySettings),
                NumberOfSimulations = projectSettings.nSimulations,
                Seed = projectSettings.Seed,
                EnableDiscountRate = projectSettings.EnDiscRate,
                SaveResultsOpt = projectSettings.SaveResultsOpt,
                Percentiles = projectSettings.Percentiles.ToList(),
                Horizon = projectSettings.Horizon,
                ResidCorrMethod = projectSettings.CorrType,
                DefaultModelSelections = CreateDefaultModelSelections(projectSettings.DefaultModelSelections),
                ProjectStatus = projectSettings.ProjectStatus,
                LastActivity = projectSettings.LastActivity,
                RunLocal = projectSettings.RunLocal,
                ModelName = projectSettings.ModelName,
                DiscountRate = projectSettings.DiscountRate,
                TableShape = BuildTableShapeDescriptor(projectViewModel),
                SourceDataServer = projectViewModel.SourceDataServer,
                DataSourceRef = projectViewModel.DataSourceRef,
                SerializedMeasureMap = projectViewModel.SerializedMeasureMap,
                TreatMissingDataAsZero = projectViewModel.TreatMissingDataAsZero,
                DataSourceValuationDate = projectViewModel.ValuationDate,
                FillBlanks = projectViewModel.FillBlanksSerializer,
                ExtendedShapes = projectViewModel.ExtendedShapesSerializer,
                AllPriorAlgorithm = projectSettings.AllPriorAlgorithmSerializer,
                HideCollectionPreviewPane = projectSettings.HideCollectionPreviewPane,
                StochasticTableMapper = projectSettings.StochasticTableMapper.Serialized
            };
            
            return projectSettingsDto;
        }

        /// <summary>
        /// Builds three layouts. The first is a payment-pattern column layout per segment that has
        /// a paid development axis. The second is a row and column layout for the incurred triangle
        /// of the longest segment model. The third is a wider column estimate covering that
        /// triangle plus its extended periods. It returns null when there are no segments.
        /// </summary>
        public static TableShape BuildTableShapeDescriptor(ProjectViewModel projectViewModel)
        {
            /* Compute the paid shape */

            // We'll work from the shape with the most extended periods, which should be the longest
            // paid development triangle for any segment.
            var paymentPatternColumns = new Dictionary<string, TableColumns>();
            // Holds the model with the greatest ExtendedPeriodCount seen so far. It drives the
            // incurred shape computed after the loop.
            ISegmentModel longestShape = null;
            foreach (var segment in projectViewModel.Segments)
            {
                // The comparison is strict, so when two models share the largest
                // ExtendedPeriodCount, the one met first in Segments stays selected.
                if (longestShape == null || segment.Model.ExtendedPeriodCount > longestShape.ExtendedPeriodCount)
                {
                    longestShape = segment.Model;
                }

                // The longest-shape update above runs before this check, so a segment without a
                // paid development axis still competes for longestShape. It just adds no
                // payment-pattern entry.
                var paidDevelopmentAxis = segment.Model.PaymentPatternDevelopmentAxis;
                if (paidDevelopmentAxis == null)
                    continue;

                // The calendar anchor is the first exposure start date of the longest model found
                // so far, which includes the current segment. Paid columns built earlier in the
                // loop may therefore use a different anchor than later ones.
                TableColumns paidColumns = BuildColumnsDescriptor(paidDevelopmentAxis,
                    longestShape.ExposureAxis.GetStartDate(0));
                // Entries are keyed by model Name. Dictionary.Add throws ArgumentException if two
                // segments with paid axes share a model name.
                paymentPatternColumns.Add(segment.Model.Name, paidColumns);
            }

            // Only reachable when Segments is empty, because the first segment always sets
            // longestShape. The caller then stores a null TableShape.
            if (longestShape == null)
            {
                return null;
            }

            /* Compute the incurred shape */
            var expo = longestShape.ExposureAxis;
            // The incurred shape uses the unextended DevelopmentAxis of the longest model, not its
            // extended axis.
            var dev = longestShape.DevelopmentAxis;
            // This is a period count, not a month value. It is passed as the second argument of
            // every GetAbsoluteIndex call below.
            int maxDevMonth = dev.Count;
            // One row per exposure period. rows and rowLengths are parallel arrays of the same
            // length.
            var rows = new DateTime[expo.Count];
            var rowLengths = new int[expo.Count];
            for (int i = 0; i < rows.Length; ++i)
            {
                // Each row is labelled by the end date of its exposure period. Its length is
                // whatever GetAbsoluteIndex returns for that period's start offset, with dev.Count
                // as the bound.
                rows[i] = expo.GetPeriodEnd(i);
                rowLengths[i] = dev.GetAbsoluteIndex(expo.GetStartOffset(i), maxDevMonth);
            }

            // Columns use the same exposure start anchor as the payment-pattern columns, so the
            // calendar dates across the descriptors line up for the longest model.
            var columns = BuildColumnsDescriptor(dev, expo.GetStartDate(0));
            // The axis only needs to be long enough to reach the end of the extended triangle. Its
            // last argument is (ExtendedPeriodCount + dev.Count - 1) * PeriodLength + InitialDev.
            // For example, 3 extended periods, 10 development periods, 12-month periods and
            // InitialDev 12 give (3 + 10 - 1) * 12 + 12 = 156.
            var pwShape = new DevelopmentAxis(string.Empty, dev.PeriodLength, projectViewModel.Structure.InitialDev,
                /* Only need the size so that cells block at the end of longest triangle */
                (longestShape.ExtendedPeriodCount + dev.Count - 1) * dev.PeriodLength + projectViewModel.Structure.InitialDev);
            // RowColumns is built from this wider axis, so it has more columns than Columns
            // whenever the longest model has extended periods.
            var cellsBlockEstimate = BuildColumnsDescriptor(pwShape, expo.GetStartDate(0));

            // PaymentPatternColumns is empty, not null, when no segment has a paid development
            // axis.
            return new TableShape
            {
                Rows = rows,
                RowLengths = rowLengths,
                Columns = columns,
                RowColumns = cellsBlockEstimate,
                PaymentPatternColumns = paymentPatternColumns
            };
        }

        /// <summary>
        /// Produces two parallel arrays with dev.Count entries each: the ending development month
        /// of every column, and the calendar date of that column measured from firstExpo. A
        /// zero-length axis yields two empty arrays.
        /// </summary>
        private static TableColumns BuildColumnsDescriptor(IRelativeAxis dev,
            DateTime firstExpo)
        {
            int columnCount = dev.Count;
            var columns = new TableColumns()
            {
                Development = new int[columnCount],
                Calendar = new DateTime[columnCount]
            };

            for (int i = 0; i < columnCount; ++i)
            {
                // GetEndMonth gives the development age at the end of column i, and
                // GetAbsoluteDate turns column i into a calendar date relative to the first
                // exposure start.
                columns.Development[i] = dev.GetEndMonth(i);
                columns.Calendar[i] = dev.GetAbsoluteDate(firstExpo, i);
            }

            return columns;
        }

        /// <summary>
        /// The navigation definition is converted to a JToken, so it nests as structured JSON in
        /// the settings rather than as a string.
        /// </summary>
        public static void SetNavigationDefinitions(ProjectViewModel projectViewModel, ProjectSettingsDto settingsDto)
        {
            settingsDto.Navigation = JToken.FromObject(projectViewModel.NavigationDefinition);
        }

        /// <summary>
        /// Unlike navigation, the library arrives as a string and JToken.FromObject wraps it as a
        /// JSON string value. In the final settings JSON it therefore appears as an escaped string
        /// that must be parsed a second time.
        /// </summary>
        public static void SetHistoricalFactorsLibrary(ProjectViewModel projectViewModel,
            ProjectSettingsDto settingsDto)
        {
            var libraryString = projectViewModel.GetHistoricalFactorsLibraryAsString();
            settingsDto.HistoricalFactorsLibrary = JToken.FromObject(libraryString);
        }

        /// <summary>
        /// Same string-wrapping pattern as the historical factors library, applied to the external
        /// factors library text.
        /// </summary>
        public static void SetExternalFactorsLibrary(ProjectViewModel projectViewModel, ProjectSettingsDto settingsDto)
        {
            var libraryString = projectViewModel.GetExternalFactorsLibraryAsString();
            settingsDto.ExternalFactorsLibrary = JToken.FromObject(libraryString);
        }

        /// <summary>
        /// Same string-wrapping pattern, applied to the mapping from segments to external factor
        /// sets.
        /// </summary>
        public static void SetSegmentExternalFactorsSets(ProjectViewModel projectViewModel,
            ProjectSettingsDto settingsDto)
        {
            var libraryString = projectViewModel.GetSegmentExternalFactorsSetsMappingsAsString();
            settingsDto.SegmentExternalFactorsSets = JToken.FromObject(libraryString);
        }

        /// <summary>
        /// The term discount is serialized compactly with camelCase property names.
        /// TypeNameHandling.Auto adds $type entries wherever a runtime type differs from the
        /// declared one. The resulting text is then stored as a string token, so a reader must use
        /// compatible settings when parsing it back.
        /// </summary>
        public static void SetTermDiscount(ProjectViewModel projectViewModel,
            ProjectSettingsDto settingsDto)
        {
            var libraryString = JsonConvert.SerializeObject(projectViewModel.ProjectViewModelStochasticTables.GetTermDiscount(), Formatting.None,
            new JsonSerializerSettings {ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver(), TypeNameHandling = TypeNameHandling.Auto});
            settingsDto.TermDiscount = JToken.FromObject(libraryString);
        }

        /// <summary>
        /// Looks up the project-level object registered under exportId in ObjectManager.Instance
        /// and serializes it to a JObject. The result reflects whatever state that singleton holds
        /// at call time.
        /// </summary>
        public static JObject PrepareStochasticDataForSave(eDataObjectType exportId)
        {
            var serializableObject = ObjectManager.Instance.FindObjectFromExportID(exportId);
            var serializer = new StochasticDataJsonSerializer(false);
            var json = serializer.Serialize(serializableObject);
            return json;
        }

        /// <summary>
        /// Serializes the compilation collection passed in, rather than an object looked up from
        /// ObjectManager.
        /// </summary>
        public static JObject PrepareCompilationDataForSave(CompilationCollection compilations)
        {
            var serializer = new StochasticDataJsonSerializer(false);
            var json = serializer.Serialize(compilations);
            return json;
        }

        /// <summary>
        /// Segment-scoped lookup: the object is found by segment UID and export id, with an empty
        /// string as the third argument.
        /// </summary>
        public static JObject PrepareSegmentStochasticDataForSave(string segmentUid, eDataObjectType exportId)
        {
            var serializableObject = ObjectManager.Instance.FindObjectFromExportID(segmentUid, exportId, "");
            var serializer = new StochasticDataJsonSerializer(false);
            var json = serializer.Serialize(serializableObject);
            return json;
        }

        /// <summary>
        /// Used for objects the segment holds directly (Mack, Hayne MLE, GLM), so no ObjectManager
        /// lookup takes place.
        /// </summary>
        public static JObject PrepareSegmentStochasticDataForSave(ISpecialSerializer obj)
        {
            var serializableObject = obj;
            var serializer = new StochasticDataJsonSerializer(false);
            var json = serializer.Serialize(serializableObject);
            return json;
        }

        /// <summary>
        /// Fills each aggregation member from one project-level export id. The assumption members
        /// come in prior/after pairs for paid and incurred, for both the MLE and the pairwise
        /// variants. These are not tied to any segment; segment-level stochastic data is saved in
        /// AddStochasticTablesDataIntoSegmentSettings instead.
        /// </summary>
        public static void SetStochasticAggragationData(ProjectSettingsDto settings)
        {
            settings.AggUserSelectedCorrelation =
                JToken.FromObject(
                    PrepareStochasticDataForSave(eDataObjectType.Aggregation_Assumptions_User_Selected_Correlation));
            settings.AggRankCorrelation =
                JToken.FromObject(
                    PrepareStochasticDataForSave(eDataObjectType.Aggregation_Assumptions_Rank_Correlation));
            settings.AggMlePaidPrior =
                JToken.FromObject(
                    PrepareStochasticDataForSave(eDataObjectType.Aggregation_Assumptions_MLE_PaidPrior));
            settings.AggMlePaidAfter =
                JToken.FromObject(
                    PrepareStochasticDataForSave(eDataObjectType.Aggregation_Assumptions_MLE_PaidAfter));
            settings.AggMleIncdPrior =
                JToken.FromObject(
                    PrepareStochasticDataForSave(eDataObjectType.Aggregation_Assumptions_MLE_IncdPrior));
            settings.AggMleIncdAfter =
                JToken.FromObject(
                    PrepareStochasticDataForSave(eDataObjectType.Aggregation_Assumptions_MLE_IncdAfter));
            settings.AggPairWisePaidPrior =
                JToken.FromObject(
                    PrepareStochasticDataForSave(eDataObjectType.Aggregation_Assumptions_PairWise_PaidPrior));
            settings.AggPairWisePaidAfter =
                JToken.FromObject(
                    PrepareStochasticDataForSave(eDataObjectType.Aggregation_Assumptions_PairWise_PaidAfter));
            settings.AggPairWiseIncdPrior =
                JToken.FromObject(
                    PrepareStochasticDataForSave(eDataObjectType.Aggregation_Assumptions_PairWise_IncdPrior));
            settings.AggPairWiseIncdAfter =
                JToken.FromObject(
                    PrepareStochasticDataForSave(eDataObjectType.Aggregation_Assumptions_PairWise_IncdAfter));
            // The aggregation result tables (unpaid, cash flow, CDR, run-off, loss ratios, mean
            // incrementals) each map to their own Aggregation_* export id.
            settings.AggUnpaid = JToken.FromObject(PrepareStochasticDataForSave(eDataObjectType.Aggregation_Unpaid));
            settings.AggCashFlow =
                JToken.FromObject(PrepareStochasticDataForSave(eDataObjectType.Aggregation_Cash_Flow));
            settings.AggCdr = JToken.FromObject(PrepareStochasticDataForSave(eDataObjectType.Aggregation_CDR));
            settings.AggRunOff = JToken.FromObject(PrepareStochasticDataForSave(eDataObjectType.Aggregation_RunOff));
            settings.AggLossRatio =
                JToken.FromObject(PrepareStochasticDataForSave(eDataObjectType.Aggregation_Loss_Ratios));
            settings.AggMeanIncrementals =
                JToken.FromObject(PrepareStochasticDataForSave(eDataObjectType.Aggregation_Mean_Incrementals));
            // UnpaidGraph_Graph is looked up here without a segment UID. The segment settings use
            // the same export id with a segment UID under the OdpSummaryUnpaidGraph key.
            settings.AggGraphData =
                JToken.FromObject(PrepareStochasticDataForSave(eDataObjectType.UnpaidGraph_Graph));
        }

        /// <summary>
        /// Private because CreateProjectDto is its only caller. It stores the serialized
        /// compilations as a token in the settings.
        /// </summary>
        private static void SetCompilationData(
            ProjectSettingsDto settings,
            CompilationCollection compilations)
        {
            settings.Compilations =
                JToken.FromObject(PrepareCompilationDataForSave(compilations));
        }

        /// <summary>
        /// Only ChartDefaultOptions is converted to a JToken here. The style, option and assignment
        /// values are taken from the view model's serializer properties as they are, and
        /// ComparisonCharts is copied directly.
        /// </summary>
        public static void SetGraphOptions(ProjectViewModel projectViewModel, ProjectSettingsDto settingsDto)
        {
            settingsDto.ChartDefaultOptions = JToken.FromObject(projectViewModel.ChartDefaultOptions);
            settingsDto.ChartStyles = projectViewModel.ChartStylesSerializer;
            settingsDto.ChartOptions = projectViewModel.ChartOptionsSerializer;
            settingsDto.ChartStyleAssignment = projectViewModel.ChartStyleAssignmentSerializer;
            settingsDto.ComparisonCharts = projectViewModel.ComparisonCharts;
        }

        /// <summary>
        /// Builds the statistic settings for one exhibit type. The type is stored by its ToString
        /// name, followed by one ExhibitStatisticsDto for each StatItem the view model reports for
        /// that type.
        /// </summary>
        private static ExhibitStatisticSettingsDto CreateExhibitStatisticSettingsDto(
            ProjectViewModel projectViewModel, ExhibitType exhibitType)
        {
            var exhibitTypeSettings = new ExhibitStatisticSettingsDto();

            // Configure the exhibit type
            exhibitTypeSettings.ExhibitType = exhibitType.ToString();

            // Configure the statistic settings for this type
            StatOptions statOptions = projectViewModel.GetExhibitTypesStatistics(exhibitType);
            // The array is sized from Stats.Count and filled by a running index, so entries keep
            // the enumeration order of Stats. A type with no statistics gets an empty array.
            exhibitTypeSettings.Statistics = new ExhibitStatisticsDto[statOptions.Stats.Count];
            int counter = 0;
            foreach (StatItem stat in statOptions.Stats)
            {
                ExhibitStatisticsDto statSettings = CreateExhibitStatisticsDto(stat);
                exhibitTypeSettings.Statistics[counter] = statSettings;
                counter++;
            }

            return exhibitTypeSettings;
        }


        /// <summary>
        /// StatType and Weight are stored as strings produced by ToString. The inclusion and
        /// exclusion flags are copied as they are.
        /// </summary>
        public static ExhibitStatisticsDto CreateExhibitStatisticsDto(StatItem stat)
        {
            return new ExhibitStatisticsDto()
            {
                StatisticType = stat.StatType.ToString(),
                Weight = stat.Weight.ToString(),
                UseLast = stat.UseLast,
                ExclHiLow = stat.ExclHiLow,
                ExclFirst = stat.ExclFirst,
                ExclLast = stat.ExclLast,
                InclZeros = stat.InclZeros
            };
        }

        /// <summary>
        /// Combines the global exhibit flags, the per-type statistic settings, the list of rows
        /// that show or hide statistics, and optional interpolation options into a single
        /// ExhibitSettingsDto.
        /// </summary>
        public static ExhibitSettingsDto CreateExhibitSettingsDto(ProjectViewModel projectViewModel)
        {
            var exhibitSettings = new ExhibitSettingsDto();

            // Configure the abbreviate statistic label option
            exhibitSettings.AbbreviateStatisticsLabels = projectViewModel.AbbreviateStatisticLabels;

            // Configure the exclude all prior option for statistics
            exhibitSettings.ExcludeAllPriorRowInStatistics = projectViewModel.ExcludeAllPriorRowFromStatistics;

            // Configure the individual exhibit type statistic settings
            List<ExhibitStatisticSettingsDto> statisticSettings = new List<ExhibitStatisticSettingsDto>();
            // Paid frequency
            ExhibitStatisticSettingsDto paidFrequencySettings =
                CreateExhibitStatisticSettingsDto(projectViewModel, ExhibitType.PaidFrequency);
            // The four exhibit types are always added in this fixed order: paid frequency,
            // incurred frequency, paid severity, incurred severity.
            statisticSettings.Add(paidFrequencySettings);
            // Incurred frequence
            ExhibitStatisticSettingsDto incurredFrequencySettings =
                CreateExhibitStatisticSettingsDto(projectViewModel, ExhibitType.IncurredFrequency);
            statisticSettings.Add(incurredFrequencySettings);
            // Paid severity
            ExhibitStatisticSettingsDto paidSeveritySettings =
                CreateExhibitStatisticSettingsDto(projectViewModel, ExhibitType.PaidSeverity);
            statisticSettings.Add(paidSeveritySettings);
            // incurred severity
            ExhibitStatisticSettingsDto incurredSeveritySettings =
                CreateExhibitStatisticSettingsDto(projectViewModel, ExhibitType.IncurredSeverity);
            statisticSettings.Add(incurredSeveritySettings);
            // Put it all together
            exhibitSettings.StatisticSettings = statisticSettings.ToArray();

            // Configure the display information for the rows of each exhibit
            var showDisplayRPIDs = projectViewModel.GetExhibitStatisticsVisibility(true);
            // The two calls split the rows by visibility flag, so each RPID is expected in at most
            // one of the two lists.
            var noShowRPIDs = projectViewModel.GetExhibitStatisticsVisibility(false);
            List<ExhibitDislaysStatisticsDto>
                displaySetting = showDisplayRPIDs.Select(rpid => new ExhibitDislaysStatisticsDto() {Displays = true, Rpid = rpid}).ToList();
            // Rows that display statistics come first, followed by the hidden ones. Order within
            // each group follows the sequence returned by the view model.
            displaySetting.AddRange(noShowRPIDs.Select(rpid => new ExhibitDislaysStatisticsDto() {Displays = false, Rpid = rpid}));
            exhibitSettings.DisplaysStatistics = displaySetting.ToArray();

            // Configure the Interpolation Options IF they exist
            List<ExhibitInterpolatedStatisticSettingsDto> interpolatedStatisticSettings =
                new List<ExhibitInterpolatedStatisticSettingsDto>();
            // Interpolation options come from XEngine rather than the view model. When it returns
            // null, the three interpolation flags and InterpolatedStatisticSettings keep whatever
            // values the DTO starts with.
            InterpolationOptions interpolationOptions = XEngine.CreateInterpolationOptions();
            if (interpolationOptions != null)
            {
                exhibitSettings.AbbreviateInterpolatedStatisticLabels = interpolationOptions.AbbreviateLabels;
                exhibitSettings.DisplayInterpolationOnExhibits = interpolationOptions.DisplayInterpolationOnExhibits;
                exhibitSettings.UseInterpolatedFactorsInMethods = interpolationOptions.UseInterpolatedFactorsInMethods;

                // Each selection is reduced to the string names of its input type and curve type.
                // Any other data a selection carries is not saved here.
                foreach (var selection in interpolationOptions.Selections)
                {
                    ExhibitInterpolatedStatisticSettingsDto interpolationSettings =
                        new ExhibitInterpolatedStatisticSettingsDto();
                    interpolationSettings.Input = selection.InputType.ToString();
                    interpolationSettings.CurveFit = selection.CurveType.ToString();
                    interpolatedStatisticSettings.Add(interpolationSettings);
                }

                // Assigned only inside the non-null branch, so an empty selection list gives an
                // empty array, while missing options leave the member unset.
                exhibitSettings.InterpolatedStatisticSettings = interpolatedStatisticSettings.ToArray();
            }

            // Configure the each default exhibit type - it's simply serialized and saved in the project. However,
            // we need a way to handle new settings when they are introduced - for now simply surface an explicit
            // property in the dto
            exhibitSettings.ExhibitDefaults = projectViewModel.ExhibitDefaultsSerializer;
            // The interpolation selection for historical factors is kept as structured JSON.
            // Exhibit defaults are taken from the view model's serializer property unchanged.
            exhibitSettings.InterpolationSelectionForHistoricalFactors =
                JToken.FromObject(projectViewModel.InterpolationSelectionForHistoricals);

            return exhibitSettings;
        }

        /// <summary>
        /// A straight copy of the number and date display format settings. The negative-number
        /// pattern is converted separately into its own nested DTO.
        /// </summary>
        public static ProjectDisplayFormatSettingsDto CreateProjectDisplayFormatSettingsDto(ProjectDisplayFormatSettings settings)
        {
            var displaySetting = new ProjectDisplayFormatSettingsDto
            {
                NrOfDecimalPlaces = settings.NrOfDecimalPlaces,
                NrOfPercentDecimalPlaces = settings.NrOfPercentDecimalPlaces,
                Use1000Separator = settings.Use1000Separator,
                NegativeNumberPatternColor = CreateNegativeNumberPatternColorDto(settings.NegativeNumbersFormat),
                CurrencySymbol = settings.CurrencySymbol,
                CurrencySymbolPosition = settings.CurrencySymbolPosition,
                RowFormatDate = settings.RowFormatDate,
                IsRed = settings.IsRed
            };

            return displaySetting;
        }

        /// <summary>
        /// Copies the label, value and red flag of the negative-number pattern.
        /// </summary>
        public static NegativeNumberPatternColorDto CreateNegativeNumberPatternColorDto(
            ProjectDisplayFormatSettings.NegativeNumberPatternColor settings)
        {
            var displaySetting = new NegativeNumberPatternColorDto
            {
                Label = settings.Label,
                Value = settings.Value,
                IsRed = settings.IsRed
            };
            return displaySetting;
        }

        /// <summary>
        /// Maps each flag of the view-model selections onto the PascalCase DTO property. The
        /// GeneralizedLinearModel flag is taken from GLM_PaidUltimate_RunInclude.
        /// </summary>
        public static DefaultModelSelectionsDto CreateDefaultModelSelections(DefaultModelSelections selections)
        {
            var defaultSelections = new DefaultModelSelectionsDto
            {
                OdpPaidClEnable = selections.ODP_PaidCLEnable,
                OdpIncdClEnable = selections.ODP_IncdCLEnable,
                OdpPaidBfEnable = selections.ODP_PaidBFEnable,
                OdpIncdBfEnable = selections.ODP_IncdBFEnable,
                OdpPaidCcEnable = selections.ODP_PaidCCEnable,
                OdpIncdCcEnable = selections.ODP_IncdCCEnable,
                MackPaidUltimateRunInclude = selections.Mack_PaidUltimate_RunInclude,
                MackPaidTimeHorizonRunInclude = selections.Mack_PaidTimeHorizon_RunInclude,
                HayneMleBqSeverityRunInclude = selections.HayneMLE_BQ_Severity_RunInclude,
                HayneMleBqFrequencyRunInclude = selections.HayneMLE_BQ_Frequency_RunInclude,
                HayneMleCcSeverityRunInclude = selections.HayneMLE_CC_Severity_RunInclude,
                HayneMleCcFrequencyRunInclude = selections.HayneMLE_CC_Frequency_RunInclude,
                HayneMleClSeverityRunInclude = selections.HayneMLE_CL_Severity_RunInclude,
                HayneMleClFrequencyRunInclude = selections.HayneMLE_CL_Frequency_RunInclude,
                HayneMleHcSeverityRunInclude = selections.HayneMLE_HC_Severity_RunInclude,
                HayneMleHcFrequencyRunInclude = selections.HayneMLE_HC_Frequency_RunInclude,
                GeneralizedLinearModel = selections.GLM_PaidUltimate_RunInclude
            };

            return defaultSelections;
        }

        /// <summary>
        /// Only id, name and description become typed DTO fields. Everything else about the segment
        /// goes into a string-keyed dictionary, which is serialized into SegmentSettings at the
        /// end. The stochastic entries are added by AddStochasticTablesDataIntoSegmentSettings.
        /// </summary>
        public static SegmentDto CreateSegmentDto(Segment segment)
        {
            var segmentDto = new SegmentDto
            {
                SegmentId = segment.Id,
                SegmentName = segment.Name,
                SegmentDescription = segment.Description
            };

            // Dictionary.Add throws on a duplicate key. Every key added here and in
            // AddStochasticTablesDataIntoSegmentSettings must therefore be distinct.
            Dictionary<string, object> settings = new Dictionary<string, object>();
            settings.Add("Uid", segment.UID);
            // The period count is stored as a string, while the extrapolation labels below use it
            // as an integer length.
            settings.Add("NumberOfPeriodsForPaymentPatternExtrapolation", segment.NumberOfPeriodsForPaymentPatternExtrapolation.ToString());

            // The local named ISegmentModel simply holds segment.Model. Its first exposure start
            // date anchors the extrapolation labels.
            var ISegmentModel = segment.Model;
            var firstAY = ISegmentModel.ExposureAxis.GetStartDate(0);
            // One label per extrapolated period, taken from the last N columns of the extended
            // development axis. With an extended axis of 15 columns and N = 3, the start offset is
            // 12 and the labels are the dates of columns 12, 13 and 14. N = 0 gives an empty
            // array.
            var columnLabels = new DateTime[segment.NumberOfPeriodsForPaymentPatternExtrapolation];
            for (int i = 0; i < segment.NumberOfPeriodsForPaymentPatternExtrapolation; i++)
            {
                // The offset depends only on the counts, so it is the same on every iteration. It
                // picks the first of the trailing N columns.
                var startOffset = segment.Model.ExtendedDevelopmentAxis.Count - segment.NumberOfPeriodsForPaymentPatternExtrapolation;
                columnLabels[i] =
                    segment.Model.ExtendedDevelopmentAxis.GetAbsoluteDate(firstAY, startOffset + i);
            }
            
            // Values like the label array and plain strings are serialized by Json.NET when the
            // whole dictionary is written. The string values nest as escaped JSON text, while
            // JObject and JToken values nest as structured JSON.
            settings.Add("ExtrapolationColumnLabels", columnLabels);

            // Dimension values
            var serializedDv = Newtonsoft.Json.JsonConvert.SerializeObject(segment.GetDimensionValues());
            settings.Add("Dimensions", serializedDv);

            // Graph Options
            settings.Add("ChartOptions", segment.ChartOptionsSerializer);

            // Calculations
            settings.AddIfNotNull("Calculation", CalculatedSegmentDefinitionSerializer.Serialize(segment.CalculatedSegmentDefinition)); //JObject

            // Segment as imported from csv file?
            settings.Add("SerializedDataLink", segment.SerializedDataLink);
            // Serialized classes and the default-selection flag are stored alongside the data
            // link, exactly as the segment provides them.
            settings.Add("SerializedClasses", segment.SerializedClasses);
            settings.Add("UseDefaultModelSelections", segment.UseDefaultModelSelections);

            // Exhibit heat map options
            List<ExhibitHeatMap> exhibitHeatMaps = GetExhibitHeatMaps(segment);
            // The heat map list and the locked tables are converted to tokens, so they nest as
            // structured JSON rather than strings.
            settings.Add("ExhibitHeatMaps", JToken.FromObject(exhibitHeatMaps));

            // Locked tables
            settings.Add("LockedTables", JToken.FromObject(segment.LockedTables));

            // Tables of Data mapping
            settings.Add("SerializedMeasureMappingsForTables", segment.SerializedTodMappings);

            // Adds the stochastic entries into the same dictionary before the model-level keys
            // below. None of its keys may clash with those already added.
            AddStochasticTablesDataIntoSegmentSettings(segment, settings);
            // These four values come from the segment model, not the segment.
            // FD_InputSourceDictionary is stored under the key FormulaDrivenAssociations2.
            settings.Add("PaymentPatternAgeIncrement", ISegmentModel.PaymentPatternAgeIncrement);
            settings.Add("PaymentPatternNumExtrapolation", ISegmentModel.PaymentPatternNumExtrapolation);
            settings.Add("FormulaDrivenAssociations2", JToken.FromObject(ISegmentModel.FD_InputSourceDictionary));
            settings.Add("DisplayOrder", ISegmentModel.DisplayOrder);
          
            // This single serialization captures the whole dictionary, so any key added after this
            // line would not be saved.
            segmentDto.SegmentSettings = Newtonsoft.Json.JsonConvert.SerializeObject(settings);

            // As with projects, the audit fields are set to empty strings.
            segmentDto.CreatedBy = string.Empty;
            segmentDto.UpdatedBy = string.Empty;

            return segmentDto;
        }

        /// <summary>
        /// Produces one entry per key of ExhibitViewStates, carrying the RPID and its ShowHeatMap
        /// flag, in the dictionary's enumeration order. An empty state dictionary yields an empty
        /// list.
        /// </summary>
        public static List<ExhibitHeatMap> GetExhibitHeatMaps(Segment segment)
        {
            List<ExhibitHeatMap> exhibitHeatMaps = new List<ExhibitHeatMap>();
            // Each key is read back through the indexer, so the value comes from the same
            // dictionary being enumerated.
            foreach (int key in segment.ExhibitViewStates.Keys)
            {
                ExhibitHeatMap exhibitHeatMap = new ExhibitHeatMap()
                {
                    Rpid = key,
                    ShowHeatMap = segment.ExhibitViewStates[key].ShowHeatMap
                };
                exhibitHeatMaps.Add(exhibitHeatMap);
            }

            return exhibitHeatMaps;
        }

        /// <summary>
        /// Adds about a hundred stochastic entries to the segment settings. Each entry is a JObject
        /// produced by PrepareSegmentStochasticDataForSave. Mack, Hayne and GLM are serialized from
        /// objects the segment holds; every other entry is looked up in ObjectManager by this
        /// segment's UID and an export id.
        /// </summary>
        public static void AddStochasticTablesDataIntoSegmentSettings(Segment segment, Dictionary<string, object> settings)
        {
            string segmentUid = segment.UID;
            // Serialized through the overload that takes the object itself, so their state comes
            // from the segment rather than from the ObjectManager registry.
            settings.Add("Mack", PrepareSegmentStochasticDataForSave(segment.Mack));
            settings.Add("Hayne", PrepareSegmentStochasticDataForSave(segment.HayneMLE));
            // From here on, every entry is a lookup by segment UID. The dictionary key names the
            // saved table and need not match the export id name.
            settings.Add("MackCdr", PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Mack_PTH_CDR));
            settings.Add("OdpBfModelOption",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.BF_ModelOptions));
            settings.Add("OdpCcModelOption",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.CC_ModelOptions));
            settings.Add("OdpClModelOption",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.CL_ModelOptions));
            // Bornhuetter-Ferguson bootstrap options are saved separately for paid and incurred.
            // Cape Cod bootstrap options appear further down under their own key.
            settings.Add("OdpBootstrapModelOptionsBfPaid",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Paid));
            settings.Add("OdpBootstrapModelOptionsBfIncd",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Incd));
            // The summary group saves model weights, deterministic calculations, results by model,
            // and the unpaid, cash flow, CDR, run-off, loss ratio and mean incremental tables,
            // plus two graphs.
            settings.Add("OdpModelWeights",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Summary_Assumptions_Model_Weights));
            settings.Add("OdpSummaryDeterministicCalculation",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.Summary_Deterministic_Calculations));
            settings.Add("OdpSummaryResultsByModel",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Summary_Of_Results_By_Model));
            settings.Add("OdpSummaryUnpaid",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Summary_Unpaid));
            settings.Add("OdpSummaryCashFlow",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Summary_Cash_Flow));
            settings.Add("OdpSummaryCdr", PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Summary_CDR));
            settings.Add("OdpSummaryRunOff",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Summary_RunOff));
            settings.Add("OdpSummaryLossRatios",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Summary_Loss_Ratios));
            settings.Add("OdpSummaryMeanIncrementals",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.Summary_Mean_Incrementals));
            settings.Add("OdpSummaryDistributionGraph",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.SummaryDistribution_Graphs));
            settings.Add("OdpSummaryUnpaidGraph",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.UnpaidGraph_Graph));
            // Model selections are saved per segment here. The project-level defaults are copied
            // separately in CreateDefaultModelSelections.
            settings.Add("ModelSelections",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.ModelSelections));
            settings.Add("BootstrapModelOptionsCapeCodAsString",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.ODP_Bootstrap_Model_Options_Cape_Cod));
            // The paid diagnostics cover age-to-age factors, residuals, actual versus expected,
            // outliers, heteroscedasticity-adjusted residuals, fitted incrementals, tail factor
            // options, heteroscedasticity, incrementals, fit statistics, and bootstrap tail,
            // extrapolation and standard deviation tables.
            settings.Add("OdpPaidAgeToAgeLoss",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Paid_Age_To_Age_Factors));
            settings.Add("OdpPaidLossResiduals",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Paid_Loss_Residual));
            settings.Add("OdpPaidLossActualVsExpected",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.Paid_Loss_ActualVsExpectedTriangle));
            settings.Add("OdpPaidLossOutlier",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Paid_Loss_Outlier));
            settings.Add("OdpPaidLossHSPResiduals",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.Paid_Loss_HeteroAdjustedResidualsTriangle));
            settings.Add("OdpPaidLossFittedIncrementals",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.Paid_Loss_FittedIncrementalsTriangle));
            settings.Add("OdpPaidTailFactor",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Paid_TailFactorOptions));
            settings.Add("OdpPaidHeteroscedasticity",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.Paid_Loss_Heteroscedasticity));
            settings.Add("OdpPaidLossIncremental",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Paid_Loss_Incremental));
            settings.Add("OdpPaidLossFitStatistics",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Paid_Loss_FitStatistics));
            settings.Add("OdpBootstrapPaidLossTailFactors",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.ODP_Bootstrap_Paid_Loss_Tail_Factors));
            settings.Add("OdpBootstrapPaidLossExtrapolation",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.ODP_Bootstrap_Paid_Loss_Extrapolation));
            settings.Add("OdpBootstrapPaidLossStandardDeviation",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.ODP_Bootstrap_Paid_Loss_Standard_Deviation));
            // The incurred diagnostics use the same set of keys as the paid block above, with Incd
            // in place of Paid, and the matching Incd_* export ids.
            settings.Add("OdpIncdAgeToAgeLoss",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Incd_Age_To_Age_Factors));
            settings.Add("OdpIncdLossResiduals",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Incd_Loss_Residual));
            settings.Add("OdpIncdLossActualVsExpected",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.Incd_Loss_ActualVsExpectedTriangle));
            settings.Add("OdpIncdLossOutlier",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Incd_Loss_Outlier));
            settings.Add("OdpIncdLossHSPResiduals",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.Incd_Loss_HeteroAdjustedResidualsTriangle));
            settings.Add("OdpIncdLossFittedIncrementals",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.Incd_Loss_FittedIncrementalsTriangle));
            settings.Add("OdpIncdTailFactor",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Incd_TailFactorOptions));
            settings.Add("OdpIncdHeteroscedasticity",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.Incd_Loss_Heteroscedasticity));
            settings.Add("OdpIncdLossIncremental",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Incd_Loss_Incremental));
            settings.Add("OdpIncdLossFitStatistics",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Incd_Loss_FitStatistics));
            settings.Add("OdpBootstrapIncdLossTailFactors",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.ODP_Bootstrap_Incd_Loss_Tail_Factors));
            settings.Add("OdpBootstrapIncdLossExtrapolation",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.ODP_Bootstrap_Incd_Loss_Extrapolation));
            settings.Add("OdpBootstrapIncdLossStandardDeviation",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.ODP_Bootstrap_Incd_Loss_Standard_Deviation));
            // Closed claims and the normality and residual graphs are saved once per segment, not
            // split by paid and incurred.
            settings.Add("OdpClosedClaims",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Closed_Claims));
            settings.Add("OdpNormalityGraphs",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Normality_Graphs));
            settings.Add("OdpResidualGraphs",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Residual_Graphs));
            settings.Add("OdpResidualRelativeGraphs",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.ResidualRelative_Graphs));
            // Each of the six paid and incurred method blocks (BF, CC, CL) saves the same seven
            // tables: deterministic calculations, unpaid, cash flow, CDR, run-off, loss ratios and
            // mean incrementals.
            settings.Add("OdpPaidBfDeterministicCalculations",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.PaidBF_Deterministic_Calculations));
            settings.Add("OdpPaidBfUnpaid",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.PaidBF_Unpaid));
            settings.Add("OdpPaidBfCashFlow",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.PaidBF_Cash_Flow));
            settings.Add("OdpPaidBfCdr",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.PaidBF_CDR));
            settings.Add("OdpPaidBfRunOff",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.PaidBF_RunOff));
            settings.Add("OdpPaidBfLossRatios",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.PaidBF_Loss_Ratios));
            settings.Add("OdpPaidBfMeanIncrementals",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.PaidBF_Mean_Incrementals));
            // Paid Cape Cod block, with the same seven tables as the paid BF block.
            settings.Add("OdpPaidCcDeterministicCalculations",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.PaidCC_Deterministic_Calculations));
            settings.Add("OdpPaidCcUnpaid",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.PaidCC_Unpaid));
            settings.Add("OdpPaidCcCashFlow",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.PaidCC_Cash_Flow));
            settings.Add("OdpPaidCcCdr",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.PaidCC_CDR));
            settings.Add("OdpPaidCcRunOff",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.PaidCC_RunOff));
            settings.Add("OdpPaidCcLossRatios",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.PaidCC_Loss_Ratios));
            settings.Add("OdpPaidCcMeanIncrementals",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.PaidCC_Mean_Incrementals));
            // Paid chain ladder block, with the same seven tables.
            settings.Add("OdpPaidClDeterministicCalculations",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.PaidCL_Deterministic_Calculations));
            settings.Add("OdpPaidClUnpaid",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.PaidCL_Unpaid));
            settings.Add("OdpPaidClCashFlow",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.PaidCL_Cash_Flow));
            settings.Add("OdpPaidClCdr",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.PaidCL_CDR));
            settings.Add("OdpPaidClRunOff",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.PaidCL_RunOff));
            settings.Add("OdpPaidClLossRatios",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.PaidCL_Loss_Ratios));
            settings.Add("OdpPaidClMeanIncrementals",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.PaidCL_Mean_Incrementals));
            // Incurred blocks follow, in the same BF, CC, CL order and with the same seven tables
            // each.
            settings.Add("OdpIncdBfDeterministicCalculations",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.IncdBF_Deterministic_Calculations));
            settings.Add("OdpIncdBfUnpaid",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.IncdBF_Unpaid));
            settings.Add("OdpIncdBfCashFlow",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.IncdBF_Cash_Flow));
            settings.Add("OdpIncdBfCdr",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.IncdBF_CDR));
            settings.Add("OdpIncdBfRunOff",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.IncdBF_RunOff));
            settings.Add("OdpIncdBfLossRatios",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.IncdBF_Loss_Ratios));
            settings.Add("OdpIncdBfMeanIncrementals",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.IncdBF_Mean_Incrementals));
            // Incurred Cape Cod block.
            settings.Add("OdpIncdCcDeterministicCalculations",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.IncdCC_Deterministic_Calculations));
            settings.Add("OdpIncdCcUnpaid",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.IncdCC_Unpaid));
            settings.Add("OdpIncdCcCashFlow",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.IncdCC_Cash_Flow));
            settings.Add("OdpIncdCcCdr",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.IncdCC_CDR));
            settings.Add("OdpIncdCcRunOff",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.IncdCC_RunOff));
            settings.Add("OdpIncdCcLossRatios",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.IncdCC_Loss_Ratios));
            settings.Add("OdpIncdCcMeanIncrementals",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.IncdCC_Mean_Incrementals));
            // Incurred chain ladder block.
            settings.Add("OdpIncdClDeterministicCalculations",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.IncdCL_Deterministic_Calculations));
            settings.Add("OdpIncdClUnpaid",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.IncdCL_Unpaid));
            settings.Add("OdpIncdClCashFlow",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.IncdCL_Cash_Flow));
            settings.Add("OdpIncdClCdr",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.IncdCL_CDR));
            settings.Add("OdpIncdClRunOff",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.IncdCL_RunOff));
            settings.Add("OdpIncdClLossRatios",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.IncdCL_Loss_Ratios));
            settings.Add("OdpIncdClMeanIncrementals",
                PrepareSegmentStochasticDataForSave(segmentUid,
                    eDataObjectType.IncdCL_Mean_Incrementals));
            // Hayne unpaid results come as severity and frequency pairs for each of the BQ, CC, CL
            // and HC variants, eight entries in all.
            settings.Add("HayneBQSeverityUnpaid",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Hayne_BQ_Severity_Unpaid));
            settings.Add("HayneBQFrequencyUnpaid",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Hayne_BQ_Frequency_Unpaid));
            settings.Add("HayneCCSeverityUnpaid",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Hayne_CC_Severity_Unpaid));
            settings.Add("HayneCCFrequencyUnpaid",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Hayne_CC_Frequency_Unpaid));
            settings.Add("HayneCLSeverityUnpaid",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Hayne_CL_Severity_Unpaid));
            settings.Add("HayneCLFrequencyUnpaid",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Hayne_CL_Frequency_Unpaid));
            settings.Add("HayneHCSeverityUnpaid",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Hayne_HC_Severity_Unpaid));
            settings.Add("HayneHCFrequencyUnpaid",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Hayne_HC_Frequency_Unpaid));

            // The Mack diagnostics extrapolation and the GLM tables and graphs are looked up by
            // UID. The GLM object itself is added last from the segment.
            settings.Add("MackDiagnosticsExtrapolation",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Mack_Diagnostics_Extrapolation));
            settings.Add("GLMWeights",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Glm_Weights));
            settings.Add("GLMParamReview",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Glm_Param_Review));
            settings.Add("GLMModelFitDiagnostics",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Glm_Model_Fit_Diagnostics));
            settings.Add("GLM_Unpaid_Graph",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Glm_Unpaid_Graph));
            settings.Add("GLM_Normality_Graph",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Glm_Normality_Graph));
            settings.Add("GLM_Residual_Graphs",
                PrepareSegmentStochasticDataForSave(segmentUid, eDataObjectType.Glm_Residual_Graphs));
            // Serialized from the GLM object held on the segment, like Mack and HayneMLE at the
            // start of this method.
            settings.Add("GLM", PrepareSegmentStochasticDataForSave(segment.GLM));
        }
    }
}
