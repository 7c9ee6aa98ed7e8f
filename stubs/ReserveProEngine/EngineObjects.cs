// Stand-in for the native ReservePro engine (compiled into 037): the objects the glue opens
// (tables, exhibits, methods, their columns and factor series) and what they compute. Values
// that plainly follow from the stored data are computed here: the incremental view of a
// cumulative table, a formula of table references, numbers and + - * / ( ) taken cell by cell,
// age-to-age factors of an exhibit's source, averages of those factors, products of selected
// factors. Everything else (reserving methods, interpolation, curve fits, smoothing) fails with
// EngineUnavailableException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Belnevan.Client.Common;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;

namespace ReserveProEngine
{
    /// <summary>
    /// An object opened by the glue: a node of the catalogue seen in one layer.
    /// </summary>
    internal class EngineObject
    {
        public EngineProject Project;
        public EngineNode Node;
        public int Layer;
        public int BatchDepth;
        public bool BatchChanged;
        /// <summary>The update a closing batch sends: the kind of all its changes, or a whole-table update.</summary>
        public int BatchCode;
        /// <summary>Sub-objects (columns, factor series) handed out, freed with this object.</summary>
        public readonly Dictionary<int, IntPtr> Children = new Dictionary<int, IntPtr>();

        public EngineData Data => Project.GetData(Layer, Node);

        public bool HasFormula => Node.Formula != null && Node.Formula.Count > 0;

        /// <summary>The project's extent; a resizable table (the payment pattern rows) the size it holds.</summary>
        public virtual int Rows => Data.Resizable ? Data.Rows : Project.Rows(Node);

        public virtual int Cols => Data.Resizable ? Data.Cols : Project.Cols(Node);

        public virtual IList<FormulaToken> Formula => Node.Formula;

        public virtual string Name => Node.Name;

        public virtual bool IsReadOnly => HasFormula;

        /// <summary>
        /// A negative column counts the diagonals back from the row's latest one: -1 is the cell of
        /// the latest diagonal (the last age the row has reached in a triangle, the only column of
        /// a column, the last column of a row), -2 the one before, and so on. The trend-index
        /// table is written so and the last-diagonal readers read so. Where the row does not reach
        /// the diagonal, the column is negative: no cell, read as blank, writing changes nothing.
        /// </summary>
        public int Column(int r, int c) => c >= 0 ? c : (Rows > 1 && Cols > 1 ? Math.Min(Cols, Project.AgesReached(r)) : Cols) + c;

        /// <summary>Plain get: the incremental view of the stored cumulative values.</summary>
        public virtual double GetValue(int r, int c)
        {
            c = Column(r, c);
            if (c < 0)
                return double.NaN;
            var cum = Cumulative(r, c);
            if (double.IsNaN(cum) || c == 0)
                return cum;
            var prev = Cumulative(r, c - 1);
            return double.IsNaN(prev) ? cum : cum - prev;
        }

        /// <summary>
        /// Plain set: the incremental value of the cell; the later cells of the row keep their own
        /// increments. NaN blanks the cell.
        /// </summary>
        public virtual void SetValue(int r, int c, double v)
        {
            c = Column(r, c);
            if (c < 0)
                return;
            CheckWritable(r, c);
            var row = Data.Values[r];
            var later = Enumerable.Range(c + 1, Cols - c - 1).Select(k => GetValue(r, k)).ToArray();
            row[c] = double.IsNaN(v) ? double.NaN : Base(row, c) + v;
            for (int k = c + 1; k < Cols; k++)
            {
                if (!double.IsNaN(row[k]))
                    row[k] = Base(row, k) + later[k - c - 1];
            }
            Changed(EngineCodes.Cell, r * 10000 + c);
        }

        private static double Base(double[] row, int c) => c > 0 && !double.IsNaN(row[c - 1]) ? row[c - 1] : 0.0;

        public virtual double Cumulative(int r, int c)
        {
            c = Column(r, c);
            if (c < 0)
                return double.NaN;
            CheckCell(r, c);
            return HasFormula ? FormulaEvaluator.Evaluate(this, r, c) : Data.Values[r][c];
        }

        public virtual void SetCumulative(int r, int c, double v)
        {
            c = Column(r, c);
            if (c < 0)
                return;
            CheckWritable(r, c);
            Data.Values[r][c] = v;
            Changed(EngineCodes.Cell, r * 10000 + c);
        }

        /// <summary>
        /// Undefined outside the table, ReadOnly where the engine computes the value, else
        /// Editable.
        /// </summary>
        public virtual CellState GetCellState(int r, int c)
        {
            c = Column(r, c);
            if (r < 0 || c < 0 || r >= Rows || c >= Cols)
                return CellState.Undefined;
            return IsReadOnly ? CellState.ReadOnly : CellState.Editable;
        }

        public virtual DataObjectStatus Status
        {
            get
            {
                if (HasFormula)
                    return DataObjectStatus.Current;
                return Data.HasValues ? DataObjectStatus.Input_Manual : DataObjectStatus.Absent;
            }
        }

        protected void CheckCell(int r, int c)
        {
            c = Column(r, c);
            if (r < 0 || c < 0 || r >= Rows || c >= Cols)
                throw new ArgumentOutOfRangeException("cell", string.Format(CultureInfo.InvariantCulture, "Cell ({0},{1}) is outside table {2} ({3} x {4}).", r, c, Node.Id, Rows, Cols));
        }

        protected void CheckWritable(int r, int c)
        {
            CheckCell(r, c);
            if (IsReadOnly)
                throw new InvalidOperationException("Table " + Node.Id + " is calculated from its formula and cannot be written.");
        }

        public void Resize(int rows, int cols)
        {
            Data.Resize(rows, cols);
            Changed(EngineCodes.Resize, 0);
        }

        public void FillBlanks(double value, bool allCells)
        {
            if (IsReadOnly)
                throw new InvalidOperationException("Table " + Node.Id + " is calculated from its formula and cannot be written.");
            for (int r = 0; r < Rows; r++)
            {
                for (int c = 0; c < Cols; c++)
                {
                    if (allCells || double.IsNaN(Data.Values[r][c]))
                        Data.Values[r][c] = value;
                }
            }
            Changed(EngineCodes.Table, 0);
        }

        /// <summary>
        /// Announces a change to the adapters of this table, then to the tables computed from it;
        /// inside a batch it is announced once when the batch closes.
        /// </summary>
        public void Changed(int code, int cell)
        {
            if (BatchDepth > 0)
            {
                var kind = code == EngineCodes.Cell ? EngineCodes.Table : code;
                BatchCode = BatchChanged && BatchCode != kind ? EngineCodes.Table : kind;
                BatchChanged = true;
                return;
            }
            Project.Changed(Node, code, cell);
        }
    }

    /// <summary>
    /// The cumulative view of a table (ConstructCumulative): it reads and writes the stored values.
    /// </summary>
    internal sealed class CumulativeObject : EngineObject
    {
        public EngineObject Source;

        public override int Rows => Source.Rows;
        public override int Cols => Source.Cols;
        public override bool IsReadOnly => Source.IsReadOnly;
        public override double GetValue(int r, int c) => Source.Cumulative(r, c);
        public override void SetValue(int r, int c, double v) => Source.SetCumulative(r, c, v);
    }

    /// <summary>
    /// A vector handed to or returned by the engine: one value per row.
    /// </summary>
    internal sealed class VectorObject : EngineObject
    {
        public double[] Values;

        public override int Rows => Values.Length;
        public override int Cols => 1;
        public override bool IsReadOnly => false;
        public override IList<FormulaToken> Formula => null;
        public override double GetValue(int r, int c) { CheckCell(r, c); return Values[r]; }
        public override double Cumulative(int r, int c) => GetValue(r, c);
        public override void SetValue(int r, int c, double v) { CheckCell(r, c); Values[r] = v; }
        public override void SetCumulative(int r, int c, double v) => SetValue(r, c, v);
        public override DataObjectStatus Status => Values.Any(v => !double.IsNaN(v)) ? DataObjectStatus.Input_Manual : DataObjectStatus.Absent;
    }

    /// <summary>
    /// Weights of the ultimates of a summary report, one per row (SetWeights, UpdateWeight).
    /// </summary>
    internal sealed class WeightsObject : EngineObject
    {
        public int WeightObjectId;

        private double[] Values
        {
            get
            {
                var key = WeightObjectId.ToString(CultureInfo.InvariantCulture);
                if (!Project.State.Weights.TryGetValue(key, out var values))
                    Project.State.Weights[key] = values = Enumerable.Repeat(double.NaN, Project.State.NumExp).ToArray();
                return values;
            }
        }

        public override int Rows => Values.Length;
        public override int Cols => 1;
        public override bool IsReadOnly => false;
        public override IList<FormulaToken> Formula => null;
        public override string Name => "Weights";
        public override double GetValue(int r, int c) { CheckCell(r, c); return Values[r]; }
        public override double Cumulative(int r, int c) => GetValue(r, c);
        public override void SetValue(int r, int c, double v) { CheckCell(r, c); Values[r] = v; }
        public override void SetCumulative(int r, int c, double v) => SetValue(r, c, v);
        public override DataObjectStatus Status => Values.Any(v => !double.IsNaN(v)) ? DataObjectStatus.Input_Manual : DataObjectStatus.Absent;
    }

    /// <summary>
    /// An exhibit: the age-to-age factors of its source (exhibits with SDFs) or the values of its
    /// formula (ratio exhibits), with exclusions, statistics and selected factors. It has one
    /// column per development age, as its readers count; the last age-to-age column (to the tail)
    /// has no factor in the triangle, only a selected one.
    /// </summary>
    internal sealed class ExhibitObject : EngineObject
    {
        private bool Development => Node.HasSdf;

        public override int Rows => Project.State.NumExp;

        public override int Cols => Project.State.NumDev;

        public override bool IsReadOnly => true;

        public override double Cumulative(int r, int c) => GetValue(r, c);

        public override double GetValue(int r, int c)
        {
            CheckCell(r, c);
            if (!HasFormula)
                throw new InvalidOperationException("Exhibit " + Node.Id + " has no formula.");
            if (!Development)
                return FormulaEvaluator.Evaluate(this, r, c);
            if (c + 1 >= Cols)
                return double.NaN;
            var from = FormulaEvaluator.Evaluate(this, r, c);
            var to = FormulaEvaluator.Evaluate(this, r, c + 1);
            return double.IsNaN(from) || double.IsNaN(to) || from == 0 ? double.NaN : to / from;
        }

        public override DataObjectStatus Status => HasFormula ? DataObjectStatus.Current : DataObjectStatus.Absent;

        /// <summary>
        /// A factor of a development exhibit needs both of its ages reached by the row's exposure
        /// period; the cells beyond are Unavailable.
        /// </summary>
        public override CellState GetCellState(int r, int c)
        {
            var state = base.GetCellState(r, c);
            if (state != CellState.Undefined && Development && c + 1 >= Project.AgesReached(r))
                return CellState.Unavailable;
            return state;
        }

        public double[] Factors(int series)
        {
            var d = Data;
            var arr = series == 0 ? d.Selected : d.SelectedInterpolated;
            if (arr == null || arr.Length != Cols)
            {
                var resized = Enumerable.Repeat(double.NaN, Cols).ToArray();
                if (arr != null)
                    Array.Copy(arr, resized, Math.Min(arr.Length, resized.Length));
                arr = resized;
                if (series == 0) d.Selected = arr; else d.SelectedInterpolated = arr;
            }
            return arr;
        }

        public bool IsExcluded(int r, int c)
        {
            CheckCell(r, c);
            var e = Data.Excluded;
            return r < e.Length && c < e[r].Length && e[r][c];
        }

        public void SetExcluded(int r, int c, bool value)
        {
            CheckCell(r, c);
            var d = Data;
            if (d.Excluded.Length < Rows || d.Excluded.Any(x => x.Length < Cols))
                d.Excluded = EngineData.ResizeGrid(d.Excluded, Rows, Cols, false);
            d.Excluded[r][c] = value;
            Changed(EngineCodes.Table, r * 10000 + c);
        }

        private List<StatItem> Stats => (Project.StatOptionsFor(Node.ExhibitType)?.Stats) ?? new List<StatItem>();

        public int StatisticsCount => Stats.Count;

        /// <summary>
        /// Averages are one row; other statistics are fitted by the engine.
        /// </summary>
        public int StatisticsRows(int statIndex)
        {
            var item = Stat(statIndex);
            if (item.StatType != StatTypeEnum.Average)
                throw new EngineUnavailableException(item.StatType + " statistics");
            return 1;
        }

        private StatItem Stat(int statIndex)
        {
            var stats = Stats;
            if (statIndex < 0 || statIndex >= stats.Count)
                throw new ArgumentOutOfRangeException(nameof(statIndex));
            return stats[statIndex];
        }

        /// <summary>
        /// The average of column col over the rows the statistic keeps: rows with a factor that is
        /// not excluded (nor zero unless InclZeros), without the first row when asked, less
        /// ExclFirst oldest and ExclLast latest rows, the latest UseLast of them (0 for all), less
        /// the highest and lowest factor with ExclHiLow. Volume weighting divides the summed
        /// later values by the summed earlier ones; no weighting averages the factors.
        /// </summary>
        public double StatisticValue(int statIndex, int statRow, int col, bool excludeFirstRow)
        {
            var item = Stat(statIndex);
            if (item.StatType != StatTypeEnum.Average || statRow != 0)
                throw new EngineUnavailableException(item.StatType + " statistics");
            var rows = Enumerable.Range(excludeFirstRow ? 1 : 0, Math.Max(0, Rows - (excludeFirstRow ? 1 : 0)))
                .Where(r => !IsExcluded(r, col))
                .Select(r => new { r, f = GetValue(r, col) })
                .Where(x => !double.IsNaN(x.f) && (item.InclZeros || x.f != 0))
                .ToList();
            rows = rows.Skip(item.ExclFirst).ToList();
            rows = rows.Take(Math.Max(0, rows.Count - item.ExclLast)).ToList();
            if (item.UseLast > 0)
                rows = rows.Skip(Math.Max(0, rows.Count - item.UseLast)).ToList();
            if (item.ExclHiLow && rows.Count > 2)
            {
                var hi = rows.OrderByDescending(x => x.f).First();
                var lo = rows.OrderBy(x => x.f).First();
                rows = rows.Where(x => x != hi && x != lo).ToList();
            }
            if (rows.Count == 0)
                return double.NaN;
            if (IsUnweighted(item.Weight))
                return rows.Average(x => x.f);
            if (!IsVolumeWeighted(item.Weight) || !Development)
                throw new EngineUnavailableException(item.Weight + " weighted statistics");
            var from = rows.Sum(x => FormulaEvaluator.Evaluate(this, x.r, col));
            var to = rows.Sum(x => FormulaEvaluator.Evaluate(this, x.r, col + 1));
            return from == 0 ? double.NaN : to / from;
        }

        private static bool IsUnweighted(StatWeightEnum weight) => weight == StatWeightEnum.None;

        private static bool IsVolumeWeighted(StatWeightEnum weight) => weight == StatWeightEnum.Volume || weight == StatWeightEnum.Weighted;

        public string StatisticTitle(int statIndex, int statRow, bool abbreviate)
        {
            var item = Stat(statIndex);
            var weight = IsUnweighted(item.Weight) ? (abbreviate ? "Simple" : "Simple Average") : (abbreviate ? "Wtd" : "Weighted Average");
            var span = item.UseLast > 0 ? (abbreviate ? " " + item.UseLast : " - Latest " + item.UseLast) : (abbreviate ? " All" : " - All Periods");
            var hilo = item.ExclHiLow ? (abbreviate ? " xHL" : " Excluding High and Low") : string.Empty;
            return weight + span + hilo;
        }
    }

    /// <summary>
    /// A factor series of an exhibit: the factors (series 0 selected, 1 selected interpolated),
    /// their products to the tail (view 1) or the ratio to ultimate, the reciprocal (view 2).
    /// </summary>
    internal sealed class FactorObject : EngineObject
    {
        public ExhibitObject Exhibit;
        public int Series;
        public int View;

        public override int Rows => Exhibit.Cols;
        public override int Cols => 1;
        public override bool IsReadOnly => View != 0;
        public override IList<FormulaToken> Formula => null;

        public override double GetValue(int r, int c)
        {
            CheckCell(r, c);
            var factors = Exhibit.Factors(Series);
            if (View == 0)
                return factors[r];
            var product = 1.0;
            for (int k = r; k < factors.Length; k++)
                product *= factors[k];
            return View == 1 ? product : 1.0 / product;
        }

        public override double Cumulative(int r, int c) => GetValue(r, c);

        public override void SetValue(int r, int c, double v)
        {
            CheckWritable(r, c);
            Exhibit.Factors(Series)[r] = v;
            Exhibit.Changed(EngineCodes.SelectedFactor, r);
        }

        public override void SetCumulative(int r, int c, double v) => SetValue(r, c, v);

        public override DataObjectStatus Status => Exhibit.Factors(Series).Any(v => !double.IsNaN(v)) ? DataObjectStatus.Input_Manual : DataObjectStatus.Absent;
    }

    /// <summary>
    /// A method or report. Its columns come from the definition (or, for a summary report, from
    /// the included ultimates and the averages asked for); a column without a formula keeps what
    /// is written to it, a computed one needs the native engine.
    /// </summary>
    internal sealed class MethodObject : EngineObject
    {
        public int ColumnCount
        {
            get
            {
                if (Node.IsSummaryReport)
                {
                    var o = Project.SummaryOptions(Node.Id);
                    return o.IncludedUltimates.Count + (o.ShowAverage ? 1 : 0) + (o.ShowWeightedAverage ? 1 : 0);
                }
                return Node.Method?.Columns?.Count ?? 0;
            }
        }

        public int ColumnLength => Node.Method != null && Node.Method.Basis == 1 ? Project.State.NumDev : Project.State.NumExp;

        public override int Rows => ColumnLength;
        public override int Cols => ColumnCount;
        public override bool IsReadOnly => true;
        public override IList<FormulaToken> Formula => null;

        /// <summary>Computed columns wait for the native engine's calculation.</summary>
        public override DataObjectStatus Status => ColumnCount > 0 ? DataObjectStatus.Stale : DataObjectStatus.Absent;

        public ColumnDefinition Definition(int index) => Node.IsSummaryReport ? null : Node.Method?.Columns?[index];

        public override double GetValue(int r, int c) => throw new EngineUnavailableException("the values of method " + Node.Id);
        public override double Cumulative(int r, int c) => GetValue(r, c);
    }

    internal sealed class MethodColumnObject : EngineObject
    {
        public MethodObject Method;
        public int Index;

        private ColumnDefinition Definition => Method.Definition(Index);

        public override int Rows => Method.ColumnLength;
        public override int Cols => 1;
        public override IList<FormulaToken> Formula => Definition?.Formula;
        public override string Name
        {
            get
            {
                if (!Method.Node.IsSummaryReport)
                    return Definition?.Header ?? Definition?.Name ?? string.Empty;
                var o = Project.SummaryOptions(Method.Node.Id);
                if (Index < o.IncludedUltimates.Count)
                    return Project.FindObject(o.IncludedUltimates[Index])?.Name ?? o.IncludedUltimates[Index].ToString(CultureInfo.InvariantCulture);
                return Index == o.IncludedUltimates.Count && o.ShowAverage ? "Average" : "Weighted Average";
            }
        }

        /// <summary>
        /// A column the user fills (no formula, not read-only) keeps its values; the others are
        /// computed by the engine.
        /// </summary>
        private bool Stored => Definition != null && (Definition.Formula == null || Definition.Formula.Count == 0) && !Definition.IsReadOnly;

        public override bool IsReadOnly => !Stored;

        public SeriesType SeriesType => Definition != null && Definition.Hidden ? SeriesType.Informative : Stored ? SeriesType.Input : SeriesType.Regular;

        private double[] Values
        {
            get
            {
                var d = Method.Data;
                if (d.Rows != Rows || d.Cols != Method.Cols)
                    d.Resize(Rows, Method.Cols);
                return d.Values.Select(row => row[Index]).ToArray();
            }
        }

        public override double GetValue(int r, int c)
        {
            CheckCell(r, c);
            if (!Stored)
                throw new EngineUnavailableException("column " + Index + " of method " + Method.Node.Id);
            return Values[r];
        }

        public override double Cumulative(int r, int c) => GetValue(r, c);

        public override void SetValue(int r, int c, double v)
        {
            CheckWritable(r, c);
            var d = Method.Data;
            if (d.Rows != Rows || d.Cols != Method.Cols)
                d.Resize(Rows, Method.Cols);
            d.Values[r][Index] = v;
            Method.Changed(EngineCodes.Cell, r * 10000 + Index);
        }

        public override void SetCumulative(int r, int c, double v) => SetValue(r, c, v);

        public override DataObjectStatus Status => Stored ? (Values.Any(x => !double.IsNaN(x)) ? DataObjectStatus.Input_Manual : DataObjectStatus.Absent) : DataObjectStatus.Stale;
    }

    /// <summary>
    /// Cell-by-cell evaluation of a formula made of table references, numbers and + - * / ( ).
    /// A reference to a single value (scalar, one-cell table) applies to every cell. Any other
    /// token is a function of the engine's formula language and is not evaluated.
    /// </summary>
    internal static class FormulaEvaluator
    {
        public static double Evaluate(EngineObject target, int r, int c)
        {
            var tokens = target.Formula;
            var pos = 0;
            var visiting = new HashSet<int> { target.Node.Id };
            var value = Sum(target, tokens, ref pos, r, c, visiting);
            if (pos != tokens.Count)
                throw new EngineUnavailableException("formula '" + FormulaToken.ToString(tokens, true) + "'");
            return value;
        }

        private static double Sum(EngineObject t, IList<FormulaToken> tokens, ref int pos, int r, int c, HashSet<int> visiting)
        {
            var value = Product(t, tokens, ref pos, r, c, visiting);
            while (pos < tokens.Count && (tokens[pos].User == "+" || tokens[pos].User == "-"))
            {
                var op = tokens[pos++].User;
                var rhs = Product(t, tokens, ref pos, r, c, visiting);
                value = op == "+" ? value + rhs : value - rhs;
            }
            return value;
        }

        private static double Product(EngineObject t, IList<FormulaToken> tokens, ref int pos, int r, int c, HashSet<int> visiting)
        {
            var value = Operand(t, tokens, ref pos, r, c, visiting);
            while (pos < tokens.Count && (tokens[pos].User == "*" || tokens[pos].User == "/"))
            {
                var op = tokens[pos++].User;
                var rhs = Operand(t, tokens, ref pos, r, c, visiting);
                value = op == "*" ? value * rhs : (rhs == 0 ? double.NaN : value / rhs);
            }
            return value;
        }

        private static double Operand(EngineObject t, IList<FormulaToken> tokens, ref int pos, int r, int c, HashSet<int> visiting)
        {
            if (pos >= tokens.Count)
                throw new EngineUnavailableException("formula '" + FormulaToken.ToString(tokens, true) + "'");
            var token = tokens[pos++];
            if (token.User == "-")
                return -Operand(t, tokens, ref pos, r, c, visiting);
            if (token.User == "(")
            {
                var inner = Sum(t, tokens, ref pos, r, c, visiting);
                if (pos >= tokens.Count || tokens[pos++].User != ")")
                    throw new EngineUnavailableException("formula '" + FormulaToken.ToString(tokens, true) + "'");
                return inner;
            }
            if (token.RefId.HasValue)
                return Reference(t, token.RefId.Value, r, c, visiting);
            if (!token.RefId.HasValue && double.TryParse(token.User, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                return number;
            throw new EngineUnavailableException("formula term '" + token.User + "'");
        }

        private static double Reference(EngineObject t, int id, int r, int c, HashSet<int> visiting)
        {
            var node = t.Project.FindObject(id % 1000000000);
            if (node == null || node.Section == Sections.Methods || node.Section == Sections.Reports || node.Section == Sections.Exhibits)
                throw new EngineUnavailableException("the values of table " + id + " in a formula");
            if (!visiting.Add(node.Id))
                throw new InvalidOperationException("The formula of table " + t.Node.Id + " refers to itself.");
            try
            {
                var source = new EngineObject { Project = t.Project, Node = node, Layer = t.Layer };
                if (source.Rows == 1 && source.Cols == 1)
                    return source.HasFormula ? EvaluateNested(source, 0, 0, visiting) : source.Data.Values[0][0];
                var rr = source.Rows == 1 ? 0 : r;
                var cc = source.Cols == 1 ? 0 : c;
                if (rr >= source.Rows || cc >= source.Cols)
                    return double.NaN;
                return source.HasFormula ? EvaluateNested(source, rr, cc, visiting) : source.Data.Values[rr][cc];
            }
            finally
            {
                visiting.Remove(node.Id);
            }
        }

        private static double EvaluateNested(EngineObject source, int r, int c, HashSet<int> visiting)
        {
            var tokens = source.Formula;
            var pos = 0;
            var value = Sum(source, tokens, ref pos, r, c, visiting);
            if (pos != tokens.Count)
                throw new EngineUnavailableException("formula '" + FormulaToken.ToString(tokens, true) + "'");
            return value;
        }

        /// <summary>
        /// The ids a formula refers to.
        /// </summary>
        public static IEnumerable<int> References(IEnumerable<FormulaToken> tokens) =>
            tokens == null ? Enumerable.Empty<int>() : tokens.Where(t => t.RefId.HasValue).Select(t => t.RefId.Value % 1000000000);
    }

    /// <summary>
    /// The update codes the engine sends to the adapters (wParam of the notifier).
    /// </summary>
    internal static class EngineCodes
    {
        public static readonly int Cell = (int)RpUpdateType.Value;
        public static readonly int Table = (int)RpUpdateType.RpTableChanged;
        public static readonly int Resize = (int)RpUpdateType.DimensionOrLength;
        public static readonly int SelectedFactor = (int)RpUpdateType.RpSelectedFactorChanged;
        /// <summary>Status change: the glue tells the project, not the table's subscribers.</summary>
        public const int Status = 0x7F01;
    }

    /// <summary>
    /// Change notifier of one adapter: the engine calls the adapter's delegate.
    /// </summary>
    internal sealed class EngineNotify
    {
        public Action<int, int> Callback;
        public EngineObject Target;

        public void Send(int wParam, int lParam) => Callback?.Invoke(wParam, lParam);
    }
}
