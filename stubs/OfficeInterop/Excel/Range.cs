// Stand-in for Microsoft.Office.Interop.Excel.Range with its Font and Borders (Excel can't be had
// here): a block of cells of an in-memory sheet, seen as cells, rows or columns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    internal enum RangeView
    {
        Cells,
        Rows,
        Columns
    }

    /// <summary>What one cell holds.</summary>
    internal class Cell
    {
        public object Value;
        public object NumberFormat;
        public Style Style;
        public object HorizontalAlignment;
        public object VerticalAlignment;
        public readonly Font Font = new Font();
        public readonly Borders Borders = new Borders();
    }

    public class Range : IEnumerable
    {
        internal const int MaxRows = 1048576;
        internal const int MaxColumns = 16384;

        private readonly RangeView _view;

        internal Range(Worksheet sheet, int row, int column, int lastRow, int lastColumn, RangeView view)
        {
            Worksheet = sheet;
            Row = row;
            Column = column;
            LastRow = lastRow;
            LastColumn = lastColumn;
            _view = view;
        }

        public Worksheet Worksheet { get; }

        /// <summary>First row (1-based).</summary>
        public int Row { get; }

        /// <summary>First column (1-based).</summary>
        public int Column { get; }

        internal int LastRow { get; }

        internal int LastColumn { get; }

        internal int RowCount => LastRow - Row + 1;

        internal int ColumnCount => LastColumn - Column + 1;

        public Range Cells => With(RangeView.Cells);

        public Range Rows => With(RangeView.Rows);

        public Range Columns => With(RangeView.Columns);

        /// <summary>Rows in the rows view, columns in the columns view, cells otherwise.</summary>
        public int Count => _view == RangeView.Rows ? RowCount : _view == RangeView.Columns ? ColumnCount : RowCount * ColumnCount;

        /// <summary>The cell at [row, column], counted from this range's first cell (1-based).
        /// Setting it writes the value into that cell.</summary>
        public dynamic this[object RowIndex, object ColumnIndex]
        {
            get => CellAt(Convert.ToInt32(RowIndex), Convert.ToInt32(ColumnIndex));
            set => CellAt(Convert.ToInt32(RowIndex), Convert.ToInt32(ColumnIndex)).Value = value;
        }

        /// <summary>The n-th row in the rows view, the n-th column in the columns view, the n-th
        /// cell (row by row) otherwise (1-based).</summary>
        public dynamic this[object Index] => Part(Convert.ToInt32(Index));

        private Range Part(int n)
        {
            switch (_view)
            {
                case RangeView.Rows:
                    return new Range(Worksheet, Row + n - 1, Column, Row + n - 1, LastColumn, RangeView.Cells);
                case RangeView.Columns:
                    return new Range(Worksheet, Row, Column + n - 1, LastRow, Column + n - 1, RangeView.Cells);
                default:
                    return CellAt((n - 1) / ColumnCount + 1, (n - 1) % ColumnCount + 1);
            }
        }

        /// <summary>A range of [rows, columns] that starts at this range's first cell.</summary>
        public ResizeIndexer Resize => new ResizeIndexer(this);

        /// <summary>The absolute A1 address, e.g. "$A$5:$H$12" (one cell: "$A$5").</summary>
        public AddressIndexer Address => new AddressIndexer(this);

        /// <summary>A single cell gives its value; a block gives a zero-based object[,]. Setting a
        /// two-dimensional array fills the block from it; one-dimensional arrays fill along the
        /// row (or the column when the block is one column wide); anything else fills every cell.</summary>
        public dynamic Value
        {
            get
            {
                if (RowCount == 1 && ColumnCount == 1)
                {
                    return Worksheet.GetCell(Row, Column, false)?.Value;
                }

                var values = new object[RowCount, ColumnCount];
                for (int r = 0; r < RowCount; r++)
                {
                    for (int c = 0; c < ColumnCount; c++)
                    {
                        values[r, c] = Worksheet.GetCell(Row + r, Column + c, false)?.Value;
                    }
                }

                return values;
            }
            set
            {
                object v = value;
                if (v is Array array && array.Rank == 2)
                {
                    int rows = Math.Min(RowCount, array.GetLength(0));
                    int cols = Math.Min(ColumnCount, array.GetLength(1));
                    for (int r = 0; r < rows; r++)
                    {
                        for (int c = 0; c < cols; c++)
                        {
                            Cell(Row + r, Column + c).Value = array.GetValue(array.GetLowerBound(0) + r, array.GetLowerBound(1) + c);
                        }
                    }
                }
                else if (v is Array line && line.Rank == 1)
                {
                    bool down = ColumnCount == 1 && RowCount > 1;
                    int n = Math.Min(down ? RowCount : ColumnCount, line.Length);
                    for (int i = 0; i < n; i++)
                    {
                        Cell(down ? Row + i : Row, down ? Column : Column + i).Value = line.GetValue(line.GetLowerBound(0) + i);
                    }
                }
                else
                {
                    ForEachCell(cell => cell.Value = v);
                }
            }
        }

        public object NumberFormat
        {
            get => FirstCell.NumberFormat;
            set => ForEachCell(cell => cell.NumberFormat = value);
        }

        public object Style
        {
            get => FirstCell.Style;
            set => ForEachCell(cell => cell.Style = (Style)value);
        }

        public object HorizontalAlignment
        {
            get => FirstCell.HorizontalAlignment;
            set => ForEachCell(cell => cell.HorizontalAlignment = value);
        }

        public object VerticalAlignment
        {
            get => FirstCell.VerticalAlignment;
            set => ForEachCell(cell => cell.VerticalAlignment = value);
        }

        /// <summary>The font of the first cell; a change made through it applies to every cell
        /// of the range.</summary>
        public Font Font => new Font(this);

        /// <summary>The borders of the first cell; a change applies to every cell of the range.</summary>
        public Borders Borders => new Borders(this);

        /// <summary>Giving a range a name adds it to the workbook's names (replacing one of the
        /// same name).</summary>
        public object Name
        {
            get => Worksheet.Workbook.Names.Items.FirstOrDefault(n => n.RefersTo == this.ToString());
            set => Worksheet.Workbook.Names.Add(Convert.ToString(value), this);
        }

        /// <summary>Joins the cells into one area; across: one area per row.</summary>
        public void Merge(object Across = null)
        {
            if (Across is bool across && across)
            {
                for (int r = Row; r <= LastRow; r++)
                {
                    Worksheet.MergedAreas.Add(new Range(Worksheet, r, Column, r, LastColumn, RangeView.Cells));
                }
            }
            else
            {
                Worksheet.MergedAreas.Add(With(RangeView.Cells));
            }
        }

        /// <summary>Sizes the columns (or rows) to their contents; the in-memory sheet keeps no
        /// widths or heights, so there is nothing to change.</summary>
        public object AutoFit()
        {
            return true;
        }

        /// <summary>Draws a border around the block: the outer edge cells get the weight.</summary>
        public object BorderAround(object LineStyle = null, object Weight = null, object ColorIndex = null, object Color = null)
        {
            for (int r = Row; r <= LastRow; r++)
            {
                for (int c = Column; c <= LastColumn; c++)
                {
                    if (r == Row || r == LastRow || c == Column || c == LastColumn)
                    {
                        var borders = Cell(r, c).Borders;
                        borders.LineStyle = LineStyle ?? XlLineStyle.xlContinuous;
                        borders.Weight = Weight;
                        borders.Color = Color;
                    }
                }
            }

            return true;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 1; i <= Count; i++)
            {
                yield return Part(i);
            }
        }

        public override string ToString() => AddressText();

        internal string AddressText()
        {
            string first = "$" + ColumnLetters(Column) + "$" + Row;
            return RowCount == 1 && ColumnCount == 1 ? first : first + ":$" + ColumnLetters(LastColumn) + "$" + LastRow;
        }

        internal Cell FirstCell => Cell(Row, Column);

        internal void ForEachCell(Action<Cell> action)
        {
            for (int r = Row; r <= LastRow; r++)
            {
                for (int c = Column; c <= LastColumn; c++)
                {
                    action(Cell(r, c));
                }
            }
        }

        private Range CellAt(int rowIndex, int columnIndex)
        {
            return new Range(Worksheet, Row + rowIndex - 1, Column + columnIndex - 1, Row + rowIndex - 1, Column + columnIndex - 1, RangeView.Cells);
        }

        private Cell Cell(int row, int column) => Worksheet.GetCell(row, column, true);

        private Range With(RangeView view) => new Range(Worksheet, Row, Column, LastRow, LastColumn, view);

        private static string ColumnLetters(int column)
        {
            string letters = string.Empty;
            while (column > 0)
            {
                int rest = (column - 1) % 26;
                letters = (char)('A' + rest) + letters;
                column = (column - 1) / 26;
            }

            return letters;
        }

        public class ResizeIndexer
        {
            private readonly Range _range;

            internal ResizeIndexer(Range range)
            {
                _range = range;
            }

            public Range this[object RowSize, object ColumnSize]
            {
                get
                {
                    int rows = RowSize == null ? _range.RowCount : Convert.ToInt32(RowSize);
                    int cols = ColumnSize == null ? _range.ColumnCount : Convert.ToInt32(ColumnSize);
                    return new Range(_range.Worksheet, _range.Row, _range.Column, _range.Row + rows - 1, _range.Column + cols - 1, RangeView.Cells);
                }
            }
        }

        public class AddressIndexer
        {
            private readonly Range _range;

            internal AddressIndexer(Range range)
            {
                _range = range;
            }

            public string this[object RowAbsolute = null, object ColumnAbsolute = null, object ReferenceStyle = null]
            {
                get { return _range.AddressText(); }
            }
        }
    }

    public class Font
    {
        private readonly Range _range;
        private bool _bold;
        private double _size = 11;
        private bool _strikethrough;

        internal Font()
        {
        }

        internal Font(Range range)
        {
            _range = range;
        }

        private Font Stored => _range?.FirstCell.Font ?? this;

        public dynamic Bold
        {
            get => Stored._bold;
            set => Apply(f => f._bold = Convert.ToBoolean((object)value));
        }

        public dynamic Size
        {
            get => Stored._size;
            set => Apply(f => f._size = Convert.ToDouble((object)value));
        }

        public dynamic Strikethrough
        {
            get => Stored._strikethrough;
            set => Apply(f => f._strikethrough = Convert.ToBoolean((object)value));
        }

        private void Apply(Action<Font> change)
        {
            if (_range == null)
            {
                change(this);
            }
            else
            {
                _range.ForEachCell(cell => change(cell.Font));
            }
        }
    }

    public class Borders
    {
        private readonly Range _range;
        private object _color;
        private object _lineStyle;
        private object _weight;

        internal Borders()
        {
        }

        internal Borders(Range range)
        {
            _range = range;
        }

        private Borders Stored => _range?.FirstCell.Borders ?? this;

        public object Color
        {
            get => Stored._color;
            set => Apply(b => b._color = value);
        }

        public object LineStyle
        {
            get => Stored._lineStyle;
            set => Apply(b => b._lineStyle = value);
        }

        public object Weight
        {
            get => Stored._weight;
            set => Apply(b => b._weight = value);
        }

        private void Apply(Action<Borders> change)
        {
            if (_range == null)
            {
                change(this);
            }
            else
            {
                _range.ForEachCell(cell => change(cell.Borders));
            }
        }
    }
}
