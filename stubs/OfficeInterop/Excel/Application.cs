// Stand-in for Microsoft.Office.Interop.Excel's Application, Workbooks, Workbook, Sheets and
// Worksheet (Excel can't be had here): workbooks are kept in memory, so what the code wrote into a
// sheet can be read back; nothing is shown and nothing is saved.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public bool Visible { get; set; }

        public bool DisplayAlerts { get; set; }

        public Workbooks Workbooks { get; }

        /// <summary>The workbook added last; null before any.</summary>
        public Workbook ActiveWorkbook => Workbooks.Items.LastOrDefault();

        /// <summary>The sheets of the active workbook (null without one).</summary>
        public Sheets Sheets => ActiveWorkbook?.Worksheets;

        /// <summary>The active workbook's last sheet added; null without a workbook.</summary>
        public dynamic ActiveSheet => ActiveWorkbook?.ActiveSheet;
    }

    public class Workbooks : IEnumerable
    {
        private readonly Application _application;
        internal readonly List<Workbook> Items = new List<Workbook>();

        internal Workbooks(Application application)
        {
            _application = application;
        }

        public int Count => Items.Count;

        /// <summary>Adds a workbook with one empty sheet and makes it the active one.</summary>
        public Workbook Add(object Template = null)
        {
            var workbook = new Workbook(_application);
            Items.Add(workbook);
            return workbook;
        }

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public interface _Workbook
    {
        void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null);

        Names Names { get; }

        Styles Styles { get; }

        Sheets Worksheets { get; }
    }

    public class Workbook : _Workbook
    {
        internal Workbook(Application application)
        {
            Application = application;
            Names = new Names();
            Styles = new Styles();
            Worksheets = new Sheets(this);
            ActiveSheet = Worksheets.AddSheet(null);
        }

        public Application Application { get; }

        public Names Names { get; }

        public Styles Styles { get; }

        public Sheets Worksheets { get; }

        internal Worksheet ActiveSheet { get; set; }

        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            Application.Workbooks.Items.Remove(this);
        }
    }

    public class Sheets : IEnumerable
    {
        private readonly Workbook _workbook;
        internal readonly List<Worksheet> Items = new List<Worksheet>();

        internal Sheets(Workbook workbook)
        {
            _workbook = workbook;
        }

        public int Count => Items.Count;

        /// <summary>A sheet by its 1-based position or its name; an unknown one throws, as the
        /// callers expect.</summary>
        public dynamic this[object Index]
        {
            get
            {
                if (Index is string name)
                {
                    return Items.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
                        ?? throw new ArgumentException($"There is no sheet named '{name}'.");
                }

                int position = Convert.ToInt32(Index);
                if (position < 1 || position > Items.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(Index), $"There is no sheet {position}.");
                }

                return Items[position - 1];
            }
        }

        /// <summary>Adds a new sheet before or after the given one (at the end without either) and
        /// makes it the active sheet.</summary>
        public object Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            var sheet = AddSheet(Before as Worksheet ?? After as Worksheet, Before is Worksheet);
            _workbook.ActiveSheet = sheet;
            return sheet;
        }

        internal Worksheet AddSheet(Worksheet anchor, bool before = false)
        {
            int number = 1;
            while (Items.Any(s => s.Name == "Sheet" + number))
            {
                number++;
            }

            var sheet = new Worksheet(_workbook, "Sheet" + number);
            int index = anchor == null ? Items.Count : Items.IndexOf(anchor) + (before ? 0 : 1);
            Items.Insert(index, sheet);
            return sheet;
        }

        internal void Remove(Worksheet sheet)
        {
            Items.Remove(sheet);
            if (_workbook.ActiveSheet == sheet)
            {
                _workbook.ActiveSheet = Items.LastOrDefault();
            }
        }

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public interface _Worksheet
    {
        void Delete();

        string Name { get; set; }

        Range Cells { get; }

        Range Columns { get; }

        Range Rows { get; }
    }

    public class Worksheet : _Worksheet
    {
        internal readonly Dictionary<(int Row, int Column), Cell> CellMap = new Dictionary<(int Row, int Column), Cell>();
        internal readonly List<Range> MergedAreas = new List<Range>();

        internal Worksheet(Workbook workbook, string name)
        {
            Workbook = workbook;
            Name = name;
        }

        internal Workbook Workbook { get; }

        public string Name { get; set; }

        /// <summary>Every cell of the sheet; index it with [row, column] (1-based).</summary>
        public Range Cells => new Range(this, 1, 1, Range.MaxRows, Range.MaxColumns, RangeView.Cells);

        public Range Rows => new Range(this, 1, 1, Range.MaxRows, Range.MaxColumns, RangeView.Rows);

        public Range Columns => new Range(this, 1, 1, Range.MaxRows, Range.MaxColumns, RangeView.Columns);

        public void Delete()
        {
            Workbook.Worksheets.Remove(this);
        }

        internal Cell GetCell(int row, int column, bool create)
        {
            if (!CellMap.TryGetValue((row, column), out var cell) && create)
            {
                cell = new Cell();
                CellMap[(row, column)] = cell;
            }

            return cell;
        }
    }
}
