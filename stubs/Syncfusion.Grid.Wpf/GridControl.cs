// Stand-in for Syncfusion's grid controls (GridControlBase, GridControl, GridCurrentCell;
// Syncfusion.Grid.Wpf, not served). A plain WPF control that draws no cells of its own: it shows
// a GridModel, keeps the current cell and its editing state, raises the current-cell events,
// moves the current cell on arrow keys and clicks, and runs copy, cut and paste through the
// model's IGridCopyPaste (or its text exchange).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Syncfusion.Windows.ComponentModel;
using System.Windows.Markup;
using Syncfusion.Windows.Controls.Cells;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Controls.Grid")]

namespace Syncfusion.Windows.Controls.Grid
{
    /// <summary>Scrolls the grid while the mouse drags past its edge; the stand-in keeps only the
    /// switch.</summary>
    public class GridAutoScroller
    {
        public bool Enabled { get; set; } = true;
    }

    public class GridControlBase : Control
    {
        public static readonly RoutedEvent CurrentCellActivatingEvent = Register<GridCurrentCellActivatingEventArgs>("CurrentCellActivating");
        public static readonly RoutedEvent CurrentCellActivatedEvent = Register<SyncfusionRoutedEventArgs>("CurrentCellActivated");
        public static readonly RoutedEvent CurrentCellDeactivatedEvent = Register<GridCurrentCellDeactivatedEventArgs>("CurrentCellDeactivated");
        public static readonly RoutedEvent CurrentCellMovedEvent = Register<SyncfusionRoutedEventArgs>("CurrentCellMoved");
        public static readonly RoutedEvent CurrentCellStartEditingEvent = Register<SyncfusionCancelRoutedEventArgs>("CurrentCellStartEditing");
        public static readonly RoutedEvent CurrentCellEditingCompleteEvent = Register<SyncfusionRoutedEventArgs>("CurrentCellEditingComplete");
        public static readonly RoutedEvent CurrentCellChangedEvent = Register<SyncfusionRoutedEventArgs>("CurrentCellChanged");
        public static readonly RoutedEvent CurrentCellPreviewKeyDownEvent = Register<GridCellKeyEventArgs>("CurrentCellPreviewKeyDown");
        public static readonly RoutedEvent CellClickEvent = Register<GridCellClickEventArgs>("CellClick");
        public static readonly RoutedEvent MoveCurrentCellDirectionEvent = Register<GridMoveCurrentCellDirectionEventArgs>("MoveCurrentCellDirection");

        private GridModel _model;

        private static RoutedEvent Register<T>(string name)
        {
            return EventManager.RegisterRoutedEvent(name, RoutingStrategy.Bubble, typeof(EventHandler<T>), typeof(GridControlBase));
        }

        public GridControlBase()
        {
            Focusable = true;
            CurrentCell = new GridCurrentCell(this);
            AutoScroller = new GridAutoScroller();
            Model = new GridModel();
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, (s, e) => CopyCut(false), CanCopy));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, (s, e) => CopyCut(true), CanCopy));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, (s, e) => Paste(), CanCopy));
        }

        public GridModel Model
        {
            get { return _model; }
            set
            {
                if (_model != null && _model.ActiveGridView == this)
                    _model.ActiveGridView = null;
                _model = value;
                if (_model != null)
                    _model.ActiveGridView = this;
            }
        }

        public GridCurrentCell CurrentCell { get; private set; }

        public GridAutoScroller AutoScroller { get; private set; }

        public GridModelLineSizes ColumnWidths
        {
            get { return Model.ColumnWidths; }
        }

        public GridModelLineSizes RowHeights
        {
            get { return Model.RowHeights; }
        }

        public event EventHandler<GridCurrentCellActivatingEventArgs> CurrentCellActivating
        {
            add { AddHandler(CurrentCellActivatingEvent, value); }
            remove { RemoveHandler(CurrentCellActivatingEvent, value); }
        }

        public event EventHandler<SyncfusionRoutedEventArgs> CurrentCellActivated
        {
            add { AddHandler(CurrentCellActivatedEvent, value); }
            remove { RemoveHandler(CurrentCellActivatedEvent, value); }
        }

        public event EventHandler<GridCurrentCellDeactivatedEventArgs> CurrentCellDeactivated
        {
            add { AddHandler(CurrentCellDeactivatedEvent, value); }
            remove { RemoveHandler(CurrentCellDeactivatedEvent, value); }
        }

        public event EventHandler<SyncfusionRoutedEventArgs> CurrentCellMoved
        {
            add { AddHandler(CurrentCellMovedEvent, value); }
            remove { RemoveHandler(CurrentCellMovedEvent, value); }
        }

        public event EventHandler<SyncfusionCancelRoutedEventArgs> CurrentCellStartEditing
        {
            add { AddHandler(CurrentCellStartEditingEvent, value); }
            remove { RemoveHandler(CurrentCellStartEditingEvent, value); }
        }

        public event EventHandler<SyncfusionRoutedEventArgs> CurrentCellEditingComplete
        {
            add { AddHandler(CurrentCellEditingCompleteEvent, value); }
            remove { RemoveHandler(CurrentCellEditingCompleteEvent, value); }
        }

        public event EventHandler<SyncfusionRoutedEventArgs> CurrentCellChanged
        {
            add { AddHandler(CurrentCellChangedEvent, value); }
            remove { RemoveHandler(CurrentCellChangedEvent, value); }
        }

        public event EventHandler<GridCellKeyEventArgs> CurrentCellPreviewKeyDown
        {
            add { AddHandler(CurrentCellPreviewKeyDownEvent, value); }
            remove { RemoveHandler(CurrentCellPreviewKeyDownEvent, value); }
        }

        public event EventHandler<GridCellClickEventArgs> CellClick
        {
            add { AddHandler(CellClickEvent, value); }
            remove { RemoveHandler(CellClickEvent, value); }
        }

        public event EventHandler<GridMoveCurrentCellDirectionEventArgs> MoveCurrentCellDirection
        {
            add { AddHandler(MoveCurrentCellDirectionEvent, value); }
            remove { RemoveHandler(MoveCurrentCellDirectionEvent, value); }
        }

        internal T Raise<T>(RoutedEvent routedEvent, T args) where T : RoutedEventArgs
        {
            args.RoutedEvent = routedEvent;
            RaiseEvent(args);
            return args;
        }

        /// <summary>Asks for the grid to be drawn again.</summary>
        public void InvalidateCells()
        {
            InvalidateVisual();
        }

        public void InvalidateCell(RowColumnIndex cell)
        {
            InvalidateVisual();
        }

        /// <summary>Moves the current cell as an arrow or Tab key asks; true when it moved.</summary>
        public bool MoveCurrentCellWithArrowKey(KeyEventArgs e)
        {
            bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            bool moved;
            switch (e.Key)
            {
                case Key.Left:
                    moved = CurrentCell.Move(GridDirectionType.Left, 1);
                    break;
                case Key.Right:
                    moved = CurrentCell.Move(GridDirectionType.Right, 1);
                    break;
                case Key.Up:
                    moved = CurrentCell.Move(GridDirectionType.Up, 1);
                    break;
                case Key.Down:
                    moved = CurrentCell.Move(GridDirectionType.Down, 1);
                    break;
                case Key.Tab:
                    moved = CurrentCell.Move(shift ? GridDirectionType.LeftWrap : GridDirectionType.RightWrap, 1);
                    break;
                default:
                    return false;
            }
            e.Handled = true;
            return moved;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Handled || !CurrentCell.HasCurrentCell)
                return;
            var args = Raise(CurrentCellPreviewKeyDownEvent, new GridCellKeyEventArgs(CurrentCell.RowIndex, CurrentCell.ColumnIndex, e));
            if (args.Cancel)
            {
                e.Handled = true;
                return;
            }
            var renderer = CurrentCell.Renderer;
            if (renderer != null && !renderer.ShouldGridHandleKey(e))
                return;
            switch (e.Key)
            {
                case Key.F2:
                    CurrentCell.BeginEdit();
                    e.Handled = true;
                    break;
                case Key.Escape:
                    CurrentCell.CancelEdit();
                    e.Handled = true;
                    break;
                case Key.Enter:
                    CurrentCell.EndEdit();
                    if (Model.Options.EnterKeyBehaviour == EnterKeyBehaviour.SameColumnNextRow)
                        CurrentCell.MoveDown();
                    else if (Model.Options.EnterKeyBehaviour == EnterKeyBehaviour.NextColumn)
                        CurrentCell.MoveRight();
                    e.Handled = true;
                    break;
                default:
                    MoveCurrentCellWithArrowKey(e);
                    break;
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            if (!e.Handled && CurrentCell.Renderer != null)
                CurrentCell.Renderer.GridPreviewTextInput(e);
        }

        /// <summary>The cell under a point of the control, from the row heights and column
        /// widths; null outside the cells.</summary>
        public RowColumnIndex PointToCellRowColumnIndex(Point point)
        {
            int row = Model.RowHeights.LineAt(point.Y);
            int column = Model.ColumnWidths.LineAt(point.X);
            return row < 0 || column < 0 ? null : new RowColumnIndex(row, column);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Focus();
            var cell = PointToCellRowColumnIndex(e.GetPosition(this));
            if (cell == null)
                return;
            var click = Raise(CellClickEvent, new GridCellClickEventArgs(cell.RowIndex, cell.ColumnIndex, e));
            if (click.Cancel)
                return;
            if (Model.Options.AllowSelection != GridSelectionFlags.None)
            {
                Model.SelectedRanges.Clear();
                Model.SelectedRanges.Add(GridRangeInfo.Cell(cell.RowIndex, cell.ColumnIndex));
                Model.RaiseSelectionChanged(GridRangeInfo.Cell(cell.RowIndex, cell.ColumnIndex), GridSelectionReason.MouseDown);
            }
            if (CurrentCell.MoveTo(cell.RowIndex, cell.ColumnIndex))
            {
                var activate = Model.Options.ActivateCurrentCellBehavior;
                if (activate == GridCellActivateAction.ClickOnCell
                    || activate == GridCellActivateAction.DblClickOnCell && e.ClickCount > 1)
                    CurrentCell.BeginEdit();
            }
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            if (!Model.EnableContextMenu)
                return;
            var cell = PointToCellRowColumnIndex(e.GetPosition(this));
            if (cell == null)
                return;
            var menu = Model.RaiseQueryContextMenuInfo(cell.RowIndex, cell.ColumnIndex);
            if (menu != null)
            {
                menu.PlacementTarget = this;
                menu.IsOpen = true;
                e.Handled = true;
            }
        }

        private void CanCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Model.SelectedRanges.Count > 0 || CurrentCell.HasCurrentCell;
        }

        private GridRangeInfoList SelectionOrCurrentCell()
        {
            if (Model.SelectedRanges.Count > 0)
                return new GridRangeInfoList(Model.SelectedRanges);
            var list = new GridRangeInfoList();
            if (CurrentCell.HasCurrentCell)
                list.Add(GridRangeInfo.Cell(CurrentCell.RowIndex, CurrentCell.ColumnIndex));
            return list;
        }

        private void CopyCut(bool cut)
        {
            var ranges = SelectionOrCurrentCell();
            if (Model.GridCopyPaste != null)
            {
                if (cut)
                    Model.GridCopyPaste.Cut(new GridCellData(), ranges);
                else
                    Model.GridCopyPaste.Copy(new GridCellData(), ranges);
                return;
            }
            Clipboard.SetText(Model.TextDataExchange.CopyTextToBuffer(ranges, cut));
        }

        private void Paste()
        {
            var ranges = SelectionOrCurrentCell();
            if (Model.GridCopyPaste != null)
            {
                Model.GridCopyPaste.Paste(ranges);
                return;
            }
            Model.TextDataExchange.PasteTextFromBuffer(Clipboard.GetText(), ranges);
        }
    }

    public class GridControl : GridControlBase
    {
    }

    /// <summary>
    /// The current cell: where it is, whether it is being edited, and the renderer editing it. A
    /// move asks CurrentCellActivating first (which may cancel it), ends an edit in progress,
    /// raises CurrentCellDeactivated for the old cell and CurrentCellActivated and
    /// CurrentCellMoved for the new one.
    /// </summary>
    public class GridCurrentCell
    {
        private readonly GridControlBase _grid;

        internal GridCurrentCell(GridControlBase grid)
        {
            _grid = grid;
            RowIndex = -1;
            ColumnIndex = -1;
        }

        public int RowIndex { get; private set; }

        public int ColumnIndex { get; private set; }

        public bool HasCurrentCell
        {
            get { return RowIndex >= 0 && ColumnIndex >= 0; }
        }

        public RowColumnIndex CellRowColumnIndex
        {
            get { return new RowColumnIndex(RowIndex, ColumnIndex); }
        }

        public bool IsEditing { get; private set; }

        public bool IsInEndEdit { get; private set; }

        /// <summary>Whether the value in the editor differs from the stored one.</summary>
        public bool IsModified
        {
            get { return Renderer != null && Renderer.IsModified; }
        }

        /// <summary>The renderer of the current cell's type, holding the edited value.</summary>
        public GridCellRendererBase Renderer { get; private set; }

        private GridModel Model
        {
            get { return _grid.Model; }
        }

        public bool MoveTo(int rowIndex, int columnIndex)
        {
            if (rowIndex == RowIndex && columnIndex == ColumnIndex)
                return true;
            if (rowIndex < 0 || columnIndex < 0 || rowIndex >= Model.RowCount || columnIndex >= Model.ColumnCount)
                return false;
            var activating = _grid.Raise(GridControlBase.CurrentCellActivatingEvent, new GridCurrentCellActivatingEventArgs(rowIndex, columnIndex));
            if (activating.Cancel)
                return false;
            if (HasCurrentCell && !Deactivate())
                return false;
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
            var style = Model[rowIndex, columnIndex];
            var cellModel = style.CellModel ?? Model.CellModels["TextBox"];
            Renderer = (GridCellRendererBase)cellModel.Renderer;
            Renderer.Activate(_grid, this, style);
            _grid.Raise(GridControlBase.CurrentCellActivatedEvent, new SyncfusionRoutedEventArgs());
            _grid.Raise(GridControlBase.CurrentCellMovedEvent, new SyncfusionRoutedEventArgs());
            return true;
        }

        public bool MoveTo(RowColumnIndex cell)
        {
            return MoveTo(cell.RowIndex, cell.ColumnIndex);
        }

        /// <summary>Ends an edit in progress and leaves the cell; false when the edit could not
        /// be ended.</summary>
        public bool Deactivate()
        {
            if (!HasCurrentCell)
                return true;
            if (IsEditing && !EndEdit())
                return false;
            int row = RowIndex, column = ColumnIndex;
            if (Renderer != null)
                Renderer.Deactivate();
            Renderer = null;
            RowIndex = -1;
            ColumnIndex = -1;
            _grid.Raise(GridControlBase.CurrentCellDeactivatedEvent, new GridCurrentCellDeactivatedEventArgs(row, column));
            return true;
        }

        public bool BeginEdit()
        {
            return BeginEdit(false);
        }

        /// <summary>Starts editing the current cell unless it is read-only or a handler of
        /// CurrentCellStartEditing cancels.</summary>
        public bool BeginEdit(bool focusCellUIElement)
        {
            if (!HasCurrentCell || IsEditing)
                return IsEditing;
            if (Renderer.CurrentStyle.ReadOnly || !Renderer.IsEditable)
                return false;
            var args = _grid.Raise(GridControlBase.CurrentCellStartEditingEvent, new SyncfusionCancelRoutedEventArgs());
            if (args.Cancel)
                return false;
            IsEditing = true;
            Renderer.BeginEdit();
            return true;
        }

        /// <summary>Stores an edited value in the model (raising CommittedCellInfo) and ends the
        /// edit, raising CurrentCellEditingComplete.</summary>
        public bool EndEdit()
        {
            if (!IsEditing || IsInEndEdit)
                return true;
            IsInEndEdit = true;
            try
            {
                ConfirmChanges();
                IsEditing = false;
                Renderer.EndEdit();
                _grid.Raise(GridControlBase.CurrentCellEditingCompleteEvent, new SyncfusionRoutedEventArgs());
                return true;
            }
            finally
            {
                IsInEndEdit = false;
            }
        }

        /// <summary>Ends an edit and drops the edited value.</summary>
        public void CancelEdit()
        {
            if (!IsEditing)
                return;
            IsEditing = false;
            Renderer.CancelEdit();
        }

        /// <summary>Stores the edited value in the model when it changed.</summary>
        public bool ConfirmChanges()
        {
            if (!HasCurrentCell || Renderer == null || !Renderer.IsModified)
                return false;
            Model.CommitCellValue(RowIndex, ColumnIndex, Renderer.ControlValue);
            Renderer.IsModified = false;
            return true;
        }

        /// <summary>Tells the listeners that the value in the current cell changed.</summary>
        internal void RaiseChanged()
        {
            _grid.Raise(GridControlBase.CurrentCellChangedEvent, new SyncfusionRoutedEventArgs());
        }

        /// <summary>
        /// Moves numCells cells in a direction. Handlers of MoveCurrentCellDirection may do the
        /// move themselves (Handled, with Result). The wrapping directions go on to the next or
        /// previous row at a row's end.
        /// </summary>
        public bool Move(GridDirectionType direction, int numCells)
        {
            var args = _grid.Raise(GridControlBase.MoveCurrentCellDirectionEvent, new GridMoveCurrentCellDirectionEventArgs(direction, numCells));
            if (args.Handled)
                return args.Result;
            int row = Math.Max(RowIndex, 0), column = Math.Max(ColumnIndex, 0);
            int lastColumn = Model.ColumnCount - 1;
            switch (direction)
            {
                case GridDirectionType.Left:
                    column -= numCells;
                    break;
                case GridDirectionType.Right:
                    column += numCells;
                    break;
                case GridDirectionType.Up:
                    row -= numCells;
                    break;
                case GridDirectionType.Down:
                    row += numCells;
                    break;
                case GridDirectionType.LeftWrap:
                    column -= numCells;
                    if (column < Model.HeaderColumns)
                    {
                        row--;
                        column = lastColumn;
                    }
                    break;
                case GridDirectionType.RightWrap:
                    column += numCells;
                    if (column > lastColumn)
                    {
                        row++;
                        column = Model.HeaderColumns;
                    }
                    break;
            }
            return MoveTo(row, column);
        }

        public bool MoveLeft()
        {
            return Move(GridDirectionType.Left, 1);
        }

        public bool MoveRight()
        {
            return Move(GridDirectionType.Right, 1);
        }

        public bool MoveUp()
        {
            return Move(GridDirectionType.Up, 1);
        }

        public bool MoveDown()
        {
            return Move(GridDirectionType.Down, 1);
        }

        /// <summary>Brings the cell into view; the stand-in does not scroll.</summary>
        public void ScrollInView()
        {
        }
    }
}
