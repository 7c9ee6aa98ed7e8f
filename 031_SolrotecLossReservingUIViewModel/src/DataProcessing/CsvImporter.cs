/*
 * Loads loss-reserving data from CSV records into the project's segments in three stages. The
 * constructor reads the exposure and development axes of the segment with the longest history and
 * turns them into sorted boundary arrays. ReadAllRecords, called once per CSV input, classifies
 * the header columns, then reads each row into a SegmentDataCollector keyed by a SegmentSelector
 * built from the Segment name or the dimension columns, mapping the row's exposure date and
 * development age to period indices by binary search. ApplyToSegments runs after the reads and
 * pushes each collector into every segment its selector matches. Each stage appends a status
 * record with JSON details to a summary that GetSummary exposes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Linq;
using System.Text;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.DataProcessing
{
    /// <summary>
    /// Collectors accumulate in _segmentData across calls to ReadAllRecords, while column indices
    /// and field descriptors are rebuilt for each input, so one importer can take several CSV files
    /// before ApplyToSegments.
    /// </summary>
    class CsvImporter
    {
        /// <summary>
        /// Header names, matched case-insensitively, that are neither data nor dimension columns
        /// and are skipped without being reported as unrecognized.
        /// </summary>
        static HashSet<string> ignoredFields = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ProjectID",
            "ProjectName",
            "ValuationDate",
            "DataStructure"
        };

        /// <summary>
        /// Period boundaries along the exposure axis in ascending order: the start of the first
        /// period, then the end of each period, so n periods give n+1 entries.
        /// </summary>
        private DateTime[] _exposureDates;
        /// <summary>
        /// Development age boundaries in months: 0, then the end month of each development period.
        /// </summary>
        private int[] _devAges;

        private readonly ProjectViewModel projectVm;
        /// <summary>
        /// Like i_dev and i_segName, holds the column index of its field in the current input, or
        /// -1 when that column is absent; Initialize resets all three.
        /// </summary>
        private int i_expo;
        private int i_dev;
        private readonly TextWriter logger;
        private int i_segName;
        /// <summary>
        /// Creates a per-table collector for a data field, sized by the number of exposure and
        /// development periods.
        /// </summary>
        private readonly Func<DataFieldDescriptor, ITableDataCollector> _factory;
        private readonly TableNameLookup _tableLookup;

        /// <summary>
        /// Data columns that the table lookup recognized in the current input; Initialize rebuilds
        /// the list.
        /// </summary>
        private readonly List<DataFieldDescriptor> _dataFields = new List<DataFieldDescriptor>();
        /// <summary>
        /// One collector per distinct selector, compared with SegmentSelectorMatcher so that rows
        /// with the same name or the same dimension values share a collector.
        /// </summary>
        private readonly Dictionary<SegmentSelector, SegmentDataCollector> _segmentData = new Dictionary<SegmentSelector, SegmentDataCollector>(new SegmentSelectorMatcher());
        /// <summary>
        /// Dimension columns of the current input, each carrying its column index.
        /// </summary>
        private readonly List<DimensionFieldDescriptor> _dimensionFields = new List<DimensionFieldDescriptor>();

        public CsvImporter(ProjectViewModel pvm, TextWriter logger)
        {
            this.projectVm = pvm;
            this._tableLookup = new TableNameLookup(pvm.ObjectDefinitionManager);

            // Initialize fields available for all invocations of ReadAllRecords
            // (one invocation per CSV input)
            ReadProjectShape(pvm);
            // ReadProjectShape must run first, because the period counts come from the arrays it
            // fills; each count is a boundary array's length minus one.
            _factory = new TableDataCollectorFactory(_exposureDates.Length - 1, _devAges.Length - 1).Create;
            this.logger = logger;
            _summary = new List<CommandStatusRecord>();
        }

        /// <summary>
        /// Picks the segment model with the greatest ExtendedPeriodCount, keeping the first on
        /// ties, and derives both boundary arrays from its axes; throws ArgumentException when the
        /// project has no segments.
        /// </summary>
        private void ReadProjectShape(ProjectViewModel pvm)
        {
            Prirebex.Model.Interface.ISegmentModel sm = null;
            foreach (Segment segment in pvm.Segments)
            {
                if (sm == null || sm.ExtendedPeriodCount < segment.Model.ExtendedPeriodCount)
                {
                    // Select segment with the longest history
                    sm = segment.Model;
                }
            }

            if (sm == null)
            {
                throw new ArgumentException("The project contains no segments", nameof(pvm));
            }

            // The valid dimensions along the exposure axis are the dates
            var exposureAxis = sm.ExposureAxis;
            // Example: an axis with 3 periods gives 4 entries, the start of period 0 followed by
            // the ends of periods 0, 1 and 2.
            _exposureDates = new DateTime[exposureAxis.Count+1];
            _exposureDates[0] = exposureAxis.GetStartDate(0);
            for (int i = 0; i < exposureAxis.Count; ++i)
            {
                _exposureDates[i+1] = exposureAxis.GetPeriodEnd(i);
            }

            // This method exists to work around an issue with segments not
            // containing sufficiently detailed information 
            var devAxis = sm.DevelopmentAxis;
            // Rebuilds the axis from the chosen model's period length and the project's
            // InitialDev, with the last argument set to (ExtendedPeriodCount + Count - 1) *
            // PeriodLength + InitialDev; for example, 2 extended periods, 10 periods of 12 months
            // and InitialDev 12 give (2 + 10 - 1) * 12 + 12 = 144.
            devAxis = new Prirebex.Model.ReservePro.DevelopmentAxis(
                string.Empty,
                devAxis.PeriodLength,
                pvm.Structure.InitialDev,
                ((sm.ExtendedPeriodCount + devAxis.Count - 1) * devAxis.PeriodLength) + pvm.Structure.InitialDev);

            // The valid dimensions along the development axis are the end points
            _devAges = new int[devAxis.Count +1];
            // The leading 0 makes the first development period run from age 0 up to its end month.
            _devAges[0] = 0;
            for (int i = 0; i < devAxis.Count; ++i)
            {
                _devAges[i+1] = devAxis.GetEndMonth(i);
            }
        }

        /// <summary>
        /// Classifies each header column and resets the per-input state, so it must run before any
        /// row is read; the results go to the summary as an Initialize record.
        /// </summary>
        void Initialize(IDataRecord record)
        {
            const string segment = "Segment";
            const string exposureDate = "ExposureDate";
            const string developmentAge = "DevelopmentAge";

            List<string> unrecognizedFields = new List<string>();

            // Only dimensions the project has already initialized can be recognized; without them,
            // every dimension-like column falls through to the table lookup.
            Dictionary<string, DimensionFieldDescriptor> dimMap = new Dictionary<string, DimensionFieldDescriptor>(StringComparer.OrdinalIgnoreCase);
            if (projectVm.HasInitializedDimensions)
            {
                if (projectVm.Dimensions?.Count > 0)
                {
                    foreach (var dim in projectVm.Dimensions)
                    {
                        dimMap[dim] = new DimensionFieldDescriptor() { DimensionName = dim };
                    }
                }
            }

            i_segName = -1;
            i_dev = -1;
            i_expo = -1;
            _dimensionFields.Clear();
            _dataFields.Clear();

            // Each column is tested in a fixed order: the Segment, DevelopmentAge and ExposureDate
            // names, then project dimensions, then table names, then the ignore list, and anything
            // left is reported as unrecognized. A repeated Segment, ExposureDate or DevelopmentAge
            // header keeps the last column's index.
            for (int i = 0; i < record.FieldCount; ++i)
            {
                string name = record.GetName(i);
                DimensionFieldDescriptor df;
                if (string.Equals(segment, name, StringComparison.OrdinalIgnoreCase))
                {
                    i_segName = i;
                }
                else if (string.Equals(developmentAge, name, StringComparison.OrdinalIgnoreCase))
                {
                    i_dev = i;
                }
                else if (string.Equals(exposureDate, name, StringComparison.OrdinalIgnoreCase))
                {
                    i_expo = i;
                }
                else if (dimMap.TryGetValue(name, out df))
                {
                    df.FieldIndex = i;
                    _dimensionFields.Add(df);
                }
                else
                {
                    // The lookup result pairs a table reference with a category; null means the
                    // header names no known table.
                    var lookupResult = _tableLookup.Get(name);
                    if (lookupResult != null)
                    {
                        var tableRef = lookupResult.Item1;

                        _dataFields.Add(new DataFieldDescriptor()
                        {
                            FieldIndex = i,
                            TableRef = tableRef,
                            Category = lookupResult.Item2,
                            TableDef = projectVm.ObjectDefinitionManager.GetTableDefinition(tableRef.Id)
                        });
                    }
                    else if (!ignoredFields.Contains(name))
                    {
                        unrecognizedFields.Add(name);
                    }
                }
            }
            ReportInitializationResults(unrecognizedFields, record);
        }

        /// <summary>
        /// Reads every row of one CSV input into the collectors. Consecutive rows with the same
        /// selector reuse the current collector, so input grouped by segment avoids a dictionary
        /// lookup per row. A missing or unparseable date or age reaches ReadRecord as a null index.
        /// </summary>
        public void ReadAllRecords(IDataReader r)
        {
            Initialize(r);

            SegmentSelector prevSelector = null;
            SegmentDataCollector data = null;
            SegmentSelectorMatcher matcher = new SegmentSelectorMatcher();
            int rowsRead = 0;
            while (r.Read())
            {
                var rowSelector= ReadSegmentSelector(r);
                // prevSelector starts as null and a built selector is never null, so the first row
                // always fetches a collector.
                if (!matcher.Equals(rowSelector, prevSelector))
                {
                    prevSelector = rowSelector;
                    data = GetOrCreateCollector(rowSelector);
                }
                data.ReadRecord(
                        r,
                        GetExpoIndex(GetDate(r, i_expo)),
                        GetDevIndex(GetInt(r, i_dev)));

                // Ends the log line that GetExpoIndex and GetDevIndex started for this row.
                logger?.WriteLine();
                ++rowsRead;
            }

            // The segment count is the total number of collectors so far, including those from
            // earlier inputs.
            ReportDataLoaded(rowsRead, _segmentData.Count);
        }

        /// <summary>
        /// Converts the provided date into an index suitable for accessing a meterialized segment's
        /// data. These dates correspond to exposures loaded from both the project's axis and the CSV
        /// input.
        /// </summary>
        /// <param name="exposure">The date to convert to an index</param>
        /// <returns>The integer index corresponding to that date, if it exists; otherwise, null</returns>
        int? GetExpoIndex(DateTime? exposure)
        {
            if (!exposure.HasValue)
            {
                return default(int?);
            }

            // Inexact matches give the complement of the next larger boundary; stepping back one
            // picks the period that holds the date. A date equal to the first boundary is the
            // first period's start and picks period 0.
            var rowIdx = Array.BinarySearch(_exposureDates, exposure.Value);
            // Example with boundaries Jan 1, Mar 31 and Jun 30: Feb 15 gives ~1, so period 0; Mar
            // 31 gives 1, so also period 0; a date after Jun 30 gives ~3, becomes 2 and is out of
            // range, as is a date before Jan 1, which becomes -1.
            if (rowIdx < 0)
            {
                rowIdx = ~rowIdx;
            }
            else if (rowIdx == 0)
            {
                rowIdx = 1;
            }
            --rowIdx;


            if (rowIdx >= 0 && rowIdx < _exposureDates.Length-1)
            {
                logger?.Write($"Row {rowIdx}({exposure.Value}) ");
                return rowIdx;
            }
            else
            {
                logger?.Write($"Row not in range for {exposure.Value}");
                return default(int?);
            }
        }

        /// <summary>
        /// Converts the provided development lag into an index suitable for accessing a meterialized segment's data.
        /// </summary>
        /// <param name="devAge">The development lag to convert to an index</param>
        /// <returns>The integer index corresponding to that development lag, if it exists; otherwise, null</returns>
        int? GetDevIndex(int? devAge)
        {
            if (!devAge.HasValue)
            {
                return default(int?);
            }

            // The same search as for exposure: with boundaries 0, 12, 24 and 36, an age of 18
            // gives ~2 and period 1, an age of 12 gives 1 and period 0, and an age of 40 becomes
            // 3, which is out of range.
            var colIdx = Array.BinarySearch(_devAges, devAge.Value);
            if (colIdx < 0)
            {
                colIdx = ~colIdx;
            }
            --colIdx;

            if (colIdx >= 0 && colIdx < _devAges.Length-1)
            {
                logger?.Write($"Column {colIdx}({devAge}) ");
                return colIdx;
            }
            else
            {
                logger?.Write($"Column not in range for {devAge}");
                return default(int?);
            }
        }
        /// <summary>
        /// Pushes each collector into every segment its selector matches and records one
        /// ApplyToSegments status per selector, even when nothing matched. It must run after
        /// ReadAllRecords, since it only walks what the reads collected.
        /// </summary>
        public void ApplyToSegments()
        {
            foreach (var pair in _segmentData)
            {
                string selector = pair.Key.ToJson();

                var found = new List<string>();
                var locked = new List<string>();
                foreach (var segment in GetMatchingSegments(pair.Key))
                {
                    found.Add(segment.Name);
                    pair.Value.Apply(segment);

                    // LockedTables is read after each Apply, so one joined entry is added for each
                    // matched segment after which the collector reports locked tables.
                    if (pair.Value.LockedTables.Count > 0)
                    {
                        locked.Add(string.Join(", ", pair.Value.LockedTables));
                    }
                }

                ReportSegmentSelectorResults(
                    selector, found, locked);
            }
        }

        /// <summary>
        /// Lazy: segments are tested as the caller iterates, and each non-match is logged at that
        /// point.
        /// </summary>
        IEnumerable<Segment> GetMatchingSegments(SegmentSelector key)
        {
            foreach (Segment segment in projectVm.Segments)
            {
                if (Matches(segment, key))
                {
                    yield return segment;
                }
                else
                {
                    logger?.WriteLine($"No match: '{segment.Name}'");
                }
            }
        }

        /// <summary>
        /// A non-blank selector name decides alone, compared case-insensitively, and the dimensions
        /// are then ignored. Otherwise each dimension condition must equal the segment's value for
        /// that dimension, ignoring case, except that a blank condition value matches anything; a
        /// selector with no name and no conditions matches every segment.
        /// </summary>
        bool Matches(Segment segment, SegmentSelector selector) {
            // REM: This implies that all segments have a unique name
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            if (!string.IsNullOrWhiteSpace(selector.Name))
            {
                bool result = comparer.Equals(selector.Name, segment.Name);
                if (logger != null & result)
                {
                    logger.WriteLine($"Matched by name: '{segment.Name}'");
                }
                return result;
            }

            foreach (DimensionCondition cond in selector.Dimensions)
            {
                if (!comparer.Equals(segment.DimensionInfo[cond.Dimension], cond.Value)
                        && !string.IsNullOrWhiteSpace(cond.Value))
                {
                    return false;
                }
            }
            logger?.WriteLine($"Matched by dimensions: '{segment.Name}'");
            return true;
        }

        /// <summary>
        /// Returns null when the column is absent (negative index) or its text does not parse as a
        /// date; DateTime.TryParse uses the current culture.
        /// </summary>
        DateTime? GetDate(IDataRecord r, int fieldIdx)
        {
            if (r == null || fieldIdx < 0)
            {
                return default(DateTime?);
            }

            DateTime val;
            if (!DateTime.TryParse(r.GetString(fieldIdx), out val))
            {
                return default(DateTime?);
            }

            return val;
        }

        /// <summary>
        /// Follows the same rules as GetDate, for an integer column.
        /// </summary>
        int? GetInt(IDataRecord r, int fieldIdx)
        {
            if (r == null || fieldIdx < 0)
            {
                return default(int?);
            }

            int val;
            if (!int.TryParse(r.GetString(fieldIdx), out val))
            {
                return default(int?);
            }

            return val;
        }

        /// <summary>
        /// Returns the collector for an equal selector, or creates one over the current data fields
        /// and factory.
        /// </summary>
        SegmentDataCollector GetOrCreateCollector(SegmentSelector segmentSelector)
        {
            SegmentDataCollector result;
            if (!_segmentData.TryGetValue(segmentSelector, out result))
            {
                _segmentData[segmentSelector] = result = new SegmentDataCollector(_dataFields, _factory);
            }

            return result;
        }

        /// <summary>
        /// A missing Segment column gives an empty name, so matching falls back to the dimension
        /// values.
        /// </summary>
        SegmentSelector ReadSegmentSelector(IDataRecord r)
        {
            return new SegmentSelector(ReadDimensionFields(r))
            {
                Name = GetString(r, i_segName)
            };
        }

        IEnumerable<DimensionCondition> ReadDimensionFields(IDataRecord r)
        {
            foreach (DimensionFieldDescriptor item in _dimensionFields)
            {
                string fieldValue = GetString(r, item.FieldIndex);
                yield return new DimensionCondition(item.DimensionName, fieldValue);
            }
        }

        /// <summary>
        /// An absent column (negative index) reads as an empty string.
        /// </summary>
        string GetString(IDataRecord r, int i)
        {
            if (i >= 0)
            {
                return r.GetString(i);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Status records in the order the stages ran: one Initialize and one DataLoaded per input,
        /// then one ApplyToSegments per selector.
        /// </summary>
        List<CommandStatusRecord> _summary;

        /// <summary>
        /// Records the unrecognized header names and, for each recognized data column, its header,
        /// the table's display id and its category, as compact JSON.
        /// </summary>
        void ReportInitializationResults(
            IEnumerable<string> unrecognizedFields,
            IDataRecord record)
        {
            var dataFieldsInfo = JArray.FromObject(_dataFields.Select(f =>
                new
                {
                    recognizedAs = f.TableRef.DisplayId,
                    name = record.GetName(f.FieldIndex),
                    category = f.Category
                }));

            var statusJson = new JObject();
            statusJson.Add("unrecognized", JArray.FromObject(unrecognizedFields));
            statusJson.Add("data", dataFieldsInfo);

            _summary.Add(new CommandStatusRecord() { CommandName = "Initialize", Status = "CompletedSuccessfully", StatusParams = statusJson.ToString(Formatting.None) });
        }

        void ReportDataLoaded(int recordCount, int segmentCount)
        {
            JObject statusJson = new JObject
            {
                { "recordCount", recordCount },
                { "segmentCount", segmentCount }
            };
            _summary.Add(new CommandStatusRecord() { CommandName = "DataLoaded", Status = "CompletedSuccessfully", StatusParams = statusJson.ToString(Formatting.None) });
        }

        void ReportSegmentSelectorResults(string selector, List<string> found, List<string> locked)
        {
            var statusJson = new JObject();
            statusJson.Add("matched", JArray.FromObject(found));
            if (locked != null && locked.Count > 0)
            {
                statusJson.Add("locked", JArray.FromObject(locked));
            }
            _summary.Add(new CommandStatusRecord() {
                CommandName = "ApplyToSegments",
                Parameters = selector,
                Status = "CompletedSuccessfully",
                StatusParams = statusJson.ToString(Formatting.None)
            });
        }

        /// <summary>
        /// List.AsReadOnly returns a wrapper, so the view also shows records added after this call.
        /// </summary>
        public IReadOnlyList<CommandStatusRecord> GetSummary()
        {
            return _summary.AsReadOnly();
        }
    }

    /// <summary>
    /// One entry of the import summary: the stage name, the selector JSON for ApplyToSegments, a
    /// status, and compact JSON details.
    /// </summary>
    public class CommandStatusRecord
    {
        public string CommandName
        {
            get;
            set;
        }

        public string Parameters
        {
            get;
            set;
        }

        public string Status
        {
            get;
            set;
        }

        public string StatusParams
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Keys _segmentData and detects a change of selector between rows. If either selector has a
    /// non-blank name, only the names count, compared case-insensitively; otherwise the dimension
    /// lists must match position by position, which works because SegmentSelector sorts them.
    /// </summary>
    class SegmentSelectorMatcher : EqualityComparer<SegmentSelector>
    {
        public override bool Equals(SegmentSelector x, SegmentSelector y)
        {
            if (x == null) {
                return y == null;
            }
            else if (y == null) {
                return false;
            }

            // REM: This implies that all Segments have a unique name
            if (!string.IsNullOrWhiteSpace(x.Name) || !string.IsNullOrWhiteSpace(y.Name))
            {
                return StringComparer.OrdinalIgnoreCase.Equals(x.Name, y.Name);
            }

            if (x.Dimensions.Count != y.Dimensions.Count)
            {
                return false;
            }

            for (int i = 0; i < x.Dimensions.Count; ++i)
            {
                if (!x.Dimensions[i].Equals(y.Dimensions[i]))
                {
                    return false;
                }
            }

            // They must be equal if we've arrived here
            return true;
        }

        /// <summary>
        /// Blank-named selectors hash by XOR of their conditions, so order does not affect the
        /// hash, and named ones by the case-insensitive hash of the name.
        /// </summary>
        public override int GetHashCode(SegmentSelector obj)
        {
            if (obj == null)
            {
                return 0;
            }

            if (string.IsNullOrWhiteSpace(obj.Name))
            {
                return obj.Dimensions.Aggregate(0, (acc, dc) => acc ^ dc.GetHashCode());
            }

            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name);
        }
    }

    /// <summary>
    /// Identifies the segments a row targets, either by name or by a set of dimension conditions.
    /// </summary>
    class SegmentSelector
    {
        public string Name
        {
            get;
            set;
        }

        public IReadOnlyList<DimensionCondition> Dimensions
        {
            get;
        }

        /// <summary>
        /// Sorting conditions by dimension name, ignoring case, puts equal sets in the same order
        /// for the positional comparison in SegmentSelectorMatcher; a null sequence becomes an
        /// empty list.
        /// </summary>
        public SegmentSelector(IEnumerable<DimensionCondition> dimensions)
        {
            Dimensions = dimensions?.OrderBy(c => c.Dimension,
                                             StringComparer.OrdinalIgnoreCase).ToList().AsReadOnly() ??
                         (IReadOnlyList<DimensionCondition>)new DimensionCondition[0];
        }

        public override string ToString()
        {
            return $"SegmentSelector(Name='{Name}')";
        }

        /// <summary>
        /// Readable form: the name when it is set, otherwise each dimension and its value in name
        /// order.
        /// </summary>
        internal string Print()
        {
            if (String.IsNullOrEmpty(Name))
            {
                return (Dimensions == null) ?
                    "Empty" :
                    string.Join(", ",
                        Dimensions
                            .OrderBy(d => d.Dimension, StringComparer.OrdinalIgnoreCase)
                            .Select(d => $"'{d.Dimension}': '{d.Value}'"));
            }
            else
            {
                return $"Segment: '{Name}'";
            }
        }

        /// <summary>
        /// Compact JSON used as the ApplyToSegments parameters: {"Segment": name} when a name is
        /// set, otherwise one property per dimension condition.
        /// </summary>
        internal string ToJson()
        {
            var result = new JObject();
            if (string.IsNullOrWhiteSpace(Name))
            {
                
                foreach (var dim in Dimensions)
                {
                    result.Add(dim.Dimension, dim.Value);
                }
            }
            else
            {
                result.Add("Segment", Name);
            }
            return result.ToString(Formatting.None);
        }
    }
}
