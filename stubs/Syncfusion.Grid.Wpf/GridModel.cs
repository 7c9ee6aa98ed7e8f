// Stand-in for Syncfusion's grid model (GridModel and its options, sizes, selections and events;
// Syncfusion.Grid.Wpf, not served). It keeps the grid's data for real: row and column counts,
// header counts, stored cell styles (moved along when columns or rows are inserted or removed),
// row heights and column widths, covered ranges, selections and the cell models by type. A
// cell's style is composed from the table or header style and the stored cell, then handed to
// QueryCellInfo; what a caller sets on it is written back to the stored cell.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Syncfusion.Windows.Controls.Cells;

namespace Syncfusion.Windows.Controls.Grid
{
    [Flags]
    public enum GridSelectionFlags
    {
        None = 0,
        Row = 1,
        Column = 2,
        Table = 4,
        Cell = 8,
        Multiple = 16,
        Shift = 32,
        Keyboard = 64,
        AlphaBlend = 128,
        Any = 0xF
    }

    public enum GridCellActivateAction
    {
        None,
        SetCurrent,
        SelectAll,
        PositionCaret,
        DblClickOnCell,
        ClickOnCell
    }

    public enum GridControlLengthUnitType
    {
        None,
        Auto,
        AutoFillLastColumn,
        Star,
        AutoWithLastColumnFill
    }

    public enum EnterKeyBehaviour
    {
        None,
        NextColumn,
        SameColumnNextRow
    }

    public enum GridWrapCellBehavior
    {
        None,
        WrapRow,
        NextControlInForm
    }

    [Flags]
    public enum GridResizeToFitOptions
    {
        None = 0,
        NoAutoShrink = 1,
        ResizeCoveredCells = 2,
        IncludeHeaders = 4
    }

    public enum GridQueryBounds
    {
        Width,
        Height,
        Both
    }

    public enum GridSelectionReason
    {
        Unknown,
        SetCurrentCell,
        MouseDown,
        MouseMove,
        MouseUp,
        SelectRange,
        ClearSelection,
        TableChanged,
        Keyboard
    }

    public class GridModelOptions
    {
        public GridSelectionFlags AllowSelection { get; set; } = GridSelectionFlags.Any | GridSelectionFlags.Multiple | GridSelectionFlags.Shift | GridSelectionFlags.Keyboard;

        public GridCellActivateAction ActivateCurrentCellBehavior { get; set; } = GridCellActivateAction.DblClickOnCell;

        public GridControlLengthUnitType ColumnSizer { get; set; }

        public bool ExcelLikeTabNavigation { get; set; }

        public bool ExcelLikeSelectionFrame { get; set; }

        public bool ExcelLikeCurrentCell { get; set; }

        public EnterKeyBehaviour EnterKeyBehaviour { get; set; } = EnterKeyBehaviour.SameColumnNextRow;

        public bool WrapCell { get; set; }

        public GridWrapCellBehavior WrapCellBehavior { get; set; }

        public Brush CurrentCellBorder { get; set; }

        public double CurrentCellBorderWidth { get; set; } = 1;
    }

    /// <summary>The heights of the rows or the widths of the columns; a line not set has the
    /// default size.</summary>
    public class GridModelLineSizes
    {
        private readonly Dictionary<int, double> _sizes = new Dictionary<int, double>();
        private readonly Func<int> _count;

        internal GridModelLineSizes(Func<int> count, double defaultLineSize)
        {
            _count = count;
            DefaultLineSize = defaultLineSize;
        }

        public double DefaultLineSize { get; set; }

        public int Count
        {
            get { return _count(); }
        }

        public double this[int index]
        {
            get
            {
                double size;
                return _sizes.TryGetValue(index, out size) ? size : DefaultLineSize;
            }
            set { _sizes[index] = value; }
        }

        public void SetRange(int from, int to, double size)
        {
            for (int i = from; i <= to; i++)
                _sizes[i] = size;
        }

        public void ResetRange(int from, int to)
        {
            for (int i = from; i <= to; i++)
                _sizes.Remove(i);
        }

        /// <summary>The sum of the sizes of every line of the grid.</summary>
        public double TotalExtent
        {
            get { return GetTotal(0, Count - 1); }
        }

        public double GetTotal(int from, int to)
        {
            double total = 0;
            for (int i = from; i <= to; i++)
                total += this[i];
            return total;
        }

        /// <summary>The line at an offset from the first line, or -1 past the last.</summary>
        public int LineAt(double offset)
        {
            double start = 0;
            for (int i = 0; i < Count; i++)
            {
                start += this[i];
                if (offset < start)
                    return i;
            }
            return -1;
        }

        internal void Insert(int at, int count)
        {
            Shift(at, count);
        }

        internal void Remove(int at, int count)
        {
            for (int i = at; i < at + count; i++)
                _sizes.Remove(i);
            Shift(at + count, -count);
        }

        private void Shift(int from, int by)
        {
            var moved = _sizes.Where(p => p.Key >= from).ToList();
            foreach (var pair in moved)
                _sizes.Remove(pair.Key);
            foreach (var pair in moved)
                _sizes[pair.Key + by] = pair.Value;
        }
    }

    /// <summary>The model's selections, with the calls that change them and tell the listeners.</summary>
    public class GridModelSelections
    {
        private readonly GridModel _model;

        internal GridModelSelections(GridModel model)
        {
            _model = model;
        }

        public GridRangeInfoList Ranges
        {
            get { return _model.SelectedRanges; }
        }

        public void Clear()
        {
            if (Ranges.Count == 0)
                return;
            Ranges.Clear();
            _model.RaiseSelectionChanged(GridRangeInfo.Empty, GridSelectionReason.ClearSelection);
        }

        public void Add(GridRangeInfo range)
        {
            SelectRange(range, true);
        }

        /// <summary>Adds the range to the selection (select) or takes it out.</summary>
        public void SelectRange(GridRangeInfo range, bool select)
        {
            if (select)
            {
                Ranges.Add(range);
            }
            else
            {
                Ranges.Remove(range);
            }
            _model.RaiseSelectionChanged(range, GridSelectionReason.SelectRange);
        }
    }

    /// <summary>The cell models by cell type name.</summary>
    public class GridCellModelCollection : Dictionary<string, GridCellModelBase>
    {
        private readonly GridModel _model;

        internal GridCellModelCollection(GridModel model)
        {
            _model = model;
        }

        public new void Add(string cellType, GridCellModelBase cellModel)
        {
            cellModel.Model = _model;
            this[cellType] = cellModel;
        }
    }

    public class GridModel
    {
        private readonly Dictionary<long, GridStyleInfo> _cells = new Dictionary<long, GridStyleInfo>();
        private int _rowCount;
        private int _columnCount;

        public GridModel()
        {
            TableStyle = new GridStyleInfo();
            HeaderStyle = new GridStyleInfo(TableStyle) { CellType = "Header" };
            Options = new GridModelOptions();
            RowHeights = new GridModelLineSizes(() => RowCount, 22);
            ColumnWidths = new GridModelLineSizes(() => ColumnCount, 65);
            SelectedRanges = new GridRangeInfoList();
            Selections = new GridModelSelections(this);
            CoveredCells = new List<CellSpanInfo>();
            CellModels = new GridCellModelCollection(this);
            foreach (var type in new[] { "TextBox", "Static", "Header", "CheckBox", "ComboBox", "DataBoundTemplate" })
                CellModels.Add(type, new GridCellModel<GridCellRendererBase>());
            TextDataExchange = new GridTextDataExchange(this);
        }

        public event EventHandler<GridQueryCellInfoEventArgs> QueryCellInfo;

        public event EventHandler<GridCommitCellInfoEventArgs> CommittedCellInfo;

        public event EventHandler<GridSelectionChangedEventArgs> SelectionChanged;

        public event EventHandler<GridQueryContextMenuInfoEventArgs> QueryContextMenuInfo;

        /// <summary>Raised after the row or column count changed.</summary>
        public event EventHandler TableChanged;

        public int RowCount
        {
            get { return _rowCount; }
            set
            {
                if (_rowCount == value)
                    return;
                _rowCount = value;
                OnTableChanged();
            }
        }

        public int ColumnCount
        {
            get { return _columnCount; }
            set
            {
                if (_columnCount == value)
                    return;
                _columnCount = value;
                OnTableChanged();
            }
        }

        /// <summary>The number of header rows at the top (rows 0 to HeaderRows - 1).</summary>
        public int HeaderRows { get; set; } = 1;

        /// <summary>The number of header columns at the left.</summary>
        public int HeaderColumns { get; set; } = 1;

        public int FrozenRows { get; set; }

        public int FrozenColumns { get; set; }

        public GridStyleInfo TableStyle { get; private set; }

        public GridStyleInfo HeaderStyle { get; private set; }

        public GridModelOptions Options { get; private set; }

        public GridModelLineSizes RowHeights { get; private set; }

        public GridModelLineSizes ColumnWidths { get; private set; }

        public GridRangeInfoList SelectedRanges { get; private set; }

        public GridModelSelections Selections { get; private set; }

        /// <summary>Blocks of cells shown as one cell (the top-left cell's style stands for the
        /// block).</summary>
        public List<CellSpanInfo> CoveredCells { get; private set; }

        public GridCellModelCollection CellModels { get; private set; }

        public bool EnableContextMenu { get; set; }

        /// <summary>Copies, cuts and pastes the selection for the grid's commands.</summary>
        public IGridCopyPaste GridCopyPaste { get; set; }

        /// <summary>Turns text from the clipboard into cell values.</summary>
        public GridTextDataExchange TextDataExchange { get; set; }

        /// <summary>The control showing the model.</summary>
        public GridControlBase ActiveGridView { get; internal set; }

        /// <summary>The control showing the model.</summary>
        public GridControlBase Grid
        {
            get { return ActiveGridView; }
        }

        /// <summary>
        /// The selected block: the last selected range, or the current cell when nothing is
        /// selected. Setting it replaces the selection.
        /// </summary>
        public GridRangeInfo SelectedCells
        {
            get
            {
                if (SelectedRanges.Count > 0)
                    return SelectedRanges.ActiveRange;
                var current = ActiveGridView != null ? ActiveGridView.CurrentCell : null;
                return current != null && current.HasCurrentCell
                    ? GridRangeInfo.Cell(current.RowIndex, current.ColumnIndex)
                    : GridRangeInfo.Empty;
            }
            set
            {
                SelectedRanges.Clear();
                if (value != null && !value.IsEmpty)
                    SelectedRanges.Add(value);
                RaiseSelectionChanged(value ?? GridRangeInfo.Empty, GridSelectionReason.SelectRange);
            }
        }

        public bool IsHeaderCell(int row, int column)
        {
            return row < HeaderRows || column < HeaderColumns;
        }

        private static long Key(int row, int column)
        {
            return ((long)row << 32) | (uint)column;
        }

        /// <summary>The stored data of a cell, made on first use.</summary>
        private GridStyleInfo Stored(int row, int column)
        {
            GridStyleInfo stored;
            if (!_cells.TryGetValue(Key(row, column), out stored))
            {
                stored = new GridStyleInfo();
                _cells[Key(row, column)] = stored;
            }
            return stored;
        }

        /// <summary>
        /// The cell's style: the stored cell over the header or table style, as completed by the
        /// QueryCellInfo handlers. Values set on it afterwards are stored with the cell.
        /// </summary>
        public GridStyleInfo this[int row, int column]
        {
            get
            {
                var style = new GridStyleInfo(IsHeaderCell(row, column) ? HeaderStyle : TableStyle)
                {
                    Model = this,
                    CellRowColumnIndex = new RowColumnIndex(row, column)
                };
                GridStyleInfo stored;
                if (_cells.TryGetValue(Key(row, column), out stored))
                    style.CopyFrom(stored);
                var handler = QueryCellInfo;
                if (handler != null)
                    handler(this, new GridQueryCellInfoEventArgs(row, column, style));
                style.Store = Stored(row, column);
                return style;
            }
        }

        /// <summary>Stores a cell's new value and tells the CommittedCellInfo listeners.</summary>
        public void CommitCellValue(int row, int column, object value)
        {
            var style = this[row, column];
            style.CellValue = value;
            var handler = CommittedCellInfo;
            if (handler != null)
                handler(this, new GridCommitCellInfoEventArgs(row, column, style));
            InvalidateCell(GridRangeInfo.Cell(row, column));
        }

        /// <summary>The covered block holding the cell, or null.</summary>
        public CellSpanInfo GetCoveredCell(int row, int column)
        {
            return CoveredCells.FirstOrDefault(c => c.Contains(row, column));
        }

        public void InsertColumns(int at, int count)
        {
            MoveCells(c => c.Value >= at, (r, c) => Key(r, c + count));
            ColumnWidths.Insert(at, count);
            ColumnCount += count;
        }

        public void RemoveColumns(int at, int count)
        {
            foreach (var key in _cells.Keys.Where(k => Column(k) >= at && Column(k) < at + count).ToList())
                _cells.Remove(key);
            MoveCells(c => c.Value >= at + count, (r, c) => Key(r, c - count));
            ColumnWidths.Remove(at, count);
            ColumnCount -= count;
        }

        public void InsertRows(int at, int count)
        {
            MoveCells(c => c.Key >= at, (r, c) => Key(r + count, c));
            RowHeights.Insert(at, count);
            RowCount += count;
        }

        public void RemoveRows(int at, int count)
        {
            foreach (var key in _cells.Keys.Where(k => Row(k) >= at && Row(k) < at + count).ToList())
                _cells.Remove(key);
            MoveCells(c => c.Key >= at + count, (r, c) => Key(r - count, c));
            RowHeights.Remove(at, count);
            RowCount -= count;
        }

        private static int Row(long key)
        {
            return (int)(key >> 32);
        }

        private static int Column(long key)
        {
            return (int)(key & 0xFFFFFFFF);
        }

        private void MoveCells(Func<KeyValuePair<int, int>, bool> moves, Func<int, int, long> newKey)
        {
            var moved = _cells.Where(p => moves(new KeyValuePair<int, int>(Row(p.Key), Column(p.Key)))).ToList();
            foreach (var pair in moved)
                _cells.Remove(pair.Key);
            foreach (var pair in moved)
                _cells[newKey(Row(pair.Key), Column(pair.Key))] = pair.Value;
        }

        /// <summary>Clears the stored data of every cell.</summary>
        public void ResetVolatileData()
        {
            _cells.Clear();
        }

        /// <summary>Sets each row of the range to its tallest cell's preferred height.</summary>
        public void ResizeRowsToFit(GridRangeInfo range, GridResizeToFitOptions options = GridResizeToFitOptions.None)
        {
            var cells = range.ExpandRange(0, 0, RowCount - 1, ColumnCount - 1);
            for (int row = cells.Top; row <= cells.Bottom; row++)
            {
                double height = 0;
                for (int column = cells.Left; column <= cells.Right; column++)
                    height = Math.Max(height, PreferredSize(row, column, GridQueryBounds.Height).Height);
                if ((options & GridResizeToFitOptions.NoAutoShrink) == 0 || height > RowHeights[row])
                    RowHeights[row] = height;
            }
            InvalidateCell(cells);
        }

        /// <summary>Sets each column of the range to its widest cell's preferred width.</summary>
        public void ResizeColumnsToFit(GridRangeInfo range, GridResizeToFitOptions options = GridResizeToFitOptions.None)
        {
            var cells = range.ExpandRange(0, 0, RowCount - 1, ColumnCount - 1);
            for (int column = cells.Left; column <= cells.Right; column++)
            {
                double width = 0;
                for (int row = cells.Top; row <= cells.Bottom; row++)
                    width = Math.Max(width, PreferredSize(row, column, GridQueryBounds.Width).Width);
                if ((options & GridResizeToFitOptions.NoAutoShrink) == 0 || width > ColumnWidths[column])
                    ColumnWidths[column] = width;
            }
            InvalidateCell(cells);
        }

        private Size PreferredSize(int row, int column, GridQueryBounds bounds)
        {
            var style = this[row, column];
            var cellModel = style.CellModel ?? CellModels["TextBox"];
            return cellModel.CalculatePreferredCellSize(row, column, style, bounds);
        }

        /// <summary>Asks the views showing the cells to draw them again.</summary>
        public void InvalidateCell(CellSpanInfo range)
        {
            if (ActiveGridView != null)
                ActiveGridView.InvalidateCells();
        }

        public void InvalidateCell(RowColumnIndex cell)
        {
            InvalidateCell(GridRangeInfo.Cell(cell.RowIndex, cell.ColumnIndex));
        }

        internal void RaiseSelectionChanged(GridRangeInfo range, GridSelectionReason reason)
        {
            var handler = SelectionChanged;
            if (handler != null)
                handler(this, new GridSelectionChangedEventArgs(range, reason));
        }

        internal ContextMenu RaiseQueryContextMenuInfo(int row, int column)
        {
            var handler = QueryContextMenuInfo;
            if (handler == null)
                return null;
            var e = new GridQueryContextMenuInfoEventArgs(row, column);
            handler(this, e);
            return e.Cancel ? null : e.ContextMenu;
        }

        protected virtual void OnTableChanged()
        {
            var handler = TableChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
            RaiseSelectionChanged(GridRangeInfo.Table(), GridSelectionReason.TableChanged);
        }
    }
}
