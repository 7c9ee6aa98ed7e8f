// Stand-in for Syncfusion's grid event arguments (Syncfusion.Grid.Wpf, not served).
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Syncfusion.Windows.ComponentModel;
using Syncfusion.Windows.Controls.Cells;

namespace Syncfusion.Windows.Controls.Grid
{
    public enum GridDirectionType
    {
        Left,
        Right,
        Up,
        Down,
        LeftWrap,
        RightWrap
    }

    /// <summary>The model asks for a cell's style; handlers fill Style.</summary>
    public class GridQueryCellInfoEventArgs : EventArgs
    {
        public GridQueryCellInfoEventArgs(int row, int column, GridStyleInfo style)
        {
            Cell = new RowColumnIndex(row, column);
            Style = style;
        }

        public RowColumnIndex Cell { get; private set; }

        public GridStyleInfo Style { get; private set; }

        public bool Handled { get; set; }
    }

    /// <summary>A cell's edited value was stored.</summary>
    public class GridCommitCellInfoEventArgs : EventArgs
    {
        public GridCommitCellInfoEventArgs(int row, int column, GridStyleInfo style)
        {
            Cell = new RowColumnIndex(row, column);
            Style = style;
        }

        public RowColumnIndex Cell { get; private set; }

        public GridStyleInfo Style { get; private set; }

        public bool Handled { get; set; }
    }

    public class GridSelectionChangedEventArgs : EventArgs
    {
        public GridSelectionChangedEventArgs(GridRangeInfo range, GridSelectionReason reason)
        {
            Range = range;
            Reason = reason;
        }

        public GridRangeInfo Range { get; private set; }

        public GridSelectionReason Reason { get; private set; }
    }

    /// <summary>The grid asks for the context menu of a cell; handlers set ContextMenu.</summary>
    public class GridQueryContextMenuInfoEventArgs : EventArgs
    {
        public GridQueryContextMenuInfoEventArgs(int row, int column)
        {
            Cell = new RowColumnIndex(row, column);
        }

        public RowColumnIndex Cell { get; private set; }

        public ContextMenu ContextMenu { get; set; }

        public bool Cancel { get; set; }

        public bool Handled { get; set; }
    }

    /// <summary>An event about one cell.</summary>
    public class GridCellEventArgs : SyncfusionRoutedEventArgs
    {
        public GridCellEventArgs(int row, int column)
        {
            CellRowColumnIndex = new RowColumnIndex(row, column);
        }

        public RowColumnIndex CellRowColumnIndex { get; private set; }

        public int RowIndex
        {
            get { return CellRowColumnIndex.RowIndex; }
        }

        public int ColumnIndex
        {
            get { return CellRowColumnIndex.ColumnIndex; }
        }
    }

    public class GridCellCancelEventArgs : GridCellEventArgs
    {
        public GridCellCancelEventArgs(int row, int column) : base(row, column)
        {
        }

        public bool Cancel { get; set; }
    }

    public class GridCurrentCellActivatingEventArgs : GridCellCancelEventArgs
    {
        public GridCurrentCellActivatingEventArgs(int row, int column) : base(row, column)
        {
        }
    }

    public class GridCurrentCellDeactivatedEventArgs : GridCellEventArgs
    {
        public GridCurrentCellDeactivatedEventArgs(int row, int column) : base(row, column)
        {
        }
    }

    public class GridCellClickEventArgs : GridCellCancelEventArgs
    {
        public GridCellClickEventArgs(int row, int column, MouseButtonEventArgs mouseEventArgs) : base(row, column)
        {
            MouseEventArgs = mouseEventArgs;
        }

        public MouseButtonEventArgs MouseEventArgs { get; private set; }
    }

    /// <summary>A key pressed in the current cell; Cancel keeps the grid from acting on it.</summary>
    public class GridCellKeyEventArgs : GridCellCancelEventArgs
    {
        public GridCellKeyEventArgs(int row, int column, KeyEventArgs keyEventArgs) : base(row, column)
        {
            KeyEventArgs = keyEventArgs;
        }

        public KeyEventArgs KeyEventArgs { get; private set; }

        public Key Key
        {
            get { return KeyEventArgs.Key; }
        }
    }

    /// <summary>The current cell is asked to move; a handler that sets Handled does the move
    /// itself and reports it in Result.</summary>
    public class GridMoveCurrentCellDirectionEventArgs : SyncfusionRoutedEventArgs
    {
        public GridMoveCurrentCellDirectionEventArgs(GridDirectionType direction, int numCells)
        {
            Direction = direction;
            NumCells = numCells;
        }

        public GridDirectionType Direction { get; private set; }

        public int NumCells { get; private set; }

        public bool Result { get; set; }
    }
}
