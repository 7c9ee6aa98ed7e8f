using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Prirebex.Model;
using Solrotec.LossReserving.CompositeManager.View;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Events;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.CompositesViewModel;
using CommonServiceLocator;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interaction;
using Prism.Events;

namespace Solrotec.LossReserving.CompositeManager
{
    public partial class CompositeWindow : Window, ICompositeWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Gap in device-independent pixels around cells; AdjustGridChildren decides which sides of
        /// each cell get it.
        /// </summary>
        private const int margin = 5;
        /// <summary>
        /// Cell highlighted while a docking window is dragged over the grid; null when the pointer
        /// is over no cell.
        /// </summary>
        private CompositeCell currentTarget;
        /// <summary>
        /// Cells indexed [row, column]; rebuilt by AdjustGridChildren on every applied resize and
        /// null before the first one, which GetCellAt tolerates.
        /// </summary>
        private CompositeCell[,] cellMatrix;
        /// <summary>
        /// When true the window only displays: the editing controls and Save are hidden, delete
        /// buttons are collapsed and no drag or drop is wired.
        /// </summary>
        private bool _ViewModeOnly = true;
        /// <summary>
        /// The cell currently stretched over the whole grid, or null when nothing is zoomed.
        /// </summary>
        private CompositeCell zoomedCell;
        /// <summary>
        /// Grid position of zoomedCell before it was stretched, restored by UnzoomCell.
        /// </summary>
        private int zoomedRow, zoomedColumn;
        public CompositeEditorVM ViewModel { get; set; }

        /// <summary>
        /// Casts the shared CompositeManager.Instance; every cell's control comes from its
        /// CreateWindow, and in edit mode its docking drag events drive highlighting and drops.
        /// </summary>
        public CompositeManager Manager => (CompositeManager)CompositeManager.Instance;

        public bool ViewModeOnly { get { return _ViewModeOnly; } }

        #region member fields

        /// <summary>
        /// Current grid size; because a resize may wait for a confirmation, these only change
        /// inside InternalResizeGrid once the resize is really applied.
        /// </summary>
        private int _numCols;
        private int _numRows;
        private bool _isDirty;

        #endregion member fields

        #region properties

        /// <summary>
        /// True if the grid has any changes that need to be saved
        /// </summary>
        /// <value>True if the grid is dirty.</value>
        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                // Setting the same value raises no notification.
                if (_isDirty == value) return;
                _isDirty = value;
                OnPropertyChanged(nameof(IsDirty));
            }
        }

        /// <summary>
        /// Starts with an empty handler so the event has a subscriber from the outset.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (sender, evt) => { };

        /// <summary>
        /// Raised by InvokeIfConfirmed; the handler attached in the constructor answers it.
        /// </summary>
        public NovusInteractionRequest<Confirmation> ConfirmOverlay { get; private set; }

        #endregion properties

        #region construction and destruction

        /// <summary>Initializes a new instance of the <see cref="CompositeWindow" /> class.</summary>
        [SuppressMessage("ReSharper", "AssignmentIsFullyDiscarded")]
        public CompositeWindow(CompositeEditorVM compositeEditorVm, IEventAggregator eventAggregator, bool ViewMode = (true))
        {
            _ViewModeOnly = ViewMode;
            ViewModel = compositeEditorVm;
            ConfirmOverlay = new NovusInteractionRequest<Confirmation>();            
            // The window itself asks the overlay's Yes/No question.
            ConfirmOverlay.Raised += (sender, e) =>
            {
                var confirmation = (Confirmation)e.Context;
                // Shows a modal message box owned by this window; any answer other than Yes leaves
                // Confirmed false.
                confirmation.Confirmed = System.Windows.MessageBox.Show(this, confirmation.Content?.ToString(), confirmation.Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
            };

            // The data context is set before InitializeComponent so the XAML bindings find the
            // view model as soon as they are created.
            DataContext = ViewModel;
            InitializeComponent();

            ResizeGrid(_numRows, _numCols);
            CompositeName.Text = compositeEditorVm.Name;     

            // The real size comes from the view model; this ResizeGrid builds the cell matrix
            // before any component is placed into it.
            _numRows = compositeEditorVm.RowCount;
            _numCols = compositeEditorVm.ColumnCount;
            ResizeGrid(_numRows, _numCols);   
            
            // Keeps cells in step when the view model's component list later gains, loses or
            // resets items.
            compositeEditorVm.Components.CollectionChanged += OnComponentListChanged;

            if (_ViewModeOnly)
                CompositeControl.Visibility = Visibility.Collapsed;
            else
                this.MinWidth = CompositeControl.MinWidth+1;

            // When the project is about to change, the window closes itself on the UI thread.
            eventAggregator.GetEvent<PrepareForProjectChangeEvent>()
                .Subscribe(_ =>
                {
                    IsDirty = false;//prevents double "save dialog"
                    Close();
                }, ThreadOption.UIThread);
            // Refreshes the cell of a component whose column array changed.
            eventAggregator.GetEvent<ColumnArrayChangedIntoFdaEvent>()
                .Subscribe(OnColumnArrayChangedIntoFda, ThreadOption.UIThread);

            // Initialize is queued at Background priority, so it runs only after work of higher
            // priority already on the dispatcher, such as layout and rendering.
            Dispatcher.BeginInvoke(new Action(Initialize), System.Windows.Threading.DispatcherPriority.Background, new object[] { });
        }

        private async void OnColumnArrayChangedIntoFda(object obj)
        {
            // A null payload is ignored.
            if (obj == null)
                return;
            var e = obj as ColumnArrayChangedIntoFdaEventArgs;
            var rpid = e.Id;
            // Matches by the token's Id; a component not in this composite, or a null list, leaves
            // the window untouched.
            var component = ViewModel.Components?.FirstOrDefault(c => c.Token.Id == rpid);
            if (component == null)
                return;
            // Passing null lets UpdateCell look up a segment name, which is discarded here.
            await this.UpdateCell(component, null);
        }

        private async void Initialize()
        {
            var compositeEditorVm = ViewModel;
            // Every component's cell is filled concurrently; WhenAll returns the segment names in
            // the same order as Components, so only the first component decides the title.
            var segmentNames = await Task.WhenAll(compositeEditorVm.Components.Select(c => UpdateCell(c, null)));
            var segmentName = segmentNames.FirstOrDefault();
            // Example: with segment name "Motor" and composite "Totals" the title becomes "Motor >
            // Totals"; with no components or a blank name it is just "Totals".
            if (string.IsNullOrWhiteSpace(segmentName))
                Title = compositeEditorVm.Name;
            else
                Title = segmentName + " > " + compositeEditorVm.Name;
            // Building the grid and placing cells set IsDirty, so it is cleared once loading has
            // finished.
            IsDirty = false;
        }

        /// <summary>
        /// Places one element into the cell at its row and column and returns a segment name;
        /// callers pass null to request a lookup from the created control, or any other value to
        /// have it returned unchanged.
        /// </summary>
        private async Task<string> UpdateCell(CompositeElement element, string segmentName)
        {
            var cell = GetCellAt(element.Row, element.Column);
            // An element outside the current grid is skipped and its segment name passed through.
            if (cell == null)
                return segmentName;

            // The token is set before the await, so the cell already holds it while its control is
            // still being created.
            cell.Token = element.Token;
            var control = await Manager.CreateWindow(cell.Token);
            if (segmentName == null)
                segmentName = TryGetSegmentName(control);
            cell.SetView(control);
            return segmentName;
        }

        private async void OnComponentListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Other actions, such as Move or Replace, change nothing here.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (CompositeElement element in e.NewItems)
                    {
                        // Awaited one at a time, so added cells are filled in collection order.
                        await UpdateCell(element, string.Empty);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (CompositeElement element in e.OldItems)
                    {
                        // A removed element outside the grid has no cell, and the null-conditional
                        // skips it.
                        GetCellAt(element.Row, element.Column)?.ClearView(true);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Marks which positions the reset collection still uses so every other cell
                    // can be emptied afterwards. Example: in a 2x2 grid with elements only at
                    // (0,0) and (1,1), cells (0,1) and (1,0) are cleared.
                    var occupied = new bool[_numRows, _numCols];
                    // A Reset carries no items, so the whole collection is read from the sender.
                    foreach (var element in (IEnumerable<CompositeElement>)sender)
                    {
                        await UpdateCell(element, string.Empty);
                        // Elements outside the grid have no cell and are not marked, which also
                        // keeps the index into occupied in range.
                        if (GetCellAt(element.Row, element.Column) != null)
                            occupied[element.Row, element.Column] = true;
                    }
                    for (int row = 0; row < _numRows; row++)
                    {
                        for (int column = 0; column < _numCols; column++)
                        {
                            if (!occupied[row, column])
                                GetCellAt(row, column).ClearView(true);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Takes the segment name from the control if it implements ISupportTitle, else from its
        /// DataContext; null when neither does or the control is null.
        /// </summary>
        private string TryGetSegmentName(Control control)
        {
            if (control == null)
                return null;
            var titled = control as ISupportTitle ?? control.DataContext as ISupportTitle;
            return titled?.SegmentName;
        }

        /// <summary>
        /// The prompt offers only Yes or No and never cancels the close, so No discards the
        /// changes.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // View-only windows never prompt.
            if (!_ViewModeOnly && IsDirty)
            {
                if (System.Windows.MessageBox.Show($"Do you want to save your changes to collection '{CompositeName.Text}'?", "Collection Changes", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    SaveChanges();
                }
            }
        }

        /// <summary>
        /// Returns null instead of throwing for a missing matrix or a position outside it, so
        /// callers can skip such positions.
        /// </summary>
        private CompositeCell GetCellAt(int row, int column)
        {
            if (cellMatrix == null || row < 0 || column < 0)
                return null;
            if (row < cellMatrix.GetLength(0) && column < cellMatrix.GetLength(1))
                return cellMatrix[row, column];
            return null;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_ViewModeOnly)
            {
                // The editing area is collapsed while Save is hidden but still keeps its layout
                // space.
                ViewControl.Visibility = Visibility.Collapsed;
                Save.Visibility = Visibility.Hidden;
            }

            // Shows the size taken from the view model in the constructor.
            NumberRows.Text = _numRows.ToString();
            NumberCols.Text = _numCols.ToString();

            // Clearing the flag and only then hooking the name's TextChanged keeps the name set in
            // the constructor from counting as an edit.
            IsDirty = false;
            CompositeName.TextChanged += CompositeName_TextChanged;
            // Docking drag feedback and drops are only handled in edit mode; OnClosed removes
            // these handlers under the same condition.
            if (!_ViewModeOnly && Manager != null)
            {
                Manager.DockingWindowDropped += DockingWindowDropped;
                Manager.DockingWindowMoved += DockingWindowMoved;
            }
        }

        /// <summary>
        /// Highlights the cell under the dragged window's screen point and removes the highlight
        /// from the previous target.
        /// </summary>
        private void DockingWindowMoved(DockingWindowEventArgs args)
        {
            foreach (var cell in ContentGrid.Children.OfType<CompositeCell>())
            {
                // The screen point is converted into each cell's own coordinates before hit
                // testing; the first cell hit wins.
                var point = cell.PointFromScreen(args.ScreenPoint);
                if (VisualTreeHelper.HitTest(cell, point) == null) continue;

                if (currentTarget != null)
                {
                    // Still over the same cell, so nothing changes.
                    if (cell == currentTarget)
                        return;

                    currentTarget.ShowHighLights(false);
                }

                cell.ShowHighLights(true);
                currentTarget = cell;
                return;
            }
            // The pointer is over no cell, so any highlight is removed.
            if (currentTarget != null)
                currentTarget.ShowHighLights(false);
            currentTarget = null;
        }

        /// <summary>
        /// Hands the cell under the drop point to ConfirmDrop; a drop outside every cell does
        /// nothing.
        /// </summary>
        private void DockingWindowDropped(DockingWindowEventArgs args)
        {
            try
            {
                foreach (var cell in ContentGrid.Children.OfType<CompositeCell>())
                {
                    var point = cell.PointFromScreen(args.ScreenPoint);
                    if (VisualTreeHelper.HitTest(cell, point) == null) continue;

                    ConfirmDrop(cell, args, UpdateCellView);
                    return;
                }
            }
            finally
            {
                // Runs even after the early return, so the highlight left by DockingWindowMoved is
                // always cleared and the next drag starts with no target.
                if (currentTarget != null)
                    currentTarget.ShowHighLights(false);
                currentTarget = null;
            }
        }

        private void ConfirmDrop(CompositeCell cell, DockingWindowEventArgs args, Action<DockingWindowEventArgs, CompositeCell> action)
        {
            // Asks first only when the target cell already holds a token; an empty cell takes the
            // drop at once.
            InvokeIfConfirmed(cell.Token != null, "Do you want to overlay the existing item?", () => action(args, cell), null);
        }


        /// <summary>
        /// Runs confirmed at once when no question is needed; otherwise the question is raised
        /// later through the dispatcher, so the caller returns before the answer is known.
        /// </summary>
        private void InvokeIfConfirmed(bool needConfirmation, string question, Action confirmed, Action declined)
        {
            if (!needConfirmation) //no confirmation is needed  
            {
                confirmed();
            }
            else
            {
                // The overlay's Raised handler shows the message box; this callback then runs
                // confirmed on Yes and declined, if given, on No.
                Dispatcher.BeginInvoke((Action<Confirmation, Action<Confirmation>>)ConfirmOverlay.NovusRaise, new object[]
                {
                new Confirmation
                {
                    Title = "Confirmation",
                    Content = question,
                    OkButtonText = "Yes",
                    CancelButtonText = "No"
                },
                (Action<Confirmation>) (c =>
                {
                    if (c.Confirmed)
                        confirmed();
                    else declined?.Invoke();
                })
                });
            }
        }

        /// <summary>
        /// Fills a cell from a dropped docking window or a dragged token and marks the window
        /// dirty.
        /// </summary>
        private async void UpdateCellView(DockingWindowEventArgs args, CompositeCell cell)
        {
            // The floating window is closed because its content now lives in the cell.
            if (args.Window != null)
                args.Window.Close();
            cell.Token = args.GetToken();
            // The manager builds a new control for the token; the cell shows it once the await
            // completes.
            var control = await Manager.CreateWindow(cell.Token);
            cell.SetView(control);
            IsDirty = true;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Cells are disposed before the manager handlers are removed.
            DisposeCells();
            if (!_ViewModeOnly)
            {
                Manager.DockingWindowDropped -= DockingWindowDropped;
                Manager.DockingWindowMoved -= DockingWindowMoved;
            }

            // Finds this window's entry by value; a window never registered gets a default pair
            // with a null key and stops here.
            var pc = ServiceLocator.Current.GetInstance<ProjectController>();
            var kvp = pc.OpenedCompositeWindowDictionary.FirstOrDefault(x => x.Value == this);
            var key = kvp.Key;
            if (key == null)
                return;

            pc.OpenedCompositeWindowDictionary.Remove(key);
        }

        private void DisposeCells()
        {
            // Cells are copied to a list and the grid cleared first, so each cell is detached
            // before it is disposed.
            var cells = ContentGrid.Children.OfType<CompositeCell>().ToList();
            ContentGrid.Children.Clear();
            foreach (var cell in cells)
            {
                cell?.Dispose();
            }
        }

        #endregion construction and destruction

        #region event handlers

        #region control event handlers

        private void Description_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit to the description or the name marks the window dirty.
            IsDirty = true;
        }

        private void CompositeName_TextChanged(object sender, TextChangedEventArgs e)
        {
            IsDirty = true;
        }

        private void NumberRows_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selector's index is zero-based, so index 0 means one row; choosing the current
            // size does nothing.
            var newRows = NumberRows.SelectedIndex + 1;
            if (_numRows != newRows)
                ResizeGrid(newRows, _numCols);
        }

        private void NumberCols_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var newColumns = NumberCols.SelectedIndex + 1;
            if (_numCols != newColumns)
                ResizeGrid(_numRows, newColumns);
        }

        #endregion control event handlers

        #endregion event handlers

        /// <summary>
        /// Changes the grid size, asking first when an occupied cell would fall outside it.
        /// </summary>
        private void ResizeGrid(int newRows, int newColumns)
        {
            if (!this.IsInitialized) return;    // don't do this before the form is fully loaded

            // first determine if this could cause the loss of existing grids;
            // this would occur if we are removing rows or shrinking columns and
            // any cell being deleted has an existing datagrid
            InvokeIfConfirmed(
                DataViewsExist(newRows, newColumns),
                "You have items you are about to delete.  Are you sure you want to continue?",
                () => InternalResizeGrid(newRows, newColumns),
                () =>
                {
                    // Declining puts both selectors back to the current size; the SelectionChanged
                    // this raises sees no difference and does not resize again. Example: with 3
                    // rows, index 2 is reselected.
                    NumberRows.SelectedIndex = _numRows - 1;
                    NumberCols.SelectedIndex = _numCols - 1;
                });
        }

        private void InternalResizeGrid(int newRows, int newColumns)
        {
            _numRows = newRows;
            _numCols = newColumns;
            // Cells beyond the new size are removed before their rows and columns, so no cell is
            // left on a definition that no longer exists.
            AdjustGridChildren(newRows, newColumns);
            AdjustGridRows(newRows);
            AdjustGridColumns(newColumns);
            // Every applied resize counts as a change, including those made while the window is
            // built; Initialize and Window_Loaded clear the flag afterwards.
            IsDirty = true;
        }

        private bool DataViewsExist(int newRows, int newColumns)
        {
            // True when a cell with a token sits at a row or column the new size drops. Example:
            // going from 3x3 to 2x3, a token in row 2 triggers the question, one in rows 0 or 1
            // does not.
            return ContentGrid.Children.OfType<CompositeCell>().Any(cell =>
                (Grid.GetRow(cell) >= newRows
                 || Grid.GetColumn(cell) >= newColumns)
                && cell.Token != null);
        }

        /// <summary>
        /// Adjusts the grid columns.
        /// </summary>
        /// <param name="newColumns">The new number of columns.</param>
        private void AdjustGridColumns(int newColumns)
        {
            // Columns are removed from the end; new ones get equal star widths, so all columns
            // share the width evenly.
            var column = ContentGrid.ColumnDefinitions.Count;

            while (column > newColumns)
            {
                column--;
                ContentGrid.ColumnDefinitions.RemoveAt(column);
            }
            while (column < newColumns)
            {
                ContentGrid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
                column++;
            }
        }

        /// <summary>
        /// Adjusts the grid rows.
        /// </summary>
        /// <param name="newRows">The new number of rows.</param>
        private void AdjustGridRows(int newRows)
        {
            // Rows follow the same rule: removed from the end, added with equal star heights.
            int row = ContentGrid.RowDefinitions.Count;
            while (row > newRows)
            {
                row--;
                ContentGrid.RowDefinitions.RemoveAt(row);
            }
            while (row < newRows)
            {
                ContentGrid.RowDefinitions.Add(new RowDefinition
                {
                    Height = new GridLength(1, GridUnitType.Star)
                });
                row++;
            }
        }

        /// <summary>
        /// Adjusts the grid children.
        /// </summary>
        /// <param name="newRows">The new rows.</param>
        /// <param name="newColumns">The new columns.</param>
        private void AdjustGridChildren(int newRows, int newColumns)
        {
            var matrix = new CompositeCell[newRows, newColumns];

            // remove any children found in rows or columns that are removed
            for (int i = ContentGrid.Children.Count - 1; i >= 0; i--)
            {
                var cell  = ContentGrid.Children[i] as CompositeCell;
                // A child that is not a CompositeCell falls into the remove branch.
                var row = cell == null ? 0 : Grid.GetRow(cell);
                var column = cell == null ? 0 : Grid.GetColumn(cell);
                // A kept cell must fit the new size and be the first found at its position;
                // because the walk is backwards, the later child wins and any other cell at that
                // position is removed.
                if (cell != null && row < newRows && column < newColumns && matrix[row, column] == null)
                {
                    matrix[row, column] = cell;
                }
                else
                {
                    ContentGrid.Children.RemoveAt(i);
                    // Removed cells are disposed as well as detached.
                    DisposeHelper.DisposeAndClear(ref cell);
                }
            }
            // add any new cells needed
            for (int row = 0; row < newRows; row++)
            {
                for (int column = 0; column < newColumns; column++)
                {
                    var cell = matrix[row, column];
                    if (cell == null)
                    {
                        // View-only cells hide their delete button.
                        cell = new CompositeCell { DeleteButtonVisibility = (_ViewModeOnly ? Visibility.Collapsed : Visibility.Visible) };//allow user to delete contents on main composite  
                        Grid.SetColumn(cell, column);
                        Grid.SetRow(cell, row);
                        // Left and top margins go only on the first column and row, right and
                        // bottom on all, so neighbours sit 5 apart and outer edges get 5. Example:
                        // cell (0,0) gets 5,5,5,5 and cell (1,2) gets 0,0,5,5.
                        cell.Margin = new Thickness(column == 0 ? margin : 0, row == 0 ? margin : 0, margin, margin);
                        matrix[row, column] = cell;
                        if (!ViewModeOnly)
                        {
                            // In edit mode a cell can be dragged onto another cell and can accept
                            // drops.
                            cell.AllowDrag = true;
                            cell.AllowDrop = true;
                            cell.Drop += Cell_Drop;
                        }

                        ContentGrid.Children.Add(cell);
                    }
                }

            }
            // The matrix replaces the old one only once it is complete.
            cellMatrix = matrix;
        }

        /// <summary>
        /// Accepts an RPToken, a ViewReference or another CompositeCell; a dragged cell is emptied
        /// after its content moves.
        /// </summary>
        private void Cell_Drop(object sender, DragEventArgs e)
        {
            Token dataToken = null;
            CompositeCell sourceCell = null;
            // All formats are scanned, so when several match the last one wins.
            foreach (string format in e.Data.GetFormats())
            {
                if (format == typeof(RPToken).FullName)
                {
                    dataToken = (RPToken)e.Data.GetData(format);
                }
                else if (format == typeof(ViewReference).FullName)
                {
                    dataToken = (ViewReference)e.Data.GetData(format);
                }
                else if (format == typeof(CompositeCell).FullName)
                {
                    // A dragged cell carries itself; its token becomes the token to place.
                    sourceCell = (CompositeCell)e.Data.GetData(typeof(CompositeCell));
                    dataToken = sourceCell.Token;
                }
            }
            if (dataToken != null)
            {
                // As with docking drops, only an occupied target asks first.
                ConfirmDrop((CompositeCell)sender, new DockingWindowEventArgs { Token = dataToken }, (args, cell) =>
                {
                    cell.ShowHighLights(false);
                    // UpdateCellView sets the target's token before its first await, so the target
                    // already holds it when the source is cleared below.
                    UpdateCellView(args, cell);
                    //Clear old cell if it was dragged
                    if (sourceCell != null)
                    {
                        // The source loses its view and token, so the item moves rather than being
                        // copied.
                        sourceCell.ClearView(false);
                        sourceCell.Token = null;
                        IsDirty = true;
                    }
                });
            }
        }

        /// <summary>
        /// Registers this window under the current line-of-business segment and composite id,
        /// replacing any window already stored under that key.
        /// </summary>
        public void AddToOpenedCompositeWindowsList()
        {
            var pc = ServiceLocator.Current.GetInstance<ProjectController>();
            var seg = pc.ProjectVM.CurrentLOB;
            var id = ViewModel.CompositeId;
            var key = new Tuple<Segment, int>(seg, id);
            if (pc.OpenedCompositeWindowDictionary.ContainsKey(key))
                pc.OpenedCompositeWindowDictionary.Remove(key);
            pc.OpenedCompositeWindowDictionary.Add(key, this);
        }

        /// <summary>
        /// Copies the name, size and every cell that shows a view into the view model and saves
        /// through its command.
        /// </summary>
        private void SaveChanges()
        {
            ViewModel.Name = CompositeName.Text;
            ViewModel.RowCount = _numRows;
            ViewModel.ColumnCount = _numCols;

            List<CompositeElement> list = new List<CompositeElement>();
            for (int row = 0; row < cellMatrix.GetLength(0); row++)
            {
                for (int column = 0; column < cellMatrix.GetLength(1); column++)
                {
                    var cell = cellMatrix[row, column];
                    // Empty cells are left out; each stored element covers exactly one row and one
                    // column.
                    if (cell != null && cell.HasView)
                    {
                        var item = new CompositeElement
                        {
                            ColSpan = 1,
                            RowSpan = 1,
                            Column = column,
                            Row = row,
                            Token = cell.Token
                        };
                        list.Add(item);
                    }
                }
            }

            ViewModel.UpdateContents(list);
            // IsDirty stays set if the save command cannot run, so closing still prompts.
            if (ViewModel.SaveChangesCommand.CanExecute(null))
            {
                ViewModel.SaveChangesCommand.Execute(null);
                IsDirty = false;
            }
        }


        /// <summary>
        /// Deletes the view.
        /// </summary>
        private void DeleteView(object sender, ExecutedRoutedEventArgs e)
        {
            // The routed command's source is the cell that raised it; other sources are ignored.
            CompositeCell cell = e.Source as CompositeCell;
            if (cell == null)
                return;

            // Any zoom is undone first so the grid layout is back to normal.
            if (zoomedCell != null)
                UnzoomCell(zoomedCell);

            cell.ClearView(true);
            cell.Token = null;
            IsDirty = true;
        }

        /// <summary>
        /// Zooms the in.
        /// </summary>
        private void ZoomIn(object sender, ExecutedRoutedEventArgs e)
        {
            CompositeCell cell = e.Source as CompositeCell;
            if (cell == null || !cell.HasView)
                return;

            // Works as a toggle: while any cell is zoomed the command restores it, whichever cell
            // raised it; otherwise the raising cell is zoomed. Only cells with a view take part.
            if (zoomedCell != null)
                this.UnzoomCell(zoomedCell);
            else
                this.ZoomCell(cell);
        }

        /// <summary>
        /// Puts the zoomed cell back at its saved position with single spans and shows every cell
        /// again.
        /// </summary>
        private void UnzoomCell(CompositeCell cell)
        {
            Grid.SetColumn(cell, zoomedColumn);
            Grid.SetColumnSpan(cell, 1);
            Grid.SetRow(cell, zoomedRow);
            Grid.SetRowSpan(cell, 1);
            zoomedCell.IsScaled = true;
            foreach (CompositeCell child in ContentGrid.Children.OfType<CompositeCell>())
                child.Visibility = Visibility.Visible;
            zoomedCell = null;
        }

        /// <summary>
        /// Stretches the cell over every row and column and collapses the others. Example: in a 2x3
        /// grid it gets row span 2 and column span 3.
        /// </summary>
        private void ZoomCell(CompositeCell cell)
        {
            zoomedCell = cell;
            // Position saved for UnzoomCell.
            zoomedRow = Grid.GetRow(cell);
            zoomedColumn = Grid.GetColumn(cell);
            foreach (CompositeCell child in ContentGrid.Children.OfType<CompositeCell>())
                child.Visibility = Visibility.Collapsed;
            zoomedCell.Visibility = Visibility.Visible;
            zoomedCell.IsScaled = false;
            Grid.SetColumn(zoomedCell, 0);
            Grid.SetColumnSpan(zoomedCell, ContentGrid.ColumnDefinitions.Count);
            Grid.SetRow(zoomedCell, 0);
            Grid.SetRowSpan(zoomedCell, ContentGrid.RowDefinitions.Count);
        }

        private void OpenExternal(object sender, ExecutedRoutedEventArgs e)
        {
            CompositeCell cell = e.Source as CompositeCell;
            if (cell == null || !cell.HasView) return;

            var pc = ServiceLocator.Current.GetInstance<ProjectController>();
            // The segment from this window's registration key is passed on; an unregistered window
            // passes null.
            var key = pc.OpenedCompositeWindowDictionary.FirstOrDefault(x => x.Value == this).Key;
            OpenExternalWindowHelper.OpenExternal(cell, key?.Item1);
        }

        public void UpdateWindowContents()
        {
        }

        #region Event Handlers

        private void SaveData()
        {
            // Only editable windows save; saving also registers the window in the opened list.
            if (!_ViewModeOnly)
            {
                SaveChanges();
                AddToOpenedCompositeWindowsList();
            }            
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            SaveData();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing still goes through OnClosing, which offers to save unsaved edits.
            Close();
        }

        private void SaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            SaveData();
            Close();
        }

        #endregion Event Handlers

        protected void OnPropertyChanged(string name)
        {
            // Raises PropertyChanged for the given property name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
