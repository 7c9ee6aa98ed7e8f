// Stand-in for the native ReservePro reserving engine that 037's C++/CLI glue calls (compiled
// into 037, Solrotec.ReservePro). This file holds the engine's in-memory project: its shape,
// its catalogue of tables (folders, inputs, scalars, exhibits, methods, reports) with their
// definitions, and the values stored per layer. It keeps what it is given; what plainly follows
// from that (formulas of references, numbers and + - * /, age-to-age factors, simple and
// volume-weighted averages, products of selected factors) is computed in EngineObjects.cs. Method
// and summary-report values, other statistics, other formula functions, interpolation and tail
// fits are native engine work: asking for them fails with EngineUnavailableException. A project
// is saved and loaded in the stand-in's own JSON format; a native project file is refused with
// the same exception.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Belnevan.Client.Common;
using Newtonsoft.Json;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;

namespace ReserveProEngine
{
    /// <summary>
    /// Thrown wherever a result can only come from the native engine.
    /// </summary>
    public class EngineUnavailableException : NotSupportedException
    {
        public EngineUnavailableException(string what)
            : base("The native ReservePro engine is not available (engine stand-in): " + what + " cannot be produced.")
        {
        }
    }

    /// <summary>
    /// Section ids of the catalogue, as the callers name them (034 DomainService, 040 UDOCU);
    /// "Selecteds", which 031 reads only by name, has an id of the stand-in's own.
    /// </summary>
    internal static class Sections
    {
        public const int Data = 1000;
        public const int Scalars = 4000;
        public const int Exhibits = 5000;
        public const int Methods = 6000;
        public const int Reports = 7000;
        public const int Graphs = 8000;
        public const int Ultimates = 9000;
        public const int Selecteds = 9900;

        /// <summary>
        /// First id of a new object in each section: the short index (last three digits) is added.
        /// Inputs follow 101000801, methods 201000012 and reports 301003000 as the glue names them.
        /// </summary>
        public static int IdBase(int section)
        {
            switch (section)
            {
                case Data: return 101000000;
                case Scalars: return 104000000;
                case Exhibits: return 401000000;
                case Methods: return 201000000;
                case Reports: return 301003000;
                default: throw new ArgumentOutOfRangeException(nameof(section));
            }
        }
    }

    internal sealed class EngineNode
    {
        public int Id;
        public string Name;
        public string ShortName;
        /// <summary>0 for a folder, else the section the object belongs to.</summary>
        public int Section;
        public List<EngineNode> Children = new List<EngineNode>();

        public ValueShape Shape;
        public DisplayType DisplayType;
        public short Decimals;
        public bool DisplayDecimals;
        public List<FormulaToken> Formula;
        public bool IsResizable;
        public bool HasSdf;
        public ExhibitType ExhibitType;
        public MethodDefinition Method;
        public bool IsSummaryReport;
        public string Footnote;

        [JsonIgnore]
        public bool IsFolder => Section == 0;
    }

    /// <summary>
    /// Values of one object in one layer, in cumulative form (the incremental view is derived).
    /// NaN marks a blank cell.
    /// </summary>
    internal sealed class EngineData
    {
        public int Rows;
        public int Cols;
        public double[][] Values;
        public bool Resizable;
        public bool[][] Excluded;
        public double[] Selected;
        public double[] SelectedInterpolated;
        public bool HasSelectedInterpolated;
        public bool KeepTailAnalysis;
        public List<TFACurveData> TailCurves = new List<TFACurveData>();
        /// <summary>Prior (or current) historical factors by type, kept for the methods.</summary>
        public Dictionary<string, double[]> HistoricalFactors = new Dictionary<string, double[]>();
        /// <summary>Legacy cell notes, key "row:col".</summary>
        public Dictionary<string, string> Notes = new Dictionary<string, string>();

        public static EngineData Blank(int rows, int cols)
        {
            var d = new EngineData();
            d.Resize(rows, cols);
            return d;
        }

        public void Resize(int rows, int cols)
        {
            Values = ResizeGrid(Values, rows, cols, double.NaN);
            Excluded = ResizeGrid(Excluded, rows, cols, false);
            Rows = rows;
            Cols = cols;
        }

        public void InsertRow(int at)
        {
            var v = Values.ToList();
            v.Insert(at, Enumerable.Repeat(double.NaN, Cols).ToArray());
            Values = v.ToArray();
            var e = Excluded.ToList();
            e.Insert(at, new bool[Cols]);
            Excluded = e.ToArray();
            Rows++;
        }

        public void RemoveRow(int at)
        {
            var v = Values.ToList();
            v.RemoveAt(at);
            Values = v.ToArray();
            var e = Excluded.ToList();
            e.RemoveAt(at);
            Excluded = e.ToArray();
            Rows--;
        }

        public bool HasValues => Values.Any(r => r.Any(x => !double.IsNaN(x)));

        internal static T[][] ResizeGrid<T>(T[][] grid, int rows, int cols, T blank)
        {
            var result = new T[rows][];
            for (int r = 0; r < rows; r++)
            {
                result[r] = Enumerable.Repeat(blank, cols).ToArray();
                if (grid != null && r < grid.Length)
                {
                    Array.Copy(grid[r], result[r], Math.Min(cols, grid[r].Length));
                }
            }
            return result;
        }
    }

    internal sealed class EngineProjectState
    {
        public const string Format = "ReservePro engine stand-in project 1";
        public string FormatName = Format;
        public int NumLayers = 5;
        public int NumExp;
        public int ExpLen;
        public int YearFirst;
        public int IntervalFirst;
        public int NumDev;
        public int DevLen;
        public int MonthsFirstDev;
        public int LastCalMonth;
        public bool HasAllPrior;
        public DateTime? FirstExposureDate;
        public string DatesFormat;
        public string WorkflowDescription;
        public string Notes;
        public string Description;
        public int PaymentPatternAgeIncrement = 12;
        public double SalvageSign = 1.0;
        public bool ExcludeAPInStats;
        public bool AbbreviateLabels;
        public Dictionary<int, StatOptions> StatOptions = new Dictionary<int, StatOptions>();
        public Dictionary<int, SummaryOptionsState> SummaryOptions = new Dictionary<int, SummaryOptionsState>();
        public InterpolationState Interpolation = new InterpolationState();
        public List<EngineNode> Sections = new List<EngineNode>();
        /// <summary>Key: "layer:id".</summary>
        public Dictionary<string, EngineData> Data = new Dictionary<string, EngineData>();
        /// <summary>Key: "id1:id2"; one weight per row.</summary>
        public Dictionary<string, double[]> Weights = new Dictionary<string, double[]>();
        public List<HistoricalLibrary> HistoricalLibraries = new List<HistoricalLibrary>();
    }

    internal sealed class SummaryOptionsState
    {
        public bool ShowAverage;
        public bool ShowWeightedAverage;
        public bool ShowSelected;
        public int RowCount;
        public List<int> IncludedUltimates = new List<int>();
    }

    internal sealed class InterpolationState
    {
        public bool Display;
        public bool UseInMethods;
        public bool AbbreviateLabels;
        public int PeriodType;
        public int PeriodAdjustment;
        public List<int[]> Selections = new List<int[]>();
        public int HistoricalCurveType;
        public int HistoricalInputType;
    }

    internal sealed class HistoricalLibrary
    {
        public int Index;
        public string Label;
        public DateTime ValuationDate;
        public Dictionary<int, ExhibitHistoricalFactors> Factors = new Dictionary<int, ExhibitHistoricalFactors>();
    }

    /// <summary>
    /// Serialises formula tokens by their parts, so a loaded token compares equal to the saved one.
    /// </summary>
    internal sealed class FormulaTokenConverter : JsonConverter<FormulaToken>
    {
        public override void WriteJson(JsonWriter writer, FormulaToken value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("User");
            writer.WriteValue(value.User);
            writer.WritePropertyName("RefId");
            writer.WriteValue(value.RefId);
            writer.WritePropertyName("Category");
            writer.WriteValue((int)value.Category);
            writer.WriteEndObject();
        }

        public override FormulaToken ReadJson(JsonReader reader, Type objectType, FormulaToken existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            var o = Newtonsoft.Json.Linq.JObject.Load(reader);
            var user = (string)o["User"];
            var refId = (int?)o["RefId"];
            var category = (DataObjectCategory)(int)o["Category"];
            return refId.HasValue ? new FormulaToken(user, refId.Value, category) : new FormulaToken(user);
        }
    }

    /// <summary>
    /// One open project of the engine.
    /// </summary>
    internal sealed class EngineProject
    {
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            Converters = { new FormulaTokenConverter() },
            FloatFormatHandling = FloatFormatHandling.String,
            Formatting = Formatting.None,
        };

        public EngineProjectState State;
        private readonly List<EngineNotify> _notifiers = new List<EngineNotify>();
        /// <summary>Handles opened without a notifier (definition and weights objects), by layer and id.</summary>
        public readonly Dictionary<long, IntPtr> SharedHandles = new Dictionary<long, IntPtr>();

        public EngineProject(EngineProjectState state)
        {
            State = state;
        }

        public static EngineProject CreateBlank(int numLayers, int numExp, int expLen, int yearFirst, int intervalFirst, int numDev, int devLen, int monthsFirstDev, int lastCalMonth)
        {
            var s = new EngineProjectState
            {
                NumLayers = numLayers,
                NumExp = numExp,
                ExpLen = expLen,
                YearFirst = yearFirst,
                IntervalFirst = intervalFirst,
                NumDev = numDev,
                DevLen = devLen,
                MonthsFirstDev = monthsFirstDev,
                LastCalMonth = lastCalMonth,
            };
            // The sections and folders by the names 031 reads (InputTableVM, StochasticTableMapper,
            // ZentaBexFacade) and the ids 034, 040 and 010's FormulaNamespace read (034 renames
            // "Input Triangles" and "Method Data"). Every section that takes user objects has its
            // "User Defined" folder from the start (040 and 031 read it unguarded). The stand-in
            // knows no system tables beyond the fixed ones: every object comes from the project
            // file or the library operations.
            var data = Folder(Sections.Data, "Triangles");
            data.Children.Add(Folder(1001, "Input Triangles"));
            data.Children.Add(Folder(1010, "Method Data"));
            s.Sections.Add(data);
            s.Sections.Add(Folder(Sections.Exhibits, "Exhibits"));
            s.Sections.Add(Folder(Sections.Methods, "Methods"));
            s.Sections.Add(Folder(Sections.Reports, "Reports"));
            s.Sections.Add(Folder(Sections.Graphs, "Graphs"));
            var ultimates = Folder(Sections.Ultimates, "Selected Ultimates");
            ultimates.Children.Add(Folder(9010, "Current Ultimates"));
            s.Sections.Add(ultimates);
            s.Sections.Add(Folder(Sections.Selecteds, "Selecteds"));
            var project = new EngineProject(s);
            foreach (var section in new[] { Sections.Data, Sections.Exhibits, Sections.Methods, Sections.Reports })
                project.UserFolder(section);
            project.AddFixedTables();
            return project;
        }

        private static EngineNode Folder(int id, string name) => new EngineNode { Id = id, Name = name, ShortName = name };

        /// <summary>
        /// The tables the glue and the model name by fixed id, so that a new project can carry a
        /// segment: the payment pattern and ratio rows (801, 802, 476, 477, 478, 125, 450, 451,
        /// 145, 150), the cumulative triangles 16, 11 and 19, the ultimates 23 to 27 (in "Current
        /// Ultimates", where 031 reads them), the input columns 7 and 41 and the inputs 33 to 37
        /// linked to the ultimates, the scale factor 803 and the five summary reports 3, 12, 21,
        /// 28 and 56. Triangles and columns take the shapes 031's stochastic mapper offers; 801,
        /// 802 (Row) and 803 (Scalar) those a library exported with the user tables reads back.
        /// </summary>
        private void AddFixedTables()
        {
            var triangles = SectionNode(Sections.Data).Children.First(c => c.Id == 1001);
            var methodData = SectionNode(Sections.Data).Children.First(c => c.Id == 1010);
            foreach (var index in new[] { 801, 476, 477, 478, 125, 450, 451 })
                methodData.Children.Add(Fixed(Sections.Data, index, index == 801 ? ValueShape.Row : ValueShape.ROW_VECTOR_VALUE, true));
            foreach (var index in new[] { 802, 145, 150 })
                methodData.Children.Add(Fixed(Sections.Data, index, index == 802 ? ValueShape.Row : ValueShape.ROW_VECTOR_VALUE, false));
            foreach (var index in new[] { 16, 11, 19 })
                triangles.Children.Add(Fixed(Sections.Data, index, ValueShape.Cumulative_upper_triangular, false));
            foreach (var index in new[] { 23, 24, 25, 26, 27 })
                SectionNode(Sections.Ultimates).Children[0].Children.Add(Fixed(Sections.Data, index, ValueShape.Column, false));
            foreach (var index in new[] { 7, 41, 33, 34, 35, 36, 37 })
                triangles.Children.Add(Fixed(Sections.Data, index, ValueShape.Column, false));
            triangles.Children.Add(Fixed(Sections.Scalars, 803, ValueShape.Scalar, false));
            var reports = SectionNode(Sections.Reports);
            foreach (var index in new[] { 3, 12, 21, 28, 56 })
            {
                var report = Fixed(Sections.Reports, index, ValueShape.COL_VECTOR_VALUE, false);
                report.IsSummaryReport = true;
                report.Method = new MethodDefinition { Id = report.Id, Name = report.Name, ShortName = report.ShortName, Basis = 0, Columns = new List<ColumnDefinition>() };
                reports.Children.Add(report);
                State.SummaryOptions[report.Id] = new SummaryOptionsState();
            }
        }

        private static EngineNode Fixed(int section, int index, ValueShape shape, bool resizable)
        {
            var id = Sections.IdBase(section) + index;
            return new EngineNode { Id = id, Name = "Table " + index, ShortName = index.ToString(), Section = section, Shape = shape, IsResizable = resizable };
        }

        #region Persistence

        public byte[] Save()
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(State, JsonSettings));
        }

        public static EngineProject Load(byte[] bytes)
        {
            EngineProjectState state = null;
            try
            {
                var text = Encoding.UTF8.GetString(bytes ?? new byte[0]).TrimStart('\uFEFF', ' ', '\r', '\n', '\t');
                if (text.StartsWith("{"))
                    state = JsonConvert.DeserializeObject<EngineProjectState>(text, JsonSettings);
            }
            catch (JsonException)
            {
                state = null;
            }
            if (state == null || state.FormatName != EngineProjectState.Format)
                throw new EngineUnavailableException("reading a native ReservePro project file");
            return new EngineProject(state);
        }

        public static EngineProject LoadFile(string path)
        {
            return Load(File.ReadAllBytes(path));
        }

        #endregion

        #region Catalogue

        public IEnumerable<EngineNode> AllNodes()
        {
            var stack = new Stack<EngineNode>(State.Sections.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                var n = stack.Pop();
                yield return n;
                for (int i = n.Children.Count - 1; i >= 0; i--)
                    stack.Push(n.Children[i]);
            }
        }

        public IEnumerable<EngineNode> Objects() => AllNodes().Where(n => !n.IsFolder);

        /// <summary>
        /// A short id (below 1000) is matched against the last three digits within the section; a
        /// full id must match exactly, and a method's full id may name a report (reports are
        /// methods to the engine). Section 0 searches everything, folders included.
        /// </summary>
        public EngineNode Find(int id, int section)
        {
            var candidates = section == 0 ? AllNodes() : Objects().Where(n => n.Section == section || (id >= 1000 && section == Sections.Methods && n.Section == Sections.Reports));
            if (id < 1000 && id >= 0)
                return candidates.FirstOrDefault(n => !n.IsFolder && n.Id % 1000 == id);
            return candidates.FirstOrDefault(n => n.Id == id);
        }

        public EngineNode FindObject(int id) => Objects().FirstOrDefault(n => n.Id == id);

        public EngineNode Parent(EngineNode node) => AllNodes().FirstOrDefault(n => n.Children.Contains(node));

        public EngineNode SectionNode(int section) => State.Sections.First(s => s.Id == section);

        /// <summary>
        /// User-defined objects (index above 500) live in a "User Defined" folder of their
        /// section: 1005 for tables and scalars, 2000 for exhibits, 3000 for methods (the
        /// containers 010's FormulaNamespace reads), 7099 for reports; made if missing.
        /// </summary>
        public EngineNode UserFolder(int section)
        {
            var sec = SectionNode(section == Sections.Scalars ? Sections.Data : section);
            var id = sec.Id == Sections.Data ? 1005 : sec.Id == Sections.Exhibits ? 2000 : sec.Id == Sections.Methods ? 3000 : sec.Id + 99;
            var folder = sec.Children.FirstOrDefault(c => c.Id == id);
            if (folder == null)
            {
                folder = Folder(id, "User Defined");
                sec.Children.Add(folder);
            }
            return folder;
        }

        public EngineNode AddObject(int section, int index, string name, string shortName)
        {
            if (index < 0 || index > 999)
                throw new ArgumentOutOfRangeException(nameof(index), "An object index runs from 0 to 999.");
            var id = Sections.IdBase(section) + index;
            if (FindObject(id) != null)
                throw new InvalidOperationException("Object " + id + " already exists.");
            var node = new EngineNode { Id = id, Name = name, ShortName = shortName, Section = section };
            var folder = index > 500 ? UserFolder(section) : SectionNode(section == Sections.Scalars ? Sections.Data : section);
            folder.Children.Add(node);
            return node;
        }

        /// <summary>
        /// The user-defined objects of the library project (the first segment's) that this project
        /// lacks, added with their definitions (not their values), as a new segment gets them.
        /// </summary>
        public void AddUserObjectsOf(EngineProject library)
        {
            foreach (var node in library.Objects().Where(n => n.Id % 1000 > 500 && FindObject(n.Id) == null).ToList())
                UserFolder(node.Section).Children.Add(JsonConvert.DeserializeObject<EngineNode>(JsonConvert.SerializeObject(node, JsonSettings), JsonSettings));
        }

        public bool Remove(EngineNode node)
        {
            var parent = Parent(node);
            if (parent == null)
                return false;
            parent.Children.Remove(node);
            foreach (var key in State.Data.Keys.Where(k => k.EndsWith(":" + node.Id)).ToList())
                State.Data.Remove(key);
            return true;
        }

        #endregion

        #region Data

        internal enum Extent { Single, Row, Column, Grid }

        /// <summary>
        /// How a shape spans the project: one value, one row of development ages, one column of
        /// exposure periods, or the whole grid.
        /// </summary>
        internal static Extent ExtentOf(EngineNode node)
        {
            if (node.Section == Sections.Scalars)
                return Extent.Single;
            switch (node.Shape)
            {
                case ValueShape.SCALAR_VALUE:
                case ValueShape.Scalar:
                case ValueShape.ScalarObject:
                    return Extent.Single;
                case ValueShape.ROW_VECTOR_VALUE:
                case ValueShape.Row:
                case ValueShape.RowRange:
                case ValueShape.UltimateRow:
                case ValueShape.ROW_ARRAY:
                    return Extent.Row;
                case ValueShape.COL_VECTOR_VALUE:
                case ValueShape.Column:
                case ValueShape.Ultimate:
                case ValueShape.Comparison:
                case ValueShape.COL_ARRAY:
                case ValueShape.Rectangular_1_Column:
                case ValueShape.Vector:
                    return Extent.Column;
                default:
                    return Extent.Grid;
            }
        }

        public int Rows(EngineNode node)
        {
            var extent = ExtentOf(node);
            return extent == Extent.Single || extent == Extent.Row ? 1 : State.NumExp;
        }

        public int Cols(EngineNode node)
        {
            var extent = ExtentOf(node);
            return extent == Extent.Single || extent == Extent.Column ? 1 : State.NumDev;
        }

        /// <summary>
        /// The development ages row r of a triangle has reached at the valuation: the oldest
        /// exposure period (an all-prior first row too) has all of them, each later one as many
        /// fewer as an exposure period spans.
        /// </summary>
        public int AgesReached(int r)
        {
            var s = State;
            if (s.HasAllPrior && r == 0)
                return s.NumDev;
            var perExposure = Math.Max(1, s.ExpLen / Math.Max(1, s.DevLen));
            return Math.Max(0, Math.Min(s.NumDev, s.NumDev - r * perExposure));
        }

        public EngineData GetData(int layer, EngineNode node)
        {
            var key = layer + ":" + node.Id;
            if (!State.Data.TryGetValue(key, out var data))
            {
                data = EngineData.Blank(Rows(node), Cols(node));
                data.Resizable = node.IsResizable;
                State.Data[key] = data;
            }
            return data;
        }

        public IEnumerable<EngineData> AllData() => State.Data.Values;

        #endregion

        #region Notifications

        private readonly Dictionary<int, DataObjectStatus> _lastStatus = new Dictionary<int, DataObjectStatus>();

        public void Attach(EngineNotify notify)
        {
            if (!_notifiers.Contains(notify))
                _notifiers.Add(notify);
            if (notify.Target != null)
                _lastStatus[notify.Target.Node.Id] = notify.Target.Status;
        }

        public void Detach(EngineNotify notify) => _notifiers.Remove(notify);

        /// <summary>
        /// Tells the adapters of node about a change, then those of the tables computed from it
        /// (a whole-table update each); a table whose status changed also gets a status update.
        /// </summary>
        public void Changed(EngineNode node, int code, int cell)
        {
            Send(node, code, cell);
            foreach (var dependent in Dependents(node.Id))
                Send(dependent, EngineCodes.Table, 0);
        }

        private void Send(EngineNode node, int code, int cell)
        {
            var targets = _notifiers.Where(n => n.Target != null && n.Target.Node == node).ToList();
            foreach (var n in targets)
                n.Send(code, cell);
            var first = targets.FirstOrDefault();
            if (first != null)
            {
                var status = first.Target.Status;
                if (!_lastStatus.TryGetValue(node.Id, out var last) || last != status)
                {
                    _lastStatus[node.Id] = status;
                    foreach (var n in targets)
                        n.Send(EngineCodes.Status, 0);
                }
            }
        }

        /// <summary>
        /// The objects whose formulas use id, directly or through other formulas.
        /// </summary>
        public IEnumerable<EngineNode> Dependents(int id)
        {
            var found = new List<EngineNode>();
            var queue = new Queue<int>(new[] { id });
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                foreach (var n in Objects())
                {
                    if (found.Contains(n) || n.Id == id)
                        continue;
                    var refs = FormulaEvaluator.References(n.Formula)
                        .Concat(n.Method?.Columns?.SelectMany(col => FormulaEvaluator.References(col.Formula)) ?? Enumerable.Empty<int>());
                    if (refs.Contains(current))
                    {
                        found.Add(n);
                        queue.Enqueue(n.Id);
                    }
                }
            }
            return found;
        }

        public void NotifyAll(int code)
        {
            foreach (var n in _notifiers.ToList())
                n.Send(code, 0);
        }

        #endregion

        #region Settings

        /// <summary>
        /// The statistics of an exhibit type, or the project's defaults (type -1).
        /// </summary>
        public StatOptions StatOptionsFor(ExhibitType type)
        {
            if (State.StatOptions.TryGetValue((int)type, out var options))
                return options;
            State.StatOptions.TryGetValue(-1, out options);
            return options;
        }

        public SummaryOptionsState SummaryOptions(int reportId)
        {
            if (!State.SummaryOptions.TryGetValue(reportId, out var options))
                State.SummaryOptions[reportId] = options = new SummaryOptionsState();
            return options;
        }

        #endregion
    }

    internal sealed class InterpolationHelper
    {
        public EngineProject Project;
    }
}
