/*
 * Applies table data received as DTOs onto a segment's models and turns the project's factor
 * libraries into JSON strings. The static updaters each look up one kind of model by table id:
 * input, scalar, comparison report, method or report. Each returns early when the model or its
 * data is missing, and otherwise writes inside a TableUpdateLock scope on that model. Comparison
 * models go through UpdateComparisonModel, which sets summary options before it applies overrides,
 * weights, selected sources and notes. The three getters flatten the historical factors libraries,
 * the external factors libraries and the per-segment set mappings into camel-cased JSON.
 * InitializeInterpolatesStatistics copies exhibit interpolation settings into the engine's options
 * and saves them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Xml.Serialization;

using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Belnevan.Client.Common.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;

using Solrotec.ReservePro.Services;
using Solrotec.ReservePro.ObjectModel;

using VM = Solrotec.LossReserving.UI.ViewModel;

using dto = ZentaBex.DesktopIntegration.Dtos;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public partial class ProjectViewModel : VMBase, INavigationSource, ISegmentManager, IProjectViewModel, IProjectModel
    {
        #region Private Methods
        /// <summary>
        /// Skips tables flagged as calculated, tables with no input model and tables with null
        /// Data. Otherwise it fills the model from the DTO: a non-comparison model gets cumulative
        /// or incremental rows, and a comparison model goes to one of the UpdateComparisonModel
        /// overloads. Notes, footnote and, for adjustment models, the trend index configuration are
        /// applied after that.
        /// </summary>
        static void UpdateInput(Segment segment, dto.TableDataDto table)
        {
            var d = table.TableData;
            // Only the value 1 counts as calculated; any other value is treated as editable input.
            if (d.IsCalculated == 1)
            {
                return; // Skip calculated.
            }
            var id = table.TableId;
            var input = segment.GetInputModel(id);
            if (input == null)
            {
                return;
            }
            // These casts give null when the model lacks the interface, and the null results
            // choose the branches below.
            var adj = input as IAdjustmentModel;
            var comp = input as IComparisonModel;
            // This check comes before the branch, so a comparison table that carries a
            // ComparisonOfUltimatesReport is still skipped when Data is null.
            if (d.Data == null)
            {
                return;
            }

            // The using block disposes the lock object even if a copy step throws, so a failing
            // table does not leave its model locked.
            using (TableUpdateLock.Lock(input))
            {
                if (comp == null)  // Not a comparison
                {
                    // Cumulative wins: when a model has both series, only Cumulative is filled
                    // from d.Data and d.Incremental is ignored.
                    if (input.Cumulative != null)
                    {
                        input.Cumulative.CopyFrom(new Prirebex.Model.Interface.RowsArrayAdapter(d.Data));
                    }
                    else if (input.Incremental != null)
                    {
                        // An adjustment model with only an incremental series gets no row copy
                        // here; only its notes, footnote and trend index configuration are
                        // applied.
                        if (adj == null) // Not an adjustment
                        {
                            // The rows come from d.Incremental, not d.Data, even though the early
                            // return above tested d.Data.
                            input.Incremental.CopyFrom(new Prirebex.Model.Interface.RowsArrayAdapter(d.Incremental));
                        }
                    }
                }
                else // Comparison model
                {
                    // The full report DTO is preferred; without it, the other overload reads only
                    // the first column of d.Data as manual overrides.
                    if (d.ComparisonOfUltimatesReport != null)
                    {
                        UpdateComparisonModel(comp, d.ComparisonOfUltimatesReport);
                    }
                    else
                    {
                        UpdateComparisonModel(comp, d);
                    }
                }

                if (d.CellNotes != null)
                {
                    // The DTO's Column maps to CellIndexes.Col, so notes keep their row and column
                    // positions on the model.
                    var notes = d.CellNotes.Select(cn => new KeyValuePair<CellIndexes, string>(new CellIndexes() { Row = cn.Row, Col = cn.Column }, cn.Note));
                    input.AddRange(notes);
                }

                // A blank or whitespace footnote leaves the model's existing footnote in place, so
                // this path cannot clear a footnote.
                if (!string.IsNullOrWhiteSpace(d.Footnote))
                {
                    input.Footnote = d.Footnote;
                }

                // Adjustment value model specifics
                if (adj != null)
                {
                    // Factors, cut-off index and diagonal index for the trend index come from the
                    // table's ExtendedData, not from d.Data.
                    var md = table.TableData.ExtendedData.ToObject<AdjustmentModelData>();

                    var serializer = new TrendIndexSerializer(segment);
                    // The configuration is keyed by the table id modulo 1000, so table id 12034
                    // stores its configuration under 34.
                    serializer.SetConfiguration(id % 1000, new TrendIndexConfig()
                    {
                        Factors = md.Factors,
                        CutOffIndex = md.CutoffIndex,
                        DiagonalIndex = md.DiagonalIndex
                    });
                    segment.AddTrendIndexSerializer(serializer);

                }
            }
        }

        /// <summary>
        /// Scalar tables carry one value: only cell [0][0] and the first cell note are used, and
        /// the rest of Data and CellNotes is ignored.
        /// </summary>
        static void UpdateScalar(Segment segment, dto.TableDataDto table)
        {
            var d = table.TableData;
            var m = segment.GetScalarModel(table.TableId);
            if (m == null)
            {
                return;
            }
            if (d.Data == null)
            {
                return;
            }
            using (TableUpdateLock.Lock(m))
            {
                // Data needs at least one row with one element. A null cell leaves the model's
                // current value unchanged rather than clearing it.
                double? data = d.Data[0][0];
                if (data.HasValue)
                {
                    m.SetValue(data.Value);
                }

                if (d.CellNotes != null && d.CellNotes.Any())
                {
                    // Only the first note is applied, at the row and column it names.
                    var note = d.CellNotes[0];
                    m.InsertOrUpdateCellNote(note.Row, note.Column, note.Note);
                }
            }
        }

        /// <summary>
        /// Handles comparison tables held as report models, and only when the DTO carries a
        /// ComparisonOfUltimatesReport.
        /// </summary>
        static void UpdateComparisonReport(Segment segment, dto.TableDataDto table)
        {
            var d = table.TableData;
            if (d.ComparisonOfUltimatesReport == null)
            {
                return;
            }
            var id = table.TableId;
            // Report models that are not comparison models cast to null and are skipped below.
            var report = segment.GetReportModel(id) as IComparisonModel;

            if (report == null)
            {
                return;
            }
            using (TableUpdateLock.Lock(report))
            {
                var options = segment.Model.GetSummaryReportOptions(report.GetReference());
                UpdateComparisonModel(report, d.ComparisonOfUltimatesReport);

                if (!string.IsNullOrWhiteSpace(d.Footnote))
                {
                    report.Footnote = d.Footnote;
                }
            }
        }

        /// <summary>
        /// Applies a comparison-of-ultimates DTO in a fixed order: summary options, then
        /// SetOptions, then manual overrides, weight columns, selected sources ("green boxes") and
        /// override notes. Each later step depends on the options already being set.
        /// </summary>
        static void UpdateComparisonModel(IComparisonModel reportModel, dto.ComparisonOfUltimatesReportDto compData)
        {
            if (compData == null)
            {
                return;
            }

            // The display flags and floor are copied onto the model's current options object
            // before it is handed back to SetOptions.
            SummaryReportOptions options = reportModel.GetOptions();
            options.ShowWeightedAverage = compData.ShowWeightedAverage;
            options.ShowAverage = compData.ShowAverage;
            options.ShowSelected = compData.ShowSelected;
            options.ShowWeights = compData.ShowWeights;
            options.UseFloor = compData.UseFloor;
            options.Floor = compData.Floor;

            if (compData.IncludedUltimates != null)
            {
                // condition == true scenario means that the "IncludedUltimates" contains serialized includedUltimates.
                options.IncludedUltimates = new SelectedUltimate[compData.IncludedUltimates.GetLength(0)];
                for (int i = 0; i < compData.IncludedUltimates.GetLength(0); i++)
                {
                    SelectedUltimate su = new SelectedUltimate()
                    {
                        Ultimate = new CatalogItemReference(compData.IncludedUltimates[i].Rpid, compData.IncludedUltimates[i].Name, compData.IncludedUltimates[i].ShortName, Prirebex.Model.DataObjectType.Exhibit),
                        // Weights is readonly, so use Latest to set the Weights.
                        Latest = compData.IncludedUltimates[i].WeightsData.ToList()
                    };

                    options.IncludedUltimates[i] = su;
                }

                options.AvailableUltimates = null; // Reset to null, as AvailableUltimates will be calculated based on the IncludedUltimates in core functions.
                if (compData.Floor != 0)
                {
                    options.Floor = compData.Floor;
                    options.UseFloor = compData.UseFloor;
                }
            }

            // Calling to SetOptions() will reset existing overridden values to default values, so must be called before ManualOverride.
            reportModel.SetOptions(options, false);

            if (compData.ManualOverride != null)
            {
                // Entry i sets the override for row i; for example, a ManualOverride of length 3
                // writes rows 0, 1 and 2.
                for (int i = 0; i < compData.ManualOverride.GetLength(0); i++)
                {
                    reportModel.AutoSelector.Override.SetValue(i, compData.ManualOverride[i]);
                }
            }

            // Set the values to weights table.
            if (compData.IncludedUltimates != null && options.ShowWeightedAverage)
            {
                // Weights columns are always at odd indices.
                for (int i = 0; i < compData.IncludedUltimates.GetLength(0); i++)
                {
                    // Ultimate i maps to column i * 2 + 1, so with three ultimates the weight
                    // columns are 1, 3 and 5.
                    ISeriesModel col = reportModel.Columns[i * 2 + 1];
                    for (int j = 0; j < compData.IncludedUltimates[i].WeightsData.GetLength(0); j++)
                    {
                        // Each weight j is written to row j of that column; a WeightsData longer
                        // than the column would overrun it.
                        col.SetValue(j, compData.IncludedUltimates[i].WeightsData[j]);
                    }
                }
            }

            // Set green boxes.
            if (compData.GreenBoxes != null)
            {
                // The DTO indices are one-based and are shifted to zero-based. RowIndex 3 and
                // ColumnIndex 5 select Columns[4] for row 2. A repeated RowIndex makes
                // ToDictionary throw.
                var sources = compData.GreenBoxes.ToDictionary(i => i.RowIndex - 1, i => i.ColumnIndex - 1);

                for (int i = 0; i < reportModel.Axis.Count; i++)
                {
                    int index;
                    // Every axis row is visited, and rows with no entry get a null source, so
                    // selections missing from the DTO are cleared rather than kept.
                    reportModel.AutoSelector.SetSelectedSource(i, sources.TryGetValue(i, out index) ? reportModel.Columns[index] : null);
                }
            }

            // Set cell notes
            if (compData.ManualOverrideCellNotes != null)
            {
                // These notes go onto the AutoSelector, the override row, not onto the report's
                // own cells.
                var notes = compData.ManualOverrideCellNotes
                    .Select(cn => new KeyValuePair<CellIndexes, string>(new CellIndexes() { Row = cn.Row, Col = cn.Column }, cn.Note));
                reportModel.AutoSelector.AddRange(notes);
            }
        }

        /// <summary>
        /// A fallback for comparison input tables without a report DTO: the first element of each
        /// data row becomes the manual override for that row. Options are neither changed nor
        /// re-applied through SetOptions.
        /// </summary>
        static void UpdateComparisonModel(IComparisonModel reportModel, dto.DataDto dataDto)
        {
            if (dataDto == null)
            {
                return;
            }

            var options = reportModel.GetOptions();
            if (dataDto.Data != null)
            {
                for (int i = 0; i < dataDto.Data.GetLength(0); i++)
                {
                    // Each row must hold at least one element; a null value is passed through to
                    // SetValue as it is.
                    var value = dataDto.Data[i][0];
                    reportModel.AutoSelector.Override.SetValue(i, value);
                }
            }
        }

        /// <summary>
        /// Only the footnote is taken from method tables. A blank footnote exits before the model
        /// lookup, so there is no lock and no change.
        /// </summary>
        static void UpdateMethod(Segment segment, dto.TableDataDto table)
        {
            var d = table.TableData;
            if (string.IsNullOrWhiteSpace(d.Footnote))
            {
                return;
            }
            var method = segment.GetMethodModel(table.TableId);
            if (method == null)
            {
                return;
            }

            using (TableUpdateLock.Lock(method))
            {
                method.Footnote = d.Footnote;
            }
        }

        /// <summary>
        /// Same footnote-only update as UpdateMethod, applied to a report model found by table id.
        /// </summary>
        static void UpdateReport(Segment segment, dto.TableDataDto table)
        {
            var d = table.TableData;
            if (string.IsNullOrWhiteSpace(d.Footnote))
            {
                return;
            }
            var report = segment.GetReportModel(table.TableId);
            if (report == null)
            {
                return;
            }

            using (TableUpdateLock.Lock(report))
            {
                report.Footnote = d.Footnote;
            }
        }

        /// <summary>
        /// Copies the three interpolation flags from the exhibit settings and rebuilds the
        /// selection list, adding one entry per settings DTO, then saves. If the engine returns no
        /// options object, nothing is changed or saved.
        /// </summary>
        public void InitializeInterpolatesStatistics(dto.ProjectSettingsDto projectSettingsDto)
        {
            InterpolationOptions interpolationOptions = XEngine.CreateInterpolationOptions();
            if (interpolationOptions == null)
            {
                return;
            }

            interpolationOptions.AbbreviateLabels = projectSettingsDto.ExhibitSettings.AbbreviateInterpolatedStatisticLabels;
            interpolationOptions.DisplayInterpolationOnExhibits = projectSettingsDto.ExhibitSettings.DisplayInterpolationOnExhibits;
            interpolationOptions.UseInterpolatedFactorsInMethods = projectSettingsDto.ExhibitSettings.UseInterpolatedFactorsInMethods;
            // Clearing first makes the DTO list replace the saved selections rather than add to
            // them.
            interpolationOptions.Selections.Clear();

            foreach (var exhibitInterpolatedStatisticSettingsDto in projectSettingsDto.ExhibitSettings.InterpolatedStatisticSettings)
            {
                var interpolationSelection = new InterpolationSelection();
                CurveTypeEnum curveTypeEnum;
                // Enum.TryParse is case-sensitive here and also accepts numeric strings. A value
                // that fails to parse leaves that property at the new selection's default while
                // the selection is still added.
                if (Enum.TryParse(exhibitInterpolatedStatisticSettingsDto.CurveFit, out curveTypeEnum))
                {
                    interpolationSelection.CurveType = curveTypeEnum;
                }
                InputTypeEnum inputTypeEnum;
                if (Enum.TryParse(exhibitInterpolatedStatisticSettingsDto.Input, out inputTypeEnum))
                {
                    interpolationSelection.InputType = inputTypeEnum;
                }
                interpolationOptions.Selections.Add(interpolationSelection);
            }
            
            interpolationOptions.Save();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// A change reported by SetProperty triggers UpdateChangedTables(null); assigning the same
        /// version again does nothing further.
        /// </summary>
        public int? TableLibraryVersion
        {
            get { return _tableLibraryVersion; }
            set
            {
                if (SetProperty(ref _tableLibraryVersion, value))
                {
                    UpdateChangedTables(null);
                }
            }
        }

        public string NavigationDefinition { get; set; }

        /// <summary>
        /// Flattens the dictionary of dictionaries into one list and drops both levels of keys.
        /// Serializes with camel-cased names, omits null properties and writes a type name only
        /// where an object's runtime type differs from its declared type.
        /// </summary>
        public string GetHistoricalFactorsLibraryAsString()
        {
            var libraries = new List<global::Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models.HistoricalFactorsLibrary>();
            foreach (var dictionary in HistoricalFactorsLibraryDictionary.Values)
            {
                foreach (var library in dictionary.Values)
                {
                    libraries.Add(new global::Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models.HistoricalFactorsLibrary()
                    {
                        Display = library.Display,
                        Name = library.Name,
                        ValuationDate = library.ValuationDate,
                        SdfType = library.SdfType,
                        Comments = library.Comments,
                        FirstPeriod = library.FirstPeriod,
                        NumberOfPeriods = library.NumberOfPeriods,
                        PeriodName = library.PeriodName,
                        Interpolate = library.Interpolate
                    });
                }
            }

            return JsonConvert.SerializeObject(libraries, Formatting.None,
                new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                    TypeNameHandling = TypeNameHandling.Auto,
                    NullValueHandling = NullValueHandling.Ignore,
                });
        }

        /// <summary>
        /// A plain stored string; setting it does not change HistoricalFactorsLibraryDictionary,
        /// and the getter method above does not read it.
        /// </summary>
        public string HistoricalFactorsLibrariesAsString { get; set; }

        /// <summary>
        /// Builds one DTO per library with its sets nested inside it. Unlike the historical
        /// libraries, null properties are kept in this JSON.
        /// </summary>
        public string GetExternalFactorsLibraryAsString()
        {
            var externalFactorsLibraries = new List<global::Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models.ExternalFactorsLibrary>();
            foreach (var externalFactorsLibrary in ExternalFactorsLibraries)
            {
                var externalFactorsLibraryDto = new global::Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models.ExternalFactorsLibrary
            {
                Comments = externalFactorsLibrary.Comments,
                        CreatedBy = externalFactorsLibrary.CreatedBy,
                        CreatedOn = externalFactorsLibrary.CreatedOn,
                        Id = externalFactorsLibrary.Id,
                        LastModifiedBy = externalFactorsLibrary.LastModifiedBy,
                        LastModifiedOn = externalFactorsLibrary.LastModifiedOn,
                        Name = externalFactorsLibrary.Name,
                        SourceFile = externalFactorsLibrary.SourceFile
                    };
                foreach (var externalFactors in externalFactorsLibrary.ExternalFactorsSets)
                {
                    var externalFactorsSetDto = new global::Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models.ExternalFactorsSet
                    {
                        ExhibitName = externalFactors.ExhibitName,
                        FirstPeriod = externalFactors.FirstPeriod,
                        Id = externalFactors.Id,
                        Name = externalFactors.Name,
                        PeriodLength = externalFactors.PeriodLength,
                        Interpolate = externalFactors.Interpolate
                    };
                    var externalFactorsDto = new global::Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models.ExternalFactors
                    {
                        // Each set must have a non-null ExternalFactors; the values collection is
                        // assigned as is rather than rebuilt.
                        Id = externalFactors.ExternalFactors.Id,
                        ExternalFactorsValues = externalFactors.ExternalFactors.ExternalFactorsValues
                    };
                    externalFactorsSetDto.ExternalFactors = externalFactorsDto;
                    externalFactorsLibraryDto.ExternalFactorsSets.Add(externalFactorsSetDto);
                }
                externalFactorsLibraries.Add(externalFactorsLibraryDto);
            }

            return JsonConvert.SerializeObject(externalFactorsLibraries, Formatting.None,
                new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                    TypeNameHandling = TypeNameHandling.Auto
                });
        }

        public string ExternalFactorsLibrariesAsString { get; set; }

        /// <summary>
        /// Writes one entry per segment keyed by its UID, so a segment with no external factor sets
        /// still appears, with empty Mappings.
        /// </summary>
        public string GetSegmentExternalFactorsSetsMappingsAsString()
        {
            var segmentExternalFactorsSets = new List<global::Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models.SegmentExternalFactorsSets>();
            foreach (var segment in Segments)
            {
                var segmentExternalFactorsSetsDto = new global::Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models.SegmentExternalFactorsSets
                {
                    SegmentUid = segment.UID
                };
                foreach (var externalFactorsSet in segment.ExternalFactorsSets)
                {
                    var externalFactorsSetsMapping = new global::Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models.ExternalFactorsSetsMapping
                    {
                        // A mapping records only the library id and the set id, not the factor
                        // values, which live in the libraries JSON.
                        LibraryId = externalFactorsSet.ExternalFactorsLibrary.Id,
                        ExternalFactorsSetId = externalFactorsSet.Id
                    };
                    segmentExternalFactorsSetsDto.Mappings.Add(externalFactorsSetsMapping);
                }
                segmentExternalFactorsSets.Add(segmentExternalFactorsSetsDto);
            }

            return JsonConvert.SerializeObject(segmentExternalFactorsSets, Formatting.None,
                new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                    TypeNameHandling = TypeNameHandling.Auto
                });
        }

        /// <summary>
        /// A plain stored string, separate from the mappings that
        /// GetSegmentExternalFactorsSetsMappingsAsString builds from the segments.
        /// </summary>
        public string SegmentExternalFactorsSetsAsString { get; set; }

        public ZentaBex.Integration.ProjectViewModelStochasticTables ProjectViewModelStochasticTables { get; set; }
        #endregion

    }
}
