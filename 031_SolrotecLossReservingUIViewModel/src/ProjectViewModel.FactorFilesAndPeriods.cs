/*
 * Writes and reads historical development factors as comma-separated text, builds factor libraries
 * from the parsed records, and applies structural period edits to every segment.
 * ExportFactorsWithData sorts the records from GetHistiricalFactorsWithData and writes one row
 * each, with WriteFactors supplying the period columns. ParseHistoricalFactorFile turns such a
 * file into a segment name → exhibit name → factor list dictionary. That dictionary is the input
 * to ImportHistoricalFactors_CheckForConflicts, ImportHistoricalFactors and
 * BuildHistoricalFactorLibrary, which find segments by name and exhibits through
 * GetExhibitsCatalog, skipping names that don't resolve. Most period-editing methods run one
 * segment action through ApplyToAllSegments and then call PushWeightsToXEngine once.
 */
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using Solrotec.LossReserving.Services;
using Solrotec.LossReserving.Services.Structure;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Solrotec.ReservePro.Services;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Prism.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static Solrotec.LossReserving.UI.ViewModel.ObjectManager;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public partial class ProjectViewModel : VMBase, INavigationSource, ISegmentManager, IProjectViewModel, IProjectModel
    {
        #region Public Methods

        public void ExportFactorsWithData(string fileName)
        {
            // A blank or whitespace name returns before any file is created. Otherwise the
            // StreamWriter overwrites an existing file rather than appending to it.
            if (string.IsNullOrWhiteSpace(fileName)) return;
            using (StreamWriter w = new StreamWriter(fileName))
            {
                // Rows are sorted by newest valuation date first, then by type and first period,
                // both descending, then by the segment and exhibit values ascending.
                var historicalFactorsWithData = GetHistiricalFactorsWithData()
                    .OrderByDescending((l) => l.Item3.ValuationDate)
                    .ThenByDescending((l) => l.Item3.Type)
                    .ThenByDescending((l) => l.Item3.FirstPeriod)
                    .ThenBy((l) => l.Item1)
                    .ThenBy((l) => l.Item2).ToList();
                // With no historical factors the count defaults to zero, so only the fixed header
                // columns are written. The header gets numbered columns up to the longest factor
                // count.
                var maxPeriodNumber = historicalFactorsWithData.Select((r) => r.Item3.NumberOfDevelopmentPeriods).DefaultIfEmpty(0).Max();

                // For example, a longest factor count of 3 gives a header ending "First
                // Period,1,2,3". With a count of 0, string.Join gets an empty range, so the header
                // ends in a bare trailing comma.
                w.Write("Library Name, Segment, Exhibit Name, Valuation Date, SDF Type,");
                w.WriteLine("Number Periods,Period Length,First Period,{0}", string.Join(",", Enumerable.Range(1, maxPeriodNumber)));

                foreach (var hf in historicalFactorsWithData)
                {
                    // The library name column is always rebuilt from the valuation date and is not
                    // read from any stored library. "M/dd/yyyy" pads the day to two digits but
                    // does not pad the month.
                    var libraryname = "Selections at " + hf.Item3.ValuationDate.ToString("M/dd/yyyy");
                    w.Write($"{libraryname},{hf.Item1},{hf.Item2},{hf.Item3.ValuationDate:M/dd/yyyy},{HistoricalFactorsLibrary.SdfTypeOf(hf.Item3.Type)},");
                    // The trailing comma on the line above separates the SDF type column from the
                    // count that WriteFactors writes first.
                    WriteFactors(w, hf.Item3);
                    w.WriteLine();
                }
            }
        }

        /// <summary>
        /// Writes the period count, the period length as text and the first period, then one
        /// comma-prefixed cell for each factor. A row whose factor count is below the header's
        /// maximum has fewer cells than the header.
        /// </summary>
        private void WriteFactors(TextWriter w, HistoricalFactor factors)
        {
            w.Write(factors.NumberOfDevelopmentPeriods);
            w.Write(',');
            var lengthOfDevelopmentAsString =
                DevelopmentPeriodHelper.GetFixedDevelopmentPeriodLengthAsString(factors.LengthOfDevelopmentPeriod);
            w.Write(lengthOfDevelopmentAsString);
            w.Write(',');
            w.Write(factors.FirstPeriod);
            foreach (var factor in factors.Factors)
            {
                w.Write(',');
                // A null factor still gets its comma but leaves the cell empty, so later factors
                // keep their column positions. The parser reads an empty cell back as null.
                // Invariant culture keeps the decimal separator a point, which cannot collide with
                // the field commas.
                if (factor != null)
                    w.Write(factor.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Returns null for null input, and true as soon as any matched exhibit's existing history
        /// holds a factor that HistoricalFactorComparer considers equal to an imported one.
        /// Otherwise it returns false. Segments and exhibits that don't resolve are skipped, so
        /// their records can never report a conflict.
        /// </summary>
        public bool? ImportHistoricalFactors_CheckForConflicts(Dictionary<string, Dictionary<string, List<HistoricalFactor>>> hfs)
        {
            if (hfs == null) return null;

            IEnumerable<CatalogItem> exhibitsCatalog = GetExhibitsCatalog();

            foreach (var segmentName in hfs.Keys)
            {
                Segment segment = Segments.FirstOrDefault((s) => { return s.Name == segmentName; });
                if (segment == null) continue;

                foreach (string exhibitName in hfs[segmentName].Keys)
                {
                    CatalogItem exhCatItem = exhibitsCatalog.FirstOrDefault((inp) => { return inp.Name == exhibitName; });
                    if (exhCatItem == null) continue;

                    var exhibitModel = segment.GetExhibitModel(exhCatItem.Id);
                    if (exhibitModel == null) continue;

                    // Both sets use the comparer for ordering and equality, so duplicates within
                    // either list collapse and Contains runs as a comparer-based tree lookup.
                    SortedSet<HistoricalFactor> existingHistory = new SortedSet<HistoricalFactor>(exhibitModel.GetHistory(), HistoricalFactorComparer.Instance);
                    SortedSet<HistoricalFactor> importedHistory = new SortedSet<HistoricalFactor>(hfs[segmentName][exhibitName], HistoricalFactorComparer.Instance);

                    if (existingHistory.Any(x => importedHistory.Contains(x))) return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Processes each segment on its own: it merges the imported factors into each exhibit's
        /// history, then groups libraries by scale and by valuation date and type, and passes them
        /// on to the project-wide dictionary. The lists inside hfs are modified in place.
        /// </summary>
        public void ImportHistoricalFactors(Dictionary<string, Dictionary<string, List<HistoricalFactor>>> hfs)
        {
            if (hfs == null) return;

            var exhibitsCatalog = GetExhibitsCatalog();

            foreach (var segmentName in hfs.Keys)
            {
                Segment segment = Segments.FirstOrDefault((s) => { return s.Name == segmentName; });
                if (segment == null) continue;

                // A fresh grouping for each segment. The outer key is compared with
                // HistoricalFactorScaleComparer, and the inner Tuple key compares the valuation
                // date and type by value.
                var owningHistoricalFactorsLibraryDictionary = new Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>>(new HistoricalFactorScaleComparer());

                foreach (string exhibitName in hfs[segmentName].Keys)
                {
                    CatalogItem exhCatItem = exhibitsCatalog.FirstOrDefault((inp) => { return inp.Name == exhibitName; });
                    if (exhCatItem == null) continue;

                    var exhibitModel = segment.GetExhibitModel(exhCatItem.Id);
                    if (exhibitModel == null) continue;

                    var importedFactors = hfs[segmentName][exhibitName];

                    var existingHistory = exhibitModel.GetHistory();

                    // Existing entries are added only when no imported entry matches them under
                    // the comparer, so on a match the imported factor is kept. The merged list
                    // holds the imported entries first, then the unmatched existing ones.
                    foreach (var item in existingHistory) // Add existing history
                    {
                        if (!importedFactors.Contains(item, HistoricalFactorComparer.Instance))
                        {
                            importedFactors.Add(item);
                        }
                    }
                    // The merged list, imported plus retained existing entries, becomes the
                    // exhibit's history.
                    exhibitModel.InitializeHistory(importedFactors);

                    _ = exhCatItem.CatalogRef.ShortName;

                    foreach (var item in importedFactors)
                    {
                        // The scale uses only the first period and the period length. Records that
                        // differ only in period count share a library, and that library takes
                        // NumberOfPeriods from the first record seen for its key.
                        HistoricalFactorScale scale = new HistoricalFactorScale()
                        {
                            FirstPeriod = item.FirstPeriod,
                            LengthOfDevelopmentPeriod = item.LengthOfDevelopmentPeriod
                        };

                        if (!owningHistoricalFactorsLibraryDictionary.TryGetValue(scale,
                            out Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary> libByScale))
                        {
                            libByScale = new Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>();
                            owningHistoricalFactorsLibraryDictionary.Add(scale, libByScale);
                        }

                        var key = Tuple.Create(item.ValuationDate, item.Type);
                        if (!libByScale.TryGetValue(key, out HistoricalFactorsLibrary version))
                        {
                            // The fallback name is "Selections at " followed by the valuation date
                            // in M/dd/yyyy form, the same text the export writes in its library
                            // column.
                            var libName = GetHistoricalFactorsLibraryName(scale, item.ValuationDate, item.Type);

                            if (string.IsNullOrWhiteSpace(libName))
                            {
                                libName = $"Selections at {item.ValuationDate:M/dd/yyyy}";
                            }

                            version = new HistoricalFactorsLibrary
                            {
                                Display = true,
                                Name = libName,
                                FirstPeriod = item.FirstPeriod,
                                NumberOfPeriods = item.NumberOfDevelopmentPeriods,
                                PeriodName =
                                    DevelopmentPeriodHelper.GetFixedDevelopmentPeriodLengthAsString(item.LengthOfDevelopmentPeriod),
                                SdfType = HistoricalFactorsLibrary.SdfTypeOf(item.Type),
                                ValuationDate = item.ValuationDate,
                                Comments = string.Empty
                            };
                            libByScale.Add(key, version);
                        }
                    }
                }
                // Runs once per segment, after all its exhibits, with only that segment's
                // libraries: first the display update, then the insert or update into
                // HistoricalFactorsLibraryDictionary.
                UpdateHistoricalFactorsLibraryDisplay(HistoricalFactorsLibraryDictionary, owningHistoricalFactorsLibraryDictionary, false);

                InsertOrUpdateHistoricalFactorsLibraryDictionary(HistoricalFactorsLibraryDictionary,
                    owningHistoricalFactorsLibraryDictionary);
            }
        }

        /// <summary>
        /// Groups libraries the same way as ImportHistoricalFactors, but it neither changes exhibit
        /// history nor inserts into the project dictionary. A single result accumulates across all
        /// segments. The result is null for null input and empty when no segment and exhibit pair
        /// resolves.
        /// </summary>
        public Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>,
                HistoricalFactorsLibrary>> BuildHistoricalFactorLibrary(Dictionary<string, Dictionary<string, List<HistoricalFactor>>> hfs)
        {
            // The result dictionary is allocated before the null check, so null input discards it
            // and returns null.
            var retval = new Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>>(new HistoricalFactorScaleComparer());
            if (hfs == null)
                return null;
            var exhibitsCatalog = GetExhibitsCatalog();

            foreach (var segmentName in hfs.Keys)
            {
                var segment = Segments.FirstOrDefault(s => s.Name == segmentName);

                if (segment == null)
                    continue;

                foreach (var exhibitName in hfs[segmentName].Keys)
                {
                    var exhCatItem = exhibitsCatalog.FirstOrDefault(inp => { return inp.Name == exhibitName; });
                    if (exhCatItem == null)
                        continue;

                    var exhibitModel = segment.GetExhibitModel(exhCatItem.Id);
                    if (exhibitModel == null)
                        continue;

                    var importedFactors = hfs[segmentName][exhibitName];

                    _ = exhCatItem.CatalogRef.ShortName;

                    foreach (var item in importedFactors)
                    {
                        HistoricalFactorScale scale = new HistoricalFactorScale()
                        {
                            FirstPeriod = item.FirstPeriod,
                            LengthOfDevelopmentPeriod = item.LengthOfDevelopmentPeriod
                        };

                        if (!retval.TryGetValue(scale, out Dictionary<Tuple<DateTime, HistoricalFactorsType>,
                            HistoricalFactorsLibrary> libByScale))
                        {
                            libByScale = new Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>();
                            retval.Add(scale, libByScale);
                        }

                        var key = Tuple.Create(item.ValuationDate, item.Type);
                        if (!libByScale.TryGetValue(key, out HistoricalFactorsLibrary version))
                        {
                            var libName = GetHistoricalFactorsLibraryName(scale, item.ValuationDate, item.Type);

                            if (string.IsNullOrWhiteSpace(libName))
                            {
                                libName = string.Format("Selections at {0:M/dd/yyyy}", item.ValuationDate);
                            }

                            version = new HistoricalFactorsLibrary
                            {
                                Display = true,
                                Name = libName,
                                FirstPeriod = item.FirstPeriod,
                                NumberOfPeriods = item.NumberOfDevelopmentPeriods,
                                PeriodName =
                                    DevelopmentPeriodHelper.GetFixedDevelopmentPeriodLengthAsString(item.LengthOfDevelopmentPeriod),
                                SdfType = HistoricalFactorsLibrary.SdfTypeOf(item.Type),
                                ValuationDate = item.ValuationDate,
                                Comments = string.Empty
                            };
                            libByScale.Add(key, version);
                        }
                    }
                }
                // Runs inside the segment loop with the accumulated result, so libraries from
                // earlier segments are passed again for each later segment.
                UpdateHistoricalFactorsLibraryDisplay(HistoricalFactorsLibraryDictionary, retval, false);
            }
            return retval;
        }

        /// <summary>
        /// Returns null for a blank name or a missing file. The first invalid record throws an
        /// ArgumentException that names its line, and no partial result is returned. Fields are
        /// read by position: library name (unused), segment, exhibit, date, type, count, length,
        /// first period, then factors.
        /// </summary>
        public Dictionary<string, Dictionary<string, List<HistoricalFactor>>> ParseHistoricalFactorFile(string fileName)
        {
            var retval = new Dictionary<string, Dictionary<string, List<HistoricalFactor>>>();

            if (string.IsNullOrWhiteSpace(fileName) || !System.IO.File.Exists(fileName))
                return null;

            using (var r = new System.IO.StreamReader(fileName))
            {
                // lineNum counts physical lines from 1 and also advances on blank lines, so error
                // messages match the line numbers of the file.
                uint lineNum = 1;
                string buffer = null;
                // At end of file ReadLine returns null, which IsNullOrEmpty catches. The continue
                // then jumps to the while test, which ends the loop.
                do
                {
                    buffer = r.ReadLine();
                    if (string.IsNullOrEmpty(buffer))
                    {
                        lineNum++;
                        continue;
                    }

                    // The split is plain, with no quoting, so a name containing a comma shifts
                    // every later field.
                    var fields = buffer.Split(',');
                    // This check runs before the header check, so the header line also needs at
                    // least 8 fields. The exported header always has them.
                    if (fields.Length < 8)
                        throw new ArgumentException(String.Format("Record should contain at least 8 fields. Line: {0}", lineNum));


                    if (lineNum == 1 && buffer.StartsWith("Library Name"))
                    {
                        lineNum++;
                        continue;
                    }

                    string segmentName = fields[1];
                    string exhName = fields[2];
                    HistoricalFactor factors = new HistoricalFactor();

                    // DateTime.TryParse reads the date with the current culture, whatever format
                    // the error message names.
                    if (DateTime.TryParse(fields[3], out DateTime valDate))
                        factors.ValuationDate = valDate;
                    else
                        throw new ArgumentException(string.Format("Valuation date must be in format MM/DD/YYYY. Line: {0}, Field: 4, Value: {1}",
                            lineNum, fields[3]));

                    // The match ignores case but does not trim, so " Selected" with a leading
                    // space throws. Exported data rows have no spaces after commas.
                    if (fields[4].Equals("Selected", StringComparison.OrdinalIgnoreCase))
                    {
                        factors.Type = HistoricalFactorsType.Selected;
                    }
                    else if (fields[4].Equals("Interpolated", StringComparison.OrdinalIgnoreCase))
                    {
                        factors.Type = HistoricalFactorsType.Interpolated;
                    }
                    else
                        throw new ArgumentException(string.Format("SDF type must be Selected or Interpolated in Line: {0}, Field: 5, Value: {1}",
                            lineNum, fields[4]));

                    // Accepts 1 to 255 inclusive, so 0 or 256 throws. The count is not checked
                    // against the number of factor cells that follow.
                    if (int.TryParse(fields[5], out int numPeriods) && numPeriods > 0 && numPeriods <= 255)
                        factors.NumberOfDevelopmentPeriods = numPeriods;
                    else
                        throw new ArgumentException(string.Format("Number of Periods must be less than or equal to 255 in Line: {0}, Field: 6, Value: {1}",
                            lineNum, fields[5]));

                    // The helper returns -1 for text it does not recognise.
                    var reserveProPeriodLen = Model.DevelopmentPeriodHelper.GetDevelopmentPeriodLengthAsEnum(fields[6]);
                    if (reserveProPeriodLen == -1)
                        throw new ArgumentException(string.Format("Period Length value must be one of Year, Half Year, Quarter, or Month in  Line: {0}, Field: 7, Value: {1}",
                            lineNum, fields[6]));
                    factors.LengthOfDevelopmentPeriod = reserveProPeriodLen;


                    // Accepts 1 to 12 inclusive. For example, "0" or "13" throws.
                    if (int.TryParse(fields[7], out int firstPeriod) && firstPeriod >= 1 && firstPeriod <= 12)
                        factors.FirstPeriod = firstPeriod;
                    else
                        throw new ArgumentException(string.Format("First Period must be 1 to 12 in Line: {0}, Field: 8, Value: {1}",
                            lineNum, fields[7]));

                    // Factors start at the ninth field. The index inside the skipped sequence is
                    // 0-based, so id + 9 gives the 1-based field number: the first factor, id 0,
                    // is reported as field 9. Blank cells become null. An exception raised in the
                    // lambda surfaces at ToArray, with the current lineNum.
                    factors.Factors = fields.Skip(8).Select((s, id) =>
                    {
                        if (string.IsNullOrWhiteSpace(s))
                            return default(double?);

                        if (double.TryParse(s, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
                            System.Globalization.CultureInfo.InvariantCulture, out double result))
                            return result;
                        else
                            throw new ArgumentException(
                                string.Format(
                                    "Historical factor value must be numeric in Line: {0} Field: {1}, Value: {2}",
                                    lineNum, id + 9, s));
                    }).ToArray();

                    // Stores the enum name followed by " Period".
                    factors.ExposureType = ExposureType.Deterministic.ToString() + " Period";

                    // Records are grouped by segment and then by exhibit in file order. Repeated
                    // records are kept as separate entries.
                    if (!retval.ContainsKey(segmentName))
                        retval[segmentName] = new Dictionary<string, List<HistoricalFactor>>();

                    if (!retval[segmentName].ContainsKey(exhName))
                        retval[segmentName][exhName] = new List<HistoricalFactor>();

                    retval[segmentName][exhName].Add(factors);
                    lineNum++;
                } while (buffer != null);
            }

            return retval;
        }

        /// <summary>
        /// Returns the leaves under the root child whose Id is 5000, or null when no child has it.
        /// If several children match, the last one's leaves are returned.
        /// </summary>
        private IEnumerable<CatalogItem> GetExhibitsCatalog()
        {
            var catalogRoot = ObjectDefinitionManager.GetCatalogRoot();
            IEnumerable<CatalogItem> retval = null;
            foreach (var child in catalogRoot.Children)
            {
                if (child.Id == 5000)
                {
                    retval = child.TraverseLeafs();
                }
            }
            return retval;
        }

        /// <summary>
        /// Does nothing when Segments is null. Otherwise it runs the action on each segment in
        /// collection order.
        /// </summary>
        protected void ApplyToAllSegments(Action<Segment> action)
        {
            if (Segments != null)
            {
                foreach (var segment in Segments)
                    action(segment);
            }
        }

        /// <summary>
        /// As in the editing methods below, the segment edits happen first and the weights are
        /// pushed once afterwards. The push runs even when Segments is null and no segment was
        /// changed.
        /// </summary>
        public void AppendNewEvaluationPeriod(AppendEvaluationParameters options)
        {
            ApplyToAllSegments((seg) => seg.AddNewEval(options.ContinueAddingExposurePeriods, options.ContinueAddingDevelopmentPeriods, options.ClearAllAssumptions));
            PushWeightsToXEngine();
        }

        public void AppendAllPriorRow(bool clearSdfs = false)
        {
            ApplyToAllSegments((seg) => seg.AppendAllPriorRow(clearSdfs));
            PushWeightsToXEngine();
        }

        public void RemoveAllPriorRow(bool clearSdfs = false)
        {
            ApplyToAllSegments((seg) => seg.RemoveAllPriorRow(clearSdfs));
            PushWeightsToXEngine();
        }

        public void DelLastEval(int count)
        {
            ApplyToAllSegments((seg) => seg.DelLastEval(count));
            PushWeightsToXEngine();
        }

        public void AppendPriorExp()
        {
            ApplyToAllSegments((seg) => seg.AppendPriorExp());
            PushWeightsToXEngine();
        }

        public void RemoveOldestExp(int count, PriorRowAlgorithm priorOption)
        {
            ApplyToAllSegments((seg) => seg.RemoveOldestExp(count, priorOption));
            PushWeightsToXEngine();
        }

        public void CompressCols(int newDevPrdLen, bool leaveCol1, bool clearSdf)
        {
            ApplyToAllSegments((seg) => seg.CompressCols(newDevPrdLen, leaveCol1, clearSdf));
            PushWeightsToXEngine();
        }

        public void SetPaymentPatternDevPrdLen(int newDevPrdLen)
        {
            ApplyToAllSegments((seg) => seg.SetPaymentPatternDevPrdLen(newDevPrdLen));
            PushWeightsToXEngine();
        }

        /// <summary>
        /// Unlike the other editing methods, each segment gets PreCompressRows just before its own
        /// CompressRows, and the weights are pushed only when Segments is not null.
        /// </summary>
        public void CompressRows(int newExpPrdLen, int startRow, int stopRow, int numRowsPerComp, bool clearManual)
        {
            if (Segments != null)
            {
                foreach (var seg in Segments)
                {
                    seg.PreCompressRows();
                    seg.CompressRows(newExpPrdLen, startRow, stopRow, numRowsPerComp, clearManual);
                }
                PushWeightsToXEngine();
            }
        }

        public void RefreshLastCalendarPeriod(int lcp)
        {
            ApplyToAllSegments((seg) => seg.RefreshLastCalendarPeriod(lcp));
            PushWeightsToXEngine();
        }

        /// <summary>
        /// The labels come only from the first segment and stand for the whole project. First
        /// throws InvalidOperationException when there are no segments.
        /// </summary>
        public string[] GetExposurePeriodLabels(bool includePrior = false)
        {
            return Segments.First().GetExposurePeriodLabels(includePrior);
        }

        public string[] GetEvaluationPeriodLabels()
        {
            return Segments.First().GetEvaluationPeriodLabels();
        }

        /// <summary>
        /// Exhibits whose HistoricalFactors is null are skipped, so no call is made for them.
        /// </summary>
        public void SetExhibitHistoricalFactors(IEnumerable<IExhibitData> exhibitsData, Segment segment)
        {
            foreach (var item in exhibitsData)
            {
                if (item.HistoricalFactors != null)
                    segment.SetExhibitHistoricalFactors(item.Rpid, item.HistoricalFactors);
            }
        }

        /// <summary>
        /// Runs the overload over every segment of the project.
        /// </summary>
        public void UpdateHistoricalFactorsDictionary()
        {
            UpdateHistoricalFactorsDictionary(Segments);
        }
        /// <summary>
        /// Every segment is refreshed before the single recalculation, which uses scope ALL and an
        /// empty string argument.
        /// </summary>
        public void RefreshDeterministic()
        {
            foreach (Segment seg in Segments)
            {
                seg.RefreshDeterministic();
            }
            ObjectManager.ReCalculate(BehaviorScope.ALL, "");
        }
        #endregion

        public bool ExcludeAllPriorRowFromStatistics { get; set; }
        public bool AbbreviateStatisticLabels { get; set; }
        /// <summary>
        /// The flags are stored on the view model first and then passed on to XEngine, so both hold
        /// the same values.
        /// </summary>
        public void SetStatisticsFlags(bool excludePriorRowFromAllStatistics, bool abbreviateStatLabels)
        {
            ExcludeAllPriorRowFromStatistics = excludePriorRowFromAllStatistics;
            AbbreviateStatisticLabels = abbreviateStatLabels;
            XEngine.SetStatisticsFlags(ExcludeAllPriorRowFromStatistics, abbreviateStatLabels);
        }
        public Dictionary<ExhibitType, StatOptions> ExhibitTypesStatisticsDictionary { get; set; }

        /// <summary>
        /// With the defaults, high and low values are kept, nothing is excluded from either end,
        /// and zeros are not included.
        /// </summary>
        private StatItem CreateStatItem(StatTypeEnum statType, StatWeightEnum weight, int useLast, bool exclHiLow = false,
            int exclFirst = 0, int exclLast = 0, bool inclZeros = false)
        {
            return new StatItem
            {
                StatType = statType,
                Weight = weight,
                UseLast = useLast,
                ExclHiLow = exclHiLow,
                ExclFirst = exclFirst,
                ExclLast = exclLast,
                InclZeros = inclZeros
            };
        }
    }
}
