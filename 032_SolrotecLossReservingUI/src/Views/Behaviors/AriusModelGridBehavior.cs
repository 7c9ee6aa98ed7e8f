/*
 * Connects a Syncfusion GridControl to a table view model. The grid asks for each cell's look
 * through QueryCellInfo, and edits, keystrokes, clipboard actions and undo or redo all write back
 * through UpdateCell. A new view model resets the grid's size and subscriptions, moves the current
 * cell, repaints everything and then autosizes columns. Data changes, display setting changes and
 * repaints all feed one throttled autosize request, and each new pass cancels the one still
 * running. Writes are wrapped in the view model's BeginUpdate and EndUpdate, so a batch of cell
 * changes reaches the view model as one update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.Views.GridSupport;
using Solrotec.LossReserving.UI.ViewModel;
using Belnevan.Client.Common;
using Syncfusion.Windows.ComponentModel;
using Syncfusion.Windows.Controls.Cells;
using Syncfusion.Windows.Controls.Grid;
using Syncfusion.Windows.Styles;
using MessageBox = System.Windows.MessageBox;

namespace Solrotec.LossReserving.UI.Views.Behaviors
{
	public class AriusModelGridBehavior : System.Windows.Interactivity.Behavior<GridControl>, ISmartCellManager
    {
        /// <summary>
        /// Autosize requests: every OnNext is one request, and the constructor's throttle turns a
        /// burst of them into a single StartAutoSize call once the grid has been quiet for 100 ms.
        /// </summary>
        private readonly Subject<int> _autoSize = new Subject<int>();

        #region Constructor and Infrastructure
        /// <summary>
        /// Tab, line feed and carriage return separate cells and rows in clipboard text, so
        /// FilterInvalidCharacters strips them from exported cell text.
        /// </summary>
        private static readonly char[] invalidChars = new[] { '\t', '\n', '\r' };

        /// <summary>
        /// Colour ramp built by the static constructor; GetColor reads it with a cell's
        /// BackgroundIndex, clamped to the ends of the array.
        /// </summary>
        private static readonly System.Windows.Media.Color[] gradient;

        /// <summary>
        /// Wires up the edit-throttle timer and the autosize throttle. Both run on the dispatcher,
        /// so the handlers they call may touch the grid directly.
        /// </summary>
        public AriusModelGridBehavior()
        {
            // The project's display settings are read later when styling numbers; for example,
            // negative values turn red only when IsRed is set.
            projectSettings = ObjectManager.Instance.ProjectSettings;

            // 500 ms after an edit ends, dispatcherTimer_Tick closes the view-model update batch
            // that PrepareToThrottle opened.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            // Completed by OnViewModelChanged after the first full repaint and autosize; callers
            // wait on it through the AutoSizing property.
            initialSizing = new TaskCompletionSource<object>();

            // Throttle autosize requests because it is expensive, and we need not handle rapid-fire notifications
            _autoSize.Throttle(TimeSpan.FromMilliseconds(100))
                     .ObserveOnDispatcher(DispatcherPriority.DataBind)
                     .Subscribe(i => StartAutoSize());
        }

        /// <summary>
        /// Shared border styles, one per CellHighlight value, picked by Model_QueryCellInfo.
        /// </summary>
        private static readonly CellBordersInfo GreenBorder = new CellBordersInfo() { All = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Green, 1d) };
        private static readonly CellBordersInfo BlueBorder = new CellBordersInfo() { All = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Blue, 1d) };
        /// <summary>
        /// The three purple border sets join into one outline around a horizontal run of cells: the
        /// first cell adds a left edge, the last adds a right edge, and all three draw top and
        /// bottom.
        /// </summary>
        private static readonly CellBordersInfo PurpleBorderFirstCell;
        private static readonly CellBordersInfo PurpleBorderMiddleCell;
        private static readonly CellBordersInfo PurpleBorderLastCell;

        /// <summary>
        /// Routes the cell-note routed commands to the handlers below. The context menu offers the
        /// same commands with the grid as their target, so they end up here.
        /// </summary>
        private void BindCommands()
        {
            // Add relevant event bindings
            AssociatedObject.CommandBindings.AddRange(new[]
                {
                    new CommandBinding(Solrotec.LossReserving.UI.ViewModel.Commands.TableCommands.EditCellNote, (s, a) => AddCellNote(), CanExecuteAddCelNote),
                    new CommandBinding(Solrotec.LossReserving.UI.ViewModel.Commands.TableCommands.DeleteCellNote, (s, a) => DeleteCellNote(), CanExecuteDeleteCellNote),
                });
        }

        /// <summary>
        /// Dependency-property callback that forwards to the instance method.
        /// </summary>
        private static void OnViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AriusModelGridBehavior)d).OnViewModelChanged(e);
        }

        /// <summary>
        /// Rebinds the grid to a new view model. Old subscriptions go first, so the previous
        /// model's notifications stop reaching this grid. An ITableViewModel then sets the row and
        /// column counts and gets new subscriptions. Next the current cell is placed, and finally a
        /// full repaint runs with autosizing awaited directly. Any other value, including null,
        /// shrinks the grid to a single cell.
        /// </summary>
        private async void OnViewModelChanged(DependencyPropertyChangedEventArgs e)
        {
            // Before OnAttached has run there is no grid to size, so the change is ignored. A
            // later OnAttached repaints through InvalidateGrid.
            if (AssociatedObject == null || AssociatedObject.Model == null)
            {
                return;
            }

            // The display-settings subscription is nulled after disposal. The data subscription is
            // simply replaced below, or left disposed when no table view model follows.
            if (dispSettingsSubscription != null)
            {
                dispSettingsSubscription.Dispose();
                dispSettingsSubscription = null;
            }

            if (dataSubscription != null)
            {
                dataSubscription.Dispose();
            }

            // The counts are set before the subscriptions and the selection, so the first repaint
            // and the current-cell move see the new shape.
            if (ViewModel is ITableViewModel newViewModel)
            {
                AssociatedObject.Model.RowCount = newViewModel.RowCount;
                AssociatedObject.Model.ColumnCount = newViewModel.ColumnCount;

                // Bursts of data-change notifications are cut to one every 50 ms and handled on
                // the dispatcher, because OnDataChanged resizes and repaints the grid.
                dataSubscription = newViewModel.DataChanged
                                                .Throttle(TimeSpan.FromMilliseconds(50))
                                                .ObserveOnDispatcher(DispatcherPriority.Normal)
                                                .Subscribe(OnDataChanged);

                // This subscribes only when the current culture object also exposes number-format
                // changes as an observable; each change then repaints every cell so that number
                // text is formatted again.
                var p = CultureInfo.CurrentCulture as IObservable<NumberFormatInfo>;
                if (p != null)
                {
                    numberFormatInfoSubscription = p.ObserveOn(DispatcherScheduler.Current)
                                                    .Subscribe(_ => AssociatedObject.InvalidateCells());
                }

                // Only a change to DateFormatString matters here, because date text is the only
                // thing FormatDate builds from the display settings.
                var displaySettings = newViewModel.DisplaySettings as INotifyPropertyChanged;
                if (displaySettings != null)
                {
                    dispSettingsSubscription = Observable.FromEventPattern<PropertyChangedEventArgs>(displaySettings, "PropertyChanged")
                                                         .Where(evt => evt.EventArgs.PropertyName == "DateFormatString")
                                                         .Subscribe(OnDisplaySettingsChanged);
                }

                // The current cell moves before the repaint so that the first autosize and paint
                // already include it.
                await InitializeSelection();

                // TrySetResult sits in finally, so anyone waiting on AutoSizing is released even
                // if the repaint throws. Because it is TrySetResult, later view-model changes do
                // not throw on a task that has already completed.
                try
                {
                    await InvalidateGrid(true);
                }
                finally
                {
                    // Let anyone who was waiting know it's okay to move on
                    initialSizing.TrySetResult(null);
                }
            }
            else
            {
                // A grid with no table view model stays at one row and one column and shows
                // nothing.
                AssociatedObject.Model.RowCount = 1;
                AssociatedObject.Model.ColumnCount = 1;
            }
        }

        /// <summary>
        /// Only the first row and first column are repainted, and then an autosize is requested
        /// because reformatted text may change column widths.
        /// </summary>
        private void OnDisplaySettingsChanged(EventPattern<PropertyChangedEventArgs> evt)
        {
            AssociatedObject.Model.InvalidateCell(GridRangeInfo.Row(0));
            AssociatedObject.Model.InvalidateCell(GridRangeInfo.Col(0));

            ScheduleAutoSize();
        }

        /// <summary>
        /// Handles a throttled data-change notification on the dispatcher. The grid shape is synced
        /// to the view model, selections that fell off the grid are dropped, everything is
        /// repainted and autosize is requested. The CellRegion argument is not used to narrow the
        /// repaint.
        /// </summary>
        private void OnDataChanged(CellRegion cr)
        {
            if (AssociatedObject == null || AssociatedObject.Model == null || ViewModel == null)
            {
                return;
            }

            // Selections are pruned only when the row or column count actually changed; otherwise
            // the existing selection is still in range.
            var changed = false;
            if (AssociatedObject.Model.RowCount != ViewModel.RowCount)
            {
                AssociatedObject.Model.RowCount = ViewModel.RowCount;
                changed = true;
            }

            if (AssociatedObject.Model.ColumnCount != ViewModel.ColumnCount)
            {
                AssociatedObject.Model.ColumnCount = ViewModel.ColumnCount;
                changed = true;
            }

            if (changed)
            {
                AdjustSelectedRanges();
            }

            // The whole grid is repainted, whatever region was reported.
            AssociatedObject.InvalidateCells();
            ScheduleAutoSize();
        }
        #endregion

        #region Properties

        /// <summary>View-model</summary>
        public ITableViewModel ViewModel
        {
            get => (ITableViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        /// <summary>Display all columns including empty tail columns.</summary>
        public bool ShowAllColumns
        {
            get => (bool)GetValue(ShowAllColumnsProperty);
            set => SetValue(ShowAllColumnsProperty, value);
        }

        /// <summary>Index of currently selected column</summary>
        public int SelectedColumn
        {
            get => (int)GetValue(SelectedColumnProperty);
            set => SetValue(SelectedColumnProperty, value);
        }
        #region Refactoring

        /// <summary>Background color of a read-only cell</summary>
        public SolidColorBrush ReadOnlyBackground
        {
            get => (SolidColorBrush)GetValue(ReadOnlyBackgroundProperty);
            set => SetValue(ReadOnlyBackgroundProperty, value);
        }

        /// <summary>Background color of a header cell</summary>
        public SolidColorBrush HeaderBackground
        {
            get => (SolidColorBrush)GetValue(HeaderBackgroundProperty);
            set => SetValue(HeaderBackgroundProperty, value);
        }

        /// <summary>Background color of a cell note</summary>
        public SolidColorBrush CellNoteBackground
        {
            get => (SolidColorBrush)GetValue(CellNoteProperty);
            set => SetValue(CellNoteProperty, value);
        }

        /// <summary>
        /// HeaderRowCount and HeaderColumnCount share one handler, which copies both values onto
        /// the grid model.
        /// </summary>
        private static void OnHeaderRowCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AriusModelGridBehavior)d).HeaderCountChanged();
        }

        /// <summary>Number of header rows (embedded row left/right, column header)</summary>
        public int HeaderRowCount
        {
            get => (int)GetValue(HeaderRowCountProperty);
            set => SetValue(HeaderRowCountProperty, value);
        }

        private static void OnHeaderColumnCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AriusModelGridBehavior)d).HeaderCountChanged();
        }

        /// <summary>Number of header columns (embedded row left/right)</summary>
        public int HeaderColumnCount
        {
            get => (int)GetValue(HeaderColumnCountProperty);
            set => SetValue(HeaderColumnCountProperty, value);
        }

        /// <summary>Maximum autosized width of data columns</summary>
        public double MaxDataColumnWidth
        {
            get => (double)GetValue(MaxDataColumnWidthProperty);
            set => SetValue(MaxDataColumnWidthProperty, value);
        }

        /// <summary>Maximum autosized width of header columns (embedded row left/right)</summary>
        public double MaxHeaderColumnWidth
        {
            get => (double)GetValue(MaxHeaderColumnWidthProperty);
            set => SetValue(MaxHeaderColumnWidthProperty, value);
        }
        #endregion
        #endregion
        #region Setup
        private const DispatcherPriority SizingPriority = DispatcherPriority.Render;

        /// <summary>
        /// Registered but not read anywhere in this class.
        /// </summary>
        public static readonly DependencyProperty ShowAllColumnsProperty = DependencyProperty.Register(
            "ShowAllColumns",
            typeof(bool),
            typeof(AriusModelGridBehavior),
            new PropertyMetadata(false));
        /// <summary>
        /// The only property with a change callback that rebinds the grid; see OnViewModelChanged.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            "ViewModel",
            typeof(ITableViewModel),
            typeof(AriusModelGridBehavior),
            new PropertyMetadata(null, OnViewModelChanged));
        /// <summary>
        /// Written by Model_SelectionChanged: the data-column index of a single-column selection,
        /// or -1 for none or a mixed selection.
        /// </summary>
        public static readonly DependencyProperty SelectedColumnProperty = DependencyProperty.Register(
            "SelectedColumn",
            typeof(int),
            typeof(AriusModelGridBehavior),
            new PropertyMetadata(-1));
        /// <summary>
        /// Background for cells that are not editable and not headers. UpdateReadWriteStyle swaps
        /// it for white on editable cells.
        /// </summary>
        public static readonly DependencyProperty ReadOnlyBackgroundProperty = DependencyProperty.Register(
            "ReadOnlyBackground",
            typeof(System.Windows.Media.SolidColorBrush),
            typeof(AriusModelGridBehavior),
            new PropertyMetadata(null));
        public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.Register(
            "HeaderBackground",
            typeof(System.Windows.Media.SolidColorBrush),
            typeof(AriusModelGridBehavior),
            new PropertyMetadata(null));
        /// <summary>
        /// The CLR wrapper is named CellNoteBackground and the field CellNoteProperty; bindings use
        /// the registered name "CellNoteBackground".
        /// </summary>
        public static readonly DependencyProperty CellNoteProperty = DependencyProperty.Register(
            "CellNoteBackground",
            typeof(System.Windows.Media.SolidColorBrush),
            typeof(AriusModelGridBehavior),
            new PropertyMetadata(null));
        /// <summary>
        /// Both header counts default to 1, so row 0 and column 0 are headers. IsHeaderCell, the
        /// autosize loops and the expanded keyboard ranges all depend on these values.
        /// </summary>
        public static readonly DependencyProperty HeaderRowCountProperty = DependencyProperty.Register(
            "HeaderRowCount",
            typeof(int),
            typeof(AriusModelGridBehavior),
            new PropertyMetadata(1, OnHeaderRowCountChanged));
        public static readonly DependencyProperty HeaderColumnCountProperty = DependencyProperty.Register(
            "HeaderColumnCount",
            typeof(int),
            typeof(AriusModelGridBehavior),
            new PropertyMetadata(1, OnHeaderColumnCountChanged));
        /// <summary>
        /// Each data column is measured with its width set to this value. The header column limit
        /// below also works as a cap: a header column is narrowed only when its measured content is
        /// narrower than the limit.
        /// </summary>
        public static readonly DependencyProperty MaxDataColumnWidthProperty = DependencyProperty.Register(
            "MaxDataColumnWidth",
            typeof(double),
            typeof(AriusModelGridBehavior),
            new PropertyMetadata(100.0));
        public static readonly DependencyProperty MaxHeaderColumnWidthProperty = DependencyProperty.Register(
            "MaxHeaderColumnWidth",
            typeof(double),
            typeof(AriusModelGridBehavior),
            new PropertyMetadata(200.0));

        #region Refactoring remove these
        /// <summary>
        /// Registered here but not read anywhere in this class.
        /// </summary>
        private DataSourceType _dataSourceType;
        /// <summary>
        /// Set once InitializeSelection has moved the current cell; not read anywhere in this
        /// class.
        /// </summary>
        private bool _selectionInitialized;
        private IDisposable dispSettingsSubscription;
        private IDisposable dataSubscription;
        private IDisposable numberFormatInfoSubscription;
        /// <summary>
        /// Readonly because it completes at most once; see OnViewModelChanged.
        /// </summary>
        private readonly TaskCompletionSource<object> initialSizing;
        private ProjectSettings projectSettings;

        /// <summary>Edit-mode throttling</summary>
        private bool isEditing;
        /// <summary>
        /// Guards OnCellEdit so that only one EditBatchWatcher and one BeginUpdate are active at a
        /// time.
        /// </summary>
        private bool batchStarted;
        private readonly SolidColorBrush _redForegroundBrush = Brushes.Red;
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Restarted on every OnCellEdit. EditBatchWatcher reads its elapsed time to decide when
        /// the batch has been idle for batchCommitMsec.
        /// </summary>
        private readonly Stopwatch editStopwatch = new Stopwatch();
        private int batchCommitMsec = 500;
        /// <summary>
        /// Cached preferred size of the first empty cell measured by GetPreferredDataCellSize;
        /// later empty cells reuse it instead of being measured again.
        /// </summary>
        private Size? emptySize;
        /// <summary>
        /// Token source for the autosize pass in progress; StartAutoSize cancels it before starting
        /// another one.
        /// </summary>
        private CancellationTokenSource autoSizeCancel;
        /// <summary>
        /// Every write path (edits, keyboard copy and clear, cut and paste) ends by adding its
        /// AriusGridUndoState here. Undo and Redo replay entries taken from it.
        /// </summary>
        private UndoHistory<AriusGridUndoState> undoHistory = new UndoHistory<AriusGridUndoState>();

        /// <summary>
        /// Builds the shared purple border sets and the gradient. A cell's BackgroundIndex selects
        /// a colour from the gradient, which runs through the three colour stops given to the
        /// builder.
        /// </summary>
        static AriusModelGridBehavior()
        {
            var purple = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Purple, 1d);
            PurpleBorderFirstCell = new CellBordersInfo() { Left = purple, Top = purple, Bottom = purple };
            PurpleBorderMiddleCell = new CellBordersInfo() { Top = purple, Bottom = purple };
            PurpleBorderLastCell = new CellBordersInfo() { Right = purple, Top = purple, Bottom = purple };

            // Gradient for highlighting remediating values
            gradient = Solrotec.LossReserving.UI.Common.GradientBuilder.Build(
                    System.Windows.Media.Color.FromRgb(0x63, 0xbe, 0x7b),
                    System.Windows.Media.Color.FromRgb(0xff, 0xeb, 0x84),
                    System.Windows.Media.Color.FromRgb(0xff, 0x69, 0x6b),
                    255)
                    .ToArray();
        }

        /// <summary>Initialize the current cell</summary>
        /// <returns>Asynchronous task</returns>
        private async Task InitializeSelection()
        {
            // With one column there is no data column to land on, so the current cell goes to row
            // 1 in column 0. Otherwise it goes to column 1 of the row returned by FindEditableRow,
            // which is row 1.
            if (AssociatedObject.Model.ColumnCount == 1)
            {
                // The move is queued on the dispatcher and awaited, so it runs after the row and
                // column counts just set have been applied.
                await Dispatcher.BeginInvoke(() => AssociatedObject.CurrentCell.MoveTo(1, 0));
            }
            else
            {
                // FindEditableRow ignores its argument and returns row 1 and column 1, so only the
                // row is taken from it here.
                var p = new CellPoint();
                p = FindEditableRow(p);
                var row = p.Row;
                await Dispatcher.BeginInvoke(() => AssociatedObject.CurrentCell.MoveTo(row, 1));
            }

            _selectionInitialized = true;
        }

        #endregion
        /// <summary>Invoked when behavior attaches to the grid control</summary>
        protected override void OnAttached()
        {
            // Grid-wide setup that runs once per attach. The header counts are copied now, and
            // later changes arrive through HeaderCountChanged.
            AssociatedObject.AutoScroller.Enabled = false;
            AssociatedObject.Model.HeaderRows = HeaderRowCount;
            AssociatedObject.Model.HeaderColumns = HeaderColumnCount;
            // An empty border set in the table style means cells draw no borders unless
            // QueryCellInfo assigns one of the highlight borders.
            AssociatedObject.Model.TableStyle.Borders = new CellBordersInfo();
            AssociatedObject.Model.TableStyle.TextMargins = new CellMarginsInfo(2, 0, 4, 0);

            // QueryCellInfo supplies every cell's text and style from the view model, and
            // CommittedCellInfo sends edited values back to it.
            AssociatedObject.Model.QueryCellInfo += Model_QueryCellInfo;
            AssociatedObject.Model.CommittedCellInfo += Model_CommittedCellInfo;
            // Editing starts only on double click, and Enter commits the edit and moves on. The
            // move target comes from GetNextAppropriateCellIndex when the custom text box cell
            // model asks for it.
            AssociatedObject.Model.Options.ActivateCurrentCellBehavior = GridCellActivateAction.DblClickOnCell;
            AssociatedObject.Model.Options.EnterKeyBehaviour = EnterKeyBehaviour.CommitAndMove;
            AssociatedObject.Model.Options.ExcelLikeSelectionFrame = true;
            AssociatedObject.Model.EnableContextMenu = true;
            AssociatedObject.Model.QueryContextMenuInfo += Model_QueryContextMenuInfo;

            // Customize amount that columns shrink/grow
            AssociatedObject.Model.Options.ColumnSizer = GridControlLengthUnitType.Pixel;

            // Add a textbox style with a custom validator
            AssociatedObject.Model.CellModels.Add("TextBox", new TextBoxCellModel(this));

            // Each move of the current cell is reported to the view model as a row and column
            // index.
            AssociatedObject.CurrentCellMoved += OnCurrentCellMoved;

            AssociatedObject.KeyDown += GridKeyDown;

            // Make sure the grid has focus when displayed. When multiple sheets are present, click loss of input focus
            // makes it impossible to press enter on grid before mouse click.
            AssociatedObject.Loaded += AssociatedObject_Loaded;

            // Properly clean up subscribed events
            AssociatedObject.Unloaded += AssociatedObject_Unloaded;

            // Update the selected column property for anyone interested
            AssociatedObject.Model.SelectionChanged += Model_SelectionChanged;

            // Required for throttling of grid updates
            AssociatedObject.CurrentCellStartEditing += AssociatedObject_CurrentCellStartEditing;
            // Start and end of editing drive the timer-based throttle in the Edit throttling
            // region.
            AssociatedObject.CurrentCellEditingComplete += AssociatedObject_CurrentCellEditingComplete;

            // Show hover comments
            GridCommentService.SetShowComment(AssociatedObject, true);

            // Initial defaults
            AssociatedObject.ColumnWidths.DefaultLineSize = 50;

            // Support user data editing undo and redo
            AssociatedObject.CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, Undo, UndoCanExecute));
            // Undo and Redo are enabled only while the history reports that it can move in that
            // direction.
            AssociatedObject.CommandBindings.Add(new CommandBinding(ApplicationCommands.Redo, Redo, RedoCanExecute));

            // Intercept cut/copy/paste support
            AssociatedObject.Model.GridCopyPaste = new GridCopyPaste(this);
            // Clipboard actions go through GridCopyPaste, so cut and paste write through
            // UpdateCell and record undo states like keyboard edits do.
            BindCommands();

            // The task is not awaited. InvalidateGrid returns at once while no view model is set,
            // and OnViewModelChanged repaints when one arrives.
            InvalidateGrid().ConfigureAwait(false);
        }

        /// <summary>
        /// Reports the new current cell to the view model. The null checks cover moves that happen
        /// while the grid or the view model is being torn down.
        /// </summary>
        private void OnCurrentCellMoved(object sender, SyncfusionRoutedEventArgs args)
        {
            var vm = ViewModel;
            var currentCell = AssociatedObject?.CurrentCell;
            if (vm != null && currentCell != null)
            {
                vm.NotifyCurrentCellChanged(currentCell.RowIndex, currentCell.ColumnIndex);
            }
        }

        #endregion

        #region Edit throttling

        // During cell edit we want to throttle grid updates.
        // The client (VM) needs an update after each value change, but the grid only needs an update
        // when editing ends.
        private void PrepareToThrottle()
        {
            // A new edit that starts within 500 ms of the last one stops the pending timer, so the
            // open batch stays open and the grid is not refreshed between the two edits.
            dispatcherTimer.Stop();

            // BeginUpdate runs only at the start of a session; further edits in the same session
            // join the batch that is already open.
            if (!isEditing)
            {
                isEditing = true;
                BeginUpdate();
            }
        }

        /// <summary>
        /// The timer is started instead of calling EndUpdate directly, so a quick run of edits is
        /// closed by one EndUpdate 500 ms after the last edit finishes.
        /// </summary>
        private void ThrottleUpdates()
        {
            dispatcherTimer.Start();
        }

        /// <summary>
        /// The timer fires once per session because it stops itself first, and the batch opened by
        /// PrepareToThrottle is closed only if one is open.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            dispatcherTimer.Stop();

            if (isEditing)
            {
                EndUpdate();
                isEditing = false;
            }
        }

        // Setup events to moderate updates to viewmodel. When editing is over the grid can completely update.
        private void AssociatedObject_CurrentCellStartEditing(object sender, SyncfusionCancelRoutedEventArgs args)
        {
            // Opening the batch here holds back grid refreshes while the cell is being edited.
            PrepareToThrottle();
        }

        /// <summary>
        /// Called when editing finishes. The batch closes only after the 500 ms quiet period, not
        /// straight away.
        /// </summary>
        private void AssociatedObject_CurrentCellEditingComplete(object sender, SyncfusionRoutedEventArgs args)
        {
            ThrottleUpdates();
        }
        #endregion
        #region Event handlers

        /// <summary>Invoked after header row or column count change</summary>
        private void HeaderCountChanged()
        {
            // Called from the property callbacks, which can fire before the behavior is attached;
            // those values are applied in OnAttached instead.
            if (AssociatedObject == null || AssociatedObject.Model == null)
            {
                return;
            }

            AssociatedObject.Model.HeaderRows = HeaderRowCount;
            AssociatedObject.Model.HeaderColumns = HeaderColumnCount;
        }

        /// <summary>Notify anyone interested that selection has changed</summary>
        /// <param name="sender">Not used</param>
        /// <param name="e">Not used</param>
        private void Model_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            // The column selector works like Excel, where selections are not constrained to
            // one column or row, but may cover any number of columns and rows. But we can't mix up the header
            // and edit rows. So if the column indices differ, return negative one.
            int col = -1;
            // Reading SelectedCells can throw when several large regions are selected; col then
            // stays -1.
            try
            {
                var selected = AssociatedObject.Model.SelectedCells;
                // The -1 maps grid column to data column, because grid column 0 is the header. For
                // example, a selection of grid column 3 alone gives SelectedColumn 2, and a
                // selection across columns 3 to 5 gives -1.
                col = selected.Left == selected.Right ? selected.Left - 1 : -1;
            }
            catch (InvalidOperationException)
            {
                // Needed when more than one large region is selected
            }

            SelectedColumn = col;
        }

        // Make sure the grid has focus when displayed
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Makes the grid the focused element of its focus scope as soon as it loads, so keys
            // such as Enter reach it without a click first.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(AssociatedObject), AssociatedObject);
        }

        /// <summary>Find the first editable row starting at the one specified</summary>
        /// <param name="start">Starting point</param>
        /// <returns>Cell position</returns>
        private CellPoint FindEditableRow(CellPoint start)
        {
            // The start argument is ignored, and the result is always row 1 and column 1.
            var row = 1;
            var col = 1;
            return new CellPoint(row, col);
        }

        /// <summary>
        /// Both wrappers do nothing while no view model is bound, so the keyboard, clipboard and
        /// undo paths may call them without checking.
        /// </summary>
        private void BeginUpdate()
        {
            if (ViewModel != null)
            {
                ViewModel.BeginUpdate();
            }
        }

        private void EndUpdate()
        {
            if (ViewModel != null)
            {
                ViewModel.EndUpdate();
            }
        }

        /// <summary>Clean up subscribed events</summary>
        /// <param name="sender">Not used</param>
        /// <param name="e">Not used</param>
        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            // The view model is captured by the using before the property is cleared, so it is
            // disposed at the end of the block if it implements IDisposable.
            using ((ViewModel as IDisposable))
            {
                // Clearing ViewModel runs OnViewModelChanged while the model is still attached,
                // which disposes the display-settings subscription and shrinks the grid to one
                // cell.
                ViewModel = null;
                var gridModel = AssociatedObject.Model;
                // The model is detached from the grid first and then disposed later on the
                // dispatcher, so the grid no longer points at a model that is being disposed.
                AssociatedObject.Model = null;
                GridTooltipService.Dispose(AssociatedObject);
                GridCommentService.Dispose(AssociatedObject);
                Dispatcher.BeginInvoke(gridModel.Dispose);
                if (dataSubscription != null)
                {
                    dataSubscription.Dispose();
                }

                if (numberFormatInfoSubscription != null)
                {
                    numberFormatInfoSubscription.Dispose();
                }

                if (dispSettingsSubscription != null)
                {
                    dispSettingsSubscription.Dispose();
                }
            }
        }
        #endregion
        #region Keybindings

        /// <summary>
        /// Either Ctrl key counts as the modifier for the Ctrl+D and Ctrl+R shortcuts.
        /// </summary>
        private static bool IsCtrlKeyDown()
        {
            return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
        }

        // Implement special keystroke-rule bindings
        private void GridKeyDown(object sender, KeyEventArgs e)
        {
            // Delete and Backspace clear the selection. The key event is not marked handled, so
            // the grid still sees the key as well.
            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                ClearCells(AssociatedObject.Model.SelectedCells);
                return;
            }

            // Ctrl+D fills down and Ctrl+R fills right, as in Excel.
            if (e.Key == Key.D && IsCtrlKeyDown())
            {
                CopyDown(AssociatedObject.Model.SelectedCells);
                return;
            }

            if (e.Key == Key.R && IsCtrlKeyDown())
            {
                CopyRight(AssociatedObject.Model.SelectedCells);
            }
        }

        #endregion                            
        #region Keyboard actions

        /// <summary>
        /// Fills down: within the expanded selection, each column's top value is written into every
        /// row below it. For example, with rows 2 to 4 of column 3 selected, the export value of
        /// cell (2,3) is written to (3,3) and (4,3). Read-only cells are skipped by UpdateCell.
        /// </summary>
        private void CopyDown(GridRangeInfo selectedCells)
        {
            // An informative range is one that has at least two rows, starts on a row below
            // the header row, and has more than one non-header column. Empty tail columns are counted
            // as part of the informative range, so CopyDown across to the end.
            var nr = AssociatedObject.Model.RowCount;
            var nc = AssociatedObject.Model.ColumnCount;
            // ExpandRange receives the header counts and grid size along with the selection; the
            // loops below use its result as the range to fill.
            var selected = selectedCells.ExpandRange(HeaderRowCount, HeaderColumnCount, nr, nc);
            BeginUpdate();
            var undoState = new AriusGridUndoState();
            try
            {
                // The source value comes from GetExportValue, so numbers travel as unformatted
                // culture text and are parsed again by UpdateCell. A NaN source becomes an empty
                // string, which clears the targets.
                for (var j = selected.Left; j <= selected.Right; ++j)
                {
                    var value = GetExportValue(selected.Top, j, false, null);
                    for (var i = selected.Top + 1; i <= selected.Bottom; ++i)
                    {
                        UpdateCell(i, j, value, undoState);
                    }
                }
            }
            finally
            {
                // The undo state is recorded and the batch closed in finally, so the changes made
                // before an exception can still be undone and the view model is not left inside an
                // update.
                AddUndoState(undoState);
                EndUpdate();
            }
        }

        /// <summary>
        /// Fills right, the row version of CopyDown: each row's leftmost value in the expanded
        /// selection is written to every cell to its right.
        /// </summary>
        private void CopyRight(GridRangeInfo selectedCells)
        {
            var nr = AssociatedObject.Model.RowCount;
            var nc = AssociatedObject.Model.ColumnCount;
            var selected = selectedCells.ExpandRange(HeaderRowCount, HeaderColumnCount, nr, nc);
            BeginUpdate();
            var undoState = new AriusGridUndoState();
            try
            {
                for (var i = selected.Top; i <= selected.Bottom; ++i)
                {
                    var value = GetExportValue(i, selected.Left, false, null);
                    for (var j = selected.Left + 1; j <= selected.Right; ++j)
                    {
                        UpdateCell(i, j, value, undoState);
                    }
                }
            }
            finally
            {
                AddUndoState(undoState);
                EndUpdate();
            }
        }

        /// <summary>
        /// Clears every writable cell in the expanded selection by writing an empty string.
        /// UpdateCell turns that into NaN for number cells, an empty string for text cells and
        /// false for check boxes.
        /// </summary>
        private void ClearCells(GridRangeInfo selectedCells)
        {
            if (selectedCells == null)
            {
                return;
            }

            var nr = AssociatedObject.Model.RowCount;
            var nc = AssociatedObject.Model.ColumnCount;
            var selected = selectedCells.ExpandRange(HeaderRowCount, HeaderColumnCount, nr, nc);
            BeginUpdate();
            var undoState = new AriusGridUndoState();
            try
            {
                var i = 0;
                var j = 0;
                // The loop also stops at the first cell that falls outside the grid's row or
                // column count, so an expanded range that runs past the grid does no writes beyond
                // it.
                for (var valid = selected.GetFirstCell(out i, out j);
                     valid && i < nr && j < nc;
                     valid = selected.GetNextCell(ref i, ref j))
                {
                    UpdateCell(i, j, string.Empty, undoState);
                }
            }
            finally
            {
                AddUndoState(undoState);
                EndUpdate();
            }
        }
        #endregion
        #region Undo/Redo

        /// <summary>
        /// Records a state prior to a change
        /// </summary>
        private void AddUndoState(AriusGridUndoState state)
        {
            // Each user action adds one state holding all the cells it changed, so a single Undo
            // reverts a whole fill, clear, cut or paste.
            undoHistory.Add(state);
        }

        /// <summary>
        /// Determines the range implied by 'text'
        /// </summary>
        /// <param name="top">Top row index</param>
        /// <param name="left">Left column index</param>
        /// <param name="text">
        /// Tab-delimited text with rows separated by newlines.
        /// </param>
        /// <returns>Range</returns>
        private static GridRangeInfo GetSourceRange(int top, int left, string text)
        {
            // Counts the lines in the text and the most tab-separated fields on any one line. For
            // example, "1\t2" followed by "3\t4\t5" gives 2 rows and 3 columns, and from a top of
            // 4 and a left of 2 the range is rows 4 to 5 and columns 2 to 4.
            var nc = 0;
            var nr = 0;
            using (var rdr = new StringReader(text))
            {
                var line = string.Empty;
                while ((line = rdr.ReadLine()) != null)
                {
                    var parts = line.Split('\t');
                    nc = Math.Max(nc, parts.Length);
                    ++nr;
                }
            }

            // Empty text gives nr = 0 and nc = 0, so the range ends one row above top and one
            // column left of left.
            return GridRangeInfo.Cells(top, left, (top + nr) - 1, (left + nc) - 1);
        }

        /// <summary>
        /// NaN marks an empty number cell, so it exports as an empty string and is read back as
        /// empty when pasted.
        /// </summary>
        private string FromDouble(double d)
        {
            return double.IsNaN(d) ? string.Empty : d.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Returns a cell's raw value as text for the clipboard and the fill commands. With clear
        /// set, the cell is then emptied through UpdateCell and the change is recorded in
        /// undoState; cut works this way.
        /// </summary>
        private string GetExportValue(int row, int column, bool clear, AriusGridUndoState undoState)
        {
            // CellData is passed by ref, so the view model fills this local instance.
            var cell = new CellData();
            ViewModel.GetCellInfo(row, column, ref cell);
            try
            {
                // Export/Import should use raw values
                switch (cell.ValueType)
                {
                    case CellValueType.Number:
                        return FromDouble(cell.GetNumericValue());
                    case CellValueType.Boolean:
                        return cell.GetBooleanValue() ? bool.TrueString : bool.FalseString;
                    default:
                        return FilterInvalidCharacters(cell.FormattedValue);
                }
            }
            finally
            {
                // The clear runs in finally, after the return value has already been computed, so
                // cut copies the old value before erasing it.
                if (clear)
                {
                    UpdateCell(row, column, string.Empty, undoState);
                }
            }
        }

        /// <summary>
        /// Scanning with IndexOfAny first avoids building a new string for the usual cell text that
        /// has no separators. For example, "a\tb" becomes "ab".
        /// </summary>
        private string FilterInvalidCharacters(string s)
        {
            if (s.IndexOfAny(invalidChars) < 0)
            {
                return s;
            }

            return new string(s.Where(c => !invalidChars.Contains(c)).ToArray());
        }
        #endregion
        #region Retrieval

        /// <summary>
        /// Supplies one cell's style on demand. The value type picks the helper that sets text,
        /// alignment and editability, after the shared background, comment, alignment and highlight
        /// border are set here.
        /// </summary>
        private void Model_QueryCellInfo(object sender, GridQueryCellInfoEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            // Cells outside the view model's index range keep the grid's default style instead of
            // failing the query.
            var cell = new CellData();
            try
            {
                ViewModel.GetCellInfo(e.Cell.RowIndex, e.Cell.ColumnIndex, ref cell);
            }
            catch (IndexOutOfRangeException)
            {
                return;
            }

            // Render empty cells with a transparent background, no borders, and no content. This keeps them from being overwhelming.
            if (cell.ValueType == CellValueType.None)
            {
                // Cells with no value type are drawn transparent, empty and read-only, so nothing
                // can be typed into them.
                e.Style.Text = string.Empty;
                e.Style.ReadOnly = true;
                e.Style.Background = Brushes.Transparent;
                return;
            }

            // Update hover comment if that data has been provided
            if (!string.IsNullOrWhiteSpace(cell.Comment))
            {
                e.Style.Comment = cell.Comment;
            }

            // A cell counts as a header by position or by its own IsHeader flag. For editable
            // cells, UpdateReadWriteStyle later replaces this background with white.
            e.Style.Background = IsHeaderCell(e.Cell.RowIndex, e.Cell.ColumnIndex) || cell.IsHeader ? HeaderBackground : ReadOnlyBackground;

            // Row 0 is bottom-aligned, so header text of different heights lines up along the
            // bottom.
            e.Style.VerticalAlignment = e.Cell.RowIndex == 0 ? VerticalAlignment.Bottom : VerticalAlignment.Center;
            // Cells with no highlight keep the table style's empty borders.
            switch (cell.Highlight)
            {
                case CellHighlight.Redundant:
                    e.Style.Borders = GreenBorder;
                    break;
                case CellHighlight.Related:
                    e.Style.Borders = BlueBorder;
                    break;
                case CellHighlight.RelatedFirst:
                    e.Style.Borders = PurpleBorderFirstCell;
                    break;
                case CellHighlight.RelatedMiddle:
                    e.Style.Borders = PurpleBorderMiddleCell;
                    break;
                case CellHighlight.RelatedLast:
                    e.Style.Borders = PurpleBorderLastCell;
                    break;
            }

            switch (cell.ValueType)
            {
                case CellValueType.Boolean:
                    GetBooleanCellInfo(e, ref cell);
                    break;
                case CellValueType.Number:
                    GetDoubleCellInfo(e, ref cell, cell.GetNumericValue());
                    break;
                case CellValueType.String:
                    GetStringCellInfo(e, ref cell);
                    break;
                case CellValueType.Date:
                    GetDateCellInfo(e, ref cell);
                    break;
            }
        }

        /// <summary>
        /// With the default header counts of 1, every cell in row 0 or column 0 counts as a header.
        /// </summary>
        private bool IsHeaderCell(int row, int column)
        {
            return row < HeaderRowCount || column < HeaderColumnCount;
        }

        /// <summary>Set up a floating point cell</summary>
        private void GetDoubleCellInfo(GridQueryCellInfoEventArgs e, ref CellData cell, double val)
        {
            // Numbers are right-aligned, while string, date and check box cells are centred.
            e.Style.HorizontalAlignment = HorizontalAlignment.Right;

            UpdateStyle(e, ref cell, cell.IsExcluded);

            UpdateReadWriteStyle(e, cell.IsReadOnly, true);
            UpdateDoubleValueStyle(e, ref cell);

            // A BackgroundIndex from the view model overrides every background set earlier,
            // including the white given to editable cells.
            if (cell.BackgroundIndex != null)
            {
                e.Style.Background = BrushCache.Get(GetColor(cell.BackgroundIndex.Value));
            }
        }

        /// <summary>
        /// Keeps the lookup inside the gradient: 0 or any negative index gives the first colour,
        /// and an index at or beyond the array length gives the last.
        /// </summary>
        private static Color GetColor(int idx)
        {
            if (idx <= 0)
            {
                return gradient.FirstOrDefault();
            }

            if (idx >= gradient.Length)
            {
                return gradient.LastOrDefault();
            }

            return gradient[idx];
        }

        /// <summary>
        /// String cells show the view model's string value as it is. Editability comes from
        /// UpdateReadWriteStyle, with isData left false.
        /// </summary>
        private void GetStringCellInfo(GridQueryCellInfoEventArgs e, ref CellData cell)
        {
            e.Style.Text = cell.GetStringValue();
            e.Style.HorizontalAlignment = HorizontalAlignment.Center;
            UpdateStyle(e, ref cell, cell.IsExcluded);
            UpdateReadWriteStyle(e, cell.IsReadOnly);
        }

        /// <summary>
        /// Date cells show text only. UpdateCell has no Date case, so committing an edit to a date
        /// cell does not change its value.
        /// </summary>
        private void GetDateCellInfo(GridQueryCellInfoEventArgs e, ref CellData cell)
        {
            e.Style.Text = FormatDate(cell.GetDateValue());
            e.Style.HorizontalAlignment = HorizontalAlignment.Center;
            UpdateStyle(e, ref cell, cell.IsExcluded);
            UpdateReadWriteStyle(e, cell.IsReadOnly);
        }

        /// <summary>
        /// Dates use the display settings' DateFormatString. Without display settings they fall
        /// back to the "d" short-date pattern of the current culture.
        /// </summary>
        private string FormatDate(DateTime dateTime)
        {
            var ds = ViewModel.DisplaySettings;
            // OnDisplaySettingsChanged repaints row 0 and column 0 when DateFormatString changes.
            var fmt = ds == null ? "d" : ds.DateFormatString;
            return dateTime.ToString(fmt, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Applies editability to the style. The real read-only flag always goes into the style Tag
        /// through SetActualReadonly, while Style.ReadOnly is set only for non-data cells.
        /// </summary>
        private void UpdateReadWriteStyle(GridQueryCellInfoEventArgs e, bool readOnly, bool isData = false)
        {
            // Number cells pass isData true, so the grid never marks them ReadOnly. For example, a
            // read-only number cell has ReadOnly false, a Tag with ReadOnly true and a non-white
            // background, while a read-only string cell has ReadOnly true as well.
            e.Style.ReadOnly = !isData && readOnly;
            SetActualReadonly(e.Style, readOnly);

            // Only editable cells get the TextBox cell type, which is the custom TextBoxCellModel
            // registered in OnAttached, and a white background.
            if (!readOnly)
            {
                e.Style.CellType = "TextBox";
                e.Style.Background = Brushes.White;
            }
        }

        /// <summary>Update the cell value styling for editable/read-only cells</summary>
        private void UpdateDoubleValueStyle(GridQueryCellInfoEventArgs e, ref CellData cell)
        {
            // The displayed text is the view model's formatted value, while CellValue2 keeps the
            // raw double. GetValueForEditing and the GetPreferredDataCellSize size shortcut read
            // that raw value.
            e.Style.Text = cell.FormattedValue;
            SetActualValue(e.Style, cell.GetNumericValue());

            var v = cell.GetNumericValue();
            // Negative numbers are drawn red only when the project's display settings ask for it.
            if (v < 0 && projectSettings.DisplaySettings.IsRed)
            {
                e.Style.Foreground = _redForegroundBrush;
            }
        }

        /// <summary>Set up a check box cell</summary>
        private void GetBooleanCellInfo(GridQueryCellInfoEventArgs e, ref CellData cell)
        {
            // The grid's CheckBox cell type shows the boolean. IsThreeState is off, so a check box
            // cannot show an indeterminate state.
            e.Style.CellValue = cell.GetBooleanValue();
            UpdateReadWriteStyle(e, cell.IsReadOnly);
            e.Style.CellType = "CheckBox";
            e.Style.HorizontalAlignment = HorizontalAlignment.Center;
            e.Style.IsThreeState = false;
        }

        /// <summary>Modify the style if the cell has special bits set (waterfall/basic/effective, strike through)</summary>
        /// <param name="e">Query cell provides the style to modify</param>
        /// <param name="cell">View model cell data supplies the bits</param>
        /// <param name="strikeThrough">True to strike through the cell text</param>
        private void UpdateStyle(GridQueryCellInfoEventArgs e, ref CellData cell, bool strikeThrough)
        {
            // Adds strikethrough to the cell font for excluded cells. The bits list is never
            // filled here, so strikeThrough alone decides whether anything is added.
            IList<TextDecoration> bits = null;
            if ((bits != null && bits.Count > 0) || strikeThrough)
            {
                var td = e.Style.Font.TextDecorations;
                if (td == null)
                {
                    td = new TextDecorationCollection();
                    e.Style.Font.TextDecorations = td;
                }

                if (bits != null)
                {
                    td.Add(bits);
                }

                if (strikeThrough)
                {
                    td.Add(TextDecorations.Strikethrough);
                }
            }
        }
        #endregion
        #region State changes

        /// <summary>
        /// Sends a committed edit to the view model. Nothing is written and no undo state is added
        /// when the committed value, as a string, equals the edit text made from the cell's raw
        /// value.
        /// </summary>
        private void Model_CommittedCellInfo(object sender, GridCommitCellInfoEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            // For example, a number cell whose raw value is NaN gives an edit text of "".
            // Committing "" changes nothing, while committing "12" goes through UpdateCell.
            if (GetValueForEditing(e.Style) != e.Style.CellValue as string)
            {
                var undoState = new AriusGridUndoState();
                try
                {
                    UpdateCell(e.Cell.RowIndex, e.Cell.ColumnIndex, e.Style.CellValue, undoState);
                }
                finally
                {
                    // Handled is set and the undo state is added in finally, so a failed update
                    // still records the changes made before the failure.
                    e.Handled = true;
                    AddUndoState(undoState);
                }
            }
        }

        /// <summary>Called for each cell edit</summary>
        private void OnCellEdit()
        {
            // Each edit restarts the idle clock. Only the first edit of a batch opens the update
            // and starts the watcher, and the watcher's task is not awaited.
            editStopwatch.Restart();
            if (!batchStarted)
            {
                BeginUpdate();
                batchStarted = true;
                EditBatchWatcher();
            }
        }

        /// <summary>Awaits expiration of edit-session throttle timer</summary>
        /// <returns>Asynchronous task</returns>
        private async Task EditBatchWatcher()
        {
            // Waits until batchCommitMsec of quiet time has passed since the last edit, then ends
            // the batch. For example, with edits at 0 ms and 300 ms, the first wake-up at 500 ms
            // finds 200 ms elapsed and waits 300 ms more. At 800 ms the remaining time is 0 and
            // EndUpdate runs.
            while (true)
            {
                var elapsed = editStopwatch.Elapsed;
                // The remaining time is recomputed after each delay, because an edit during the
                // delay restarts the stopwatch and pushes the deadline back.
                var remaining = (int)(batchCommitMsec - elapsed.TotalMilliseconds);
                if (remaining <= 0)
                {
                    break;
                }

                await Task.Delay(remaining);
            }

            batchStarted = false;
            EndUpdate();
        }

        /// <summary>Update the specified cell</summary>
        /// <param name="rowIndex">Row; zero-based</param>
        /// <param name="columnIndex">Column; zero-based</param>
        /// <param name="sv">Value</param>
        private void UpdateCell(int rowIndex, int columnIndex, object sv, AriusGridUndoState undoState)
        {
            // Writes one value into the view model and records the change in undoState.
            // Out-of-range indices and read-only cells are skipped without error, and only
            // boolean, number and string cells are handled; date and empty cells are left
            // unchanged.
            var cell = new CellData();
            try
            {
                ViewModel.GetCellInfo(rowIndex, columnIndex, ref cell);
            }
            catch (IndexOutOfRangeException)
            {
                return;
            }
            catch (ArgumentOutOfRangeException)
            {
                return;
            }

            // This check is the only read-only guard shared by edits, fills, clears, cut, paste
            // and undo or redo.
            if (cell.IsReadOnly)
            {
                return;
            }

            var cp = new CellPoint(rowIndex, columnIndex);
            // The incoming value is converted to the cell's current type. For example, "15 %" in a
            // number cell becomes 0.15 through GetDoubleValue, while "abc" gives null and empties
            // the cell to NaN.
            switch (cell.ValueType)
            {
                case CellValueType.Boolean:
                    UpdateBooleanCell(cp, cell.GetBooleanValue(), ConvertToBool(sv), undoState);
                    break;
                case CellValueType.Number:
                    UpdateInputCell(cp, cell.GetNumericValue(), GetDoubleValue(sv, null), undoState);
                    break;
                case CellValueType.String:
                    UpdateStringCell(cp, cell.GetStringValue(), sv?.ToString() ?? string.Empty, undoState);
                    break;
            }
        }

        /// <summary>
        /// Records a text change and writes it. Blank or whitespace text on either side is stored
        /// as an empty flag instead of a value, and whitespace-only input is written as an empty
        /// string.
        /// </summary>
        private void UpdateStringCell(CellPoint globalPoint, string prevValue, string newValue, AriusGridUndoState undoState)
        {
            var change = new CellChange { Point = globalPoint };
            // A whitespace-only previous value is treated as empty, so undoing returns the cell to
            // empty text instead of the original whitespace.
            if (!string.IsNullOrWhiteSpace(prevValue))
            {
                change.FromState = prevValue;
            }
            else
            {
                change.FromEmpty = true;
            }

            if (string.IsNullOrWhiteSpace(newValue))
            {
                change.ToEmpty = true;
                ViewModel.UpdateValue(globalPoint.Row, globalPoint.Column, string.Empty);
            }
            else
            {
                change.ToState = newValue;
                ViewModel.UpdateValue(globalPoint.Row, globalPoint.Column, newValue);
            }

            undoState.Add(change);
        }

        /// <summary>
        /// Treats null and the empty string as the null token; not called anywhere in this class.
        /// </summary>
        private bool IsNullToken(object sv)
        {
            return sv == null || sv as string == string.Empty;
        }

        /// <summary>
        /// Converts a value for a check box cell. Null, an empty string and text that
        /// Convert.ToBoolean cannot parse, such as "yes", give false, while "True" or "false" in
        /// any letter case parse normally.
        /// </summary>
        private bool ConvertToBool(object sv)
        {
            if (sv == null)
            {
                return false;
            }

            // A boxed bool unboxes through bool?, so the values a check box commits, and the
            // states stored for undo, return without going through string parsing.
            var nb = sv as bool?;
            if (nb != null)
            {
                return nb.Value;
            }

            if (sv as string == string.Empty)
            {
                return false;
            }

            // Only FormatException is caught here; other failures from Convert.ToBoolean reach the
            // caller.
            try
            {
                return Convert.ToBoolean(sv);
            }
            catch (FormatException)
            {
                return false;
            }
        }
        #endregion
        #region Autosizing

        /// <summary>Autosize columns; call on any thread</summary>
        /// <param name="token">Allows async cancel</param>
        /// <returns>Asynchronous task</returns>
        private async Task AutoSize(CancellationToken token)
        {
            // Sizes the header columns first and then the data columns, checking for cancellation
            // in between, and finally asks the grid to measure again. A grid with no rows and no
            // columns is skipped.
            var sw = Stopwatch.StartNew();
            var gridModel = AssociatedObject.Model;
            if (gridModel.RowCount == 0 && gridModel.ColumnCount == 0)
            {
                return;
            }

            // Header sizing also sets each row's height from the header cells, so the data pass
            // only needs to make rows taller.
            SizeHeaderColumn(gridModel);
            token.ThrowIfCancellationRequested();
            await SizeDataColumns(gridModel, token);
            AssociatedObject.InvalidateMeasure();
        }

        /// <summary>Async autosize implementation</summary>
        /// <param name="gridModel">Grid reference (might be null due to unload?)</param>
        /// <param name="token">Allows async cancel</param>
        /// <returns>Asynchronous task</returns>
        private async Task SizeDataColumns(GridModel gridModel, CancellationToken token)
        {
	        // Sets every data column to one shared width: the widest preferred width measured
	        // across all data columns. For example, if column 1 needs at most 40 and column 2 at
	        // most 65, both end up 65 wide.
	        var max = 0.0;
            var maxCol = gridModel.ColumnCount - 1;
            for (var j = HeaderColumnCount; j < gridModel.ColumnCount; ++j)
            {
                // The column's width is saved so that it can be put back after measuring.
                var width = gridModel.ColumnWidths[j];
                // Each column is measured at MaxDataColumnWidth.
                gridModel.ColumnWidths.SetRange(j, j, MaxDataColumnWidth);
                for (var i = 0; i < gridModel.RowCount; ++i)
                {
                    var size = GetPreferredCellSize(gridModel, i, j, 0);
                    // Rows only grow here, keeping the height set by the header pass or a taller
                    // data cell.
                    if (size.Height > gridModel.RowHeights[i])
                    {
                        gridModel.RowHeights[i] = size.Height;
                    }

                    if (size.Width > max)
                    {
                        max = size.Width;
                    }
                }

                // The saved width comes back before the cancellation check, so a cancelled pass
                // does not leave a column at the measuring width.
                gridModel.ColumnWidths.SetRange(j, j, width);
                token.ThrowIfCancellationRequested();
            }

            // With no data columns, maxCol is below HeaderColumnCount and no range is set.
            if (maxCol >= HeaderColumnCount)
            {
                gridModel.ColumnWidths.SetRange(HeaderColumnCount, maxCol, max);
            }
        }

        /// <summary>Autosize the row header column</summary>
        /// <param name="gridModel">Grid reference (might be null due to unload?)</param>
        private void SizeHeaderColumn(GridModel gridModel)
        {
            // Column 0 starts at the header limit. Each header column is then narrowed to its
            // widest cell only when that is smaller than the limit; a wider one keeps its current
            // width.
            gridModel.ColumnWidths[0] = MaxHeaderColumnWidth;
            for (var j = 0; j < HeaderColumnCount; ++j)
            {
                var max1 = 0.0;
                for (var i = 0; i < gridModel.RowCount; ++i)
                {
                    var size = GetPreferredCellSize(gridModel, i, j, 0);
                    if (size.Width > max1)
                    {
                        max1 = size.Width;
                    }

                    // Row heights are assigned outright here, not grown, so with several header
                    // columns each row ends with the height from the last one measured.
                    gridModel.RowHeights[i] = size.Height;
                }

                if (max1 < MaxHeaderColumnWidth)
                {
                    gridModel.ColumnWidths[j] = max1;
                }
            }
        }

        /// <summary>Computes preferred size of a grid cell</summary>
        /// <param name="m">Grid model</param>
        /// <param name="r">Row; zero based</param>
        /// <param name="c">Column; zero based</param>
        /// <param name="max">Maximum autosize column width</param>
        /// <returns>Cell data; null if no computation required</returns>
        private Tuple<Size, double> GetPreferredDataCellSize(GridModel m, int r, int c, double max)
        {
            // Measures one cell while skipping work where it can. Empty cells reuse one cached
            // size, and a numeric cell whose absolute value is below max returns null without
            // being measured. Otherwise the size is returned together with the cell's value, or
            // max when the cell holds no number.
            var style = m[r, c];

            // Saving a little space by cutting off empty cells at certain width and just using the size of first one.
            // Can veto trimming because style state varies with row (read-only versus data).
            var text = style.Text;
            // The empty-cell size is measured once and then reused for every empty cell until
            // emptySize is cleared; nothing in this class clears it.
            if (text == string.Empty)
            {
                if (emptySize == null)
                {
                    emptySize = GetPreferredCellSize(m, r, c, 0);
                }

                return Tuple.Create(emptySize.Value, max);
            }

            // Don't remeasure any cells whose values are much smaller than what we have
            var val = style.CellValue2 as double?;
            // CellValue2 holds the raw double set by SetActualValue. For example, with max at
            // 1000, a cell holding -250 returns null, while a cell holding 1500 is measured and
            // passes 1500 back.
            if (val != null && Math.Abs(val.Value) < max)
            {
                return null;
            }

            var size = GetPreferredCellSize(m, r, c, 0);

            return Tuple.Create(size, val ?? max);
        }

        /// <summary>Computes preferred size of a grid cell</summary>
        /// <param name="m">Grid model</param>
        /// <param name="r">Row; zero based</param>
        /// <param name="c">Column; zero based</param>
        /// <param name="bounds">Bouding rectangle</param>
        /// <returns>Preferred cell size</returns>
        private Size GetPreferredCellSize(GridModel m, int r, int c, GridQueryBounds bounds)
        {
            // The cell's own cell model works out the preferred size from its style, so text boxes
            // and check boxes are measured in their own way.
            var style = m[r, c];
            return style.CellModel.CalculatePreferredCellSize(r, c, style, bounds);
        }

        /// <summary>Output desired size of the specified element... Debug only</summary>
        /// <param name="parent">Visual parent</param>
        private void OutputDesiredSize(DependencyObject parent)
        {
            // Walks up the visual tree from the element, writing each type name and its
            // DesiredSize to an attached debugger.
            while (parent != null)
            {
                var sb = new StringBuilder(parent.GetType().Name);
                var fe = parent as UIElement;
                if (fe != null)
                {
                    sb.Append(' ').Append(fe.DesiredSize);
                }

                Debugger.Log(0, "NovusGrid", sb.ToString());
                parent = VisualTreeHelper.GetParent(parent);
            }
        }

        /// <summary>Invalidate the grid (e.g., after edit)</summary>
        private async void Update()
        {
            // Fire-and-forget wrapper around InvalidateGrid that uses the throttled autosize.
            await InvalidateGrid();
        }

        /// <summary>Invalidate all cells</summary>
        /// <param name="runSynchronously">True to await autosize</param>
        /// <returns>Asynchronous task</returns>
        private async Task InvalidateGrid(bool runSynchronously = false)
        {
            // Does nothing until a view model, a grid and a grid model are all present.
            if (ViewModel == null || AssociatedObject == null || AssociatedObject.Model == null)
            {
                return;
            }

            // The span covers every row and column, from (0,0) to (RowCount-1, ColumnCount-1), so
            // every cell is queried again.
            var seat = new CellSpanInfo(0, 0, AssociatedObject.Model.RowCount - 1, AssociatedObject.Model.ColumnCount - 1);
            AssociatedObject.Model.InvalidateCell(seat);
            AdjustSelectedRanges();

            // The first load awaits the autosize so that AutoSizing completes only after sizing.
            // Other callers go through the 100 ms throttle.
            if (runSynchronously)
            {
                await StartAutoSize();
            }
            else
            {
                ScheduleAutoSize();
            }
        }

        /// <summary>
        /// Only puts a request into the throttle. The autosize runs on the dispatcher after 100 ms
        /// with no further requests.
        /// </summary>
        private void ScheduleAutoSize()
        {
            _autoSize.OnNext(0);
        }

        /// <summary>Task that completes after initial autosize</summary>
        public Task AutoSizing => initialSizing.Task;

        /// <summary>
        /// Cancels any pass still running and starts a new one with a fresh token. The cancelled
        /// pass stops at its next ThrowIfCancellationRequested call with
        /// OperationCanceledException.
        /// </summary>
        private async Task StartAutoSize()
        {
            if (autoSizeCancel != null)
            {
                autoSizeCancel.Cancel();
            }

            autoSizeCancel = new CancellationTokenSource();
            await AutoSize(autoSizeCancel.Token);
        }

        /// <summary>Make sure selected cell(s) are still within viewable rows and columns after physical change</summary>
        /// <remarks>Not sure whether this is a bug with the grid control, or my lack of understanding</remarks>
        private void AdjustSelectedRanges()
        {
            if (AssociatedObject == null || AssociatedObject.Model == null)
            {
                return;
            }

            // Removes any selected range that reaches a row or column the grid no longer has. For
            // example, after shrinking to 10 rows, a range ending at row 12 is dropped, while
            // ranges inside the grid stay.
            var gridModel = AssociatedObject.Model;
            var rc = gridModel.RowCount;
            var cc = gridModel.ColumnCount;
            // Runs from the last index down, so RemoveAt does not shift ranges that have not been
            // checked yet.
            for (var ri = gridModel.SelectedRanges.Count - 1; ri >= 0; --ri)
            {
                var selected = gridModel.SelectedRanges[ri];
                if (selected.Left >= cc || selected.Right >= cc || selected.Top >= rc || selected.Bottom >= rc)
                {
                    gridModel.SelectedRanges.RemoveAt(ri);
                }
            }
        }
        #endregion
        #region Clean up

        /// <summary>
        /// Removes the model event handlers and every command binding, including the undo, redo and
        /// cell-note bindings added in OnAttached and BindCommands.
        /// </summary>
        protected override void OnDetaching()
        {
            AssociatedObject.Model.QueryCellInfo -= Model_QueryCellInfo;
            AssociatedObject.Model.CommittedCellInfo -= Model_CommittedCellInfo;
            AssociatedObject.Model.SelectionChanged -= Model_SelectionChanged;
            AssociatedObject.Model.QueryContextMenuInfo -= Model_QueryContextMenuInfo;
            AssociatedObject.CommandBindings.Clear();
        }
        #endregion
        #region Undo/Redo

        /// <summary>
        /// Marked handled, so the grid's own undo handling does not decide whether the command is
        /// enabled.
        /// </summary>
        private void UndoCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = undoHistory.CanUndo;
            e.Handled = true;
        }

        /// <summary>
        /// Reverts the latest recorded action by writing each change's old value back through
        /// UpdateCell. An old value marked empty is written as an empty string, which becomes NaN,
        /// empty text or false depending on the cell type.
        /// </summary>
        private void Undo(object sender, ExecutedRoutedEventArgs e)
        {
            BeginUpdate();
            try
            {
                var undoState = new AriusGridUndoState();
                // A null result means there is nothing to undo. The return still passes through
                // finally, so the open update is closed.
                var latest = undoHistory.Undo();
                if (latest == null)
                {
                    return;
                }

                // UpdateCell needs an undo state to fill; the one made here is not added to the
                // history, so replaying does not create a new undo entry.
                foreach (var change in latest.Changes)
                {
                    UpdateCell(change.Point.Row, change.Point.Column, change.FromEmpty ? string.Empty : change.FromState, undoState);
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Marked handled, so redo availability comes only from this undo history.
        /// </summary>
        private void RedoCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = undoHistory.CanRedo;
            e.Handled = true;
        }

        /// <summary>
        /// Applies the latest undone action again by writing each change's new value, with the same
        /// empty handling as Undo.
        /// </summary>
        private void Redo(object sender, ExecutedRoutedEventArgs e)
        {
            BeginUpdate();
            try
            {
                var undoState = new AriusGridUndoState();
                var latest = undoHistory.Redo();
                if (latest == null)
                {
                    return;
                }

                // Values recorded by the update helpers are raw doubles, bools or strings, and
                // UpdateCell converts them again for the cell's current type.
                foreach (var change in latest.Changes)
                {
                    UpdateCell(change.Point.Row, change.Point.Column, change.ToEmpty ? string.Empty : change.ToState, undoState);
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Records a number change and writes it. A missing new value is written as NaN and
        /// recorded as ToEmpty; a NaN previous value is recorded as FromEmpty.
        /// </summary>
        private void UpdateInputCell(CellPoint globalPoint, double prevValue, double? val, AriusGridUndoState undoState)
        {
            var change = new CellChange { Point = globalPoint };
            // NaN is how an empty number cell is stored, so it is recorded as empty instead of as
            // a value.
            if (!double.IsNaN(prevValue))
            {
                change.FromState = prevValue;
            }
            else
            {
                change.FromEmpty = true;
            }

            // For example, pasting "abc" over 5 gives val null, so the change holds FromState 5
            // and ToEmpty, and NaN is written.
            if (val != null)
            {
                change.ToState = val.Value;
                ViewModel.UpdateValue(globalPoint.Row, globalPoint.Column, val.Value);
            }
            else
            {
                change.ToEmpty = true;
                ViewModel.UpdateValue(globalPoint.Row, globalPoint.Column, double.NaN);
            }

            undoState.Add(change);
        }

        /// <summary>
        /// One cell's before-and-after state. When an Empty flag is set, the matching State value
        /// is left unset and Undo or Redo writes an empty string instead.
        /// </summary>
        private class CellChange
        {
            public CellPoint Point { get; set; }

            public bool FromEmpty { get; set; }

            public object FromState { get; set; }

            public bool ToEmpty { get; set; }

            public object ToState { get; set; }
        }

        /// <summary>
        /// Check box changes store both states as bools and never use the empty flags. oval always
        /// equals val, because ConvertToBool returns a bool argument unchanged.
        /// </summary>
        private void UpdateBooleanCell(CellPoint globalPoint, bool prevValue, bool val, AriusGridUndoState undoState)
        {
            var oval = ConvertToBool(val);
            undoState.Add(new CellChange { Point = globalPoint, FromState = prevValue, ToState = oval });
            ViewModel.UpdateValue(globalPoint.Row, globalPoint.Column, val);
        }

        /// <summary>
        /// All cell changes from one user action; Undo and Redo replay the whole list in the order
        /// it was recorded.
        /// </summary>
        private class AriusGridUndoState : IUndoState
        {
            public bool HasChanges => changes.Count > 0;

            public IEnumerable<CellChange> Changes => changes;

            public void Add(CellChange cellChange)
            {
                changes.Add(cellChange);
            }

            private readonly List<CellChange> changes = new List<CellChange>();
        }
        #endregion
        #region Value retrieval helpers

        /// <summary>
        /// Parses user or clipboard text into a number. Null gives null. A converter, if one is
        /// given, does the conversion instead. Otherwise plain numbers parse in the current
        /// culture, and percent text is divided by 100, so "12.5" gives 12.5, "15%" gives 0.15 and
        /// "n/a" gives null.
        /// </summary>
        private double? GetDoubleValue(object val, IValueConverter converter)
        {
            if (val == null)
            {
                return null;
            }

            // A converter is never passed in this class; UpdateCell always passes null.
            if (converter != null)
            {
                return (double)converter.ConvertBack(val, typeof(double), null, CultureInfo.CurrentCulture);
            }

            // If the text is a raw numeric, just parse and return that. If it represents a percentage, parse that.
            // Anything else does not return a value.
            var text = val.ToString();
            double d;
            // NumberStyles.Any covers signs, thousands separators, currency symbols and exponents,
            // but not the percent sign, which is why the second attempt below exists.
            if (double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out d))
            {
                return d;
            }

            // Removing the symbol lets percent text parse on the retry. For example, "15 %"
            // becomes "15", which parses to 15 and then becomes 0.15.
            text = RemovePercent(text);
            if (text != null && double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out d))
            {
                return d / 100;
            }

            return null;
        }

        /// <summary>
        /// Removes the first current-culture percent symbol together with the spaces on either side
        /// of it. Text without the symbol gives null, and any exception also gives null.
        /// </summary>
        private string RemovePercent(string val)
        {
            try
            {
                var symbol = CultureInfo.CurrentCulture.NumberFormat.PercentSymbol;
                var pos = val.IndexOf(symbol);
                if (pos < 0)
                {
                    return null;
                }

                // For example, "  1 5 %" keeps the text before the symbol with its trailing space
                // trimmed, "  1 5", and adds whatever follows the symbol.
                var s1 = val.Substring(0, pos).TrimEnd();
                var s2 = val.Substring(pos + symbol.Length).TrimStart();
                return s1 + s2;
            }
            catch
            {
                return null;
            }
        }
        #endregion
        #region Interface implementations


		/// <summary>
		/// Stored boxed in a style's Tag to carry the real read-only flag for number cells, whose
		/// Style.ReadOnly stays false.
		/// </summary>
		private struct StyleTagInfo
		{
			public bool ReadOnly { get; set; }
		}

		private enum DataSourceType
		{
			None,               // Unset
			ViewModel,          // Supplied by ViewModel property
			PropertyObject      // Supplied by EditModel property
		}

		#region ISmartCellManager Members

		/// <summary>Determines next appropriate key</summary>
		/// <param name="key">Nominal key; might not apply</param>
		/// <param name="index">Starting point</param>
		/// <returns>True if new cell found</returns>
		public bool GetNextAppropriateCellIndex(Key key, ref RowColumnIndex index)
		{
			// Asks the view model for the next writable cell from the given position. The flag is
			// true only for Return. When none is found, the index is left unchanged and false is
			// returned.
			var pos = new CellPosition {Row = index.RowIndex, Column = index.ColumnIndex};
			if (ViewModel.GetNextWritable(ref pos, key == Key.Return))
			{
				index.RowIndex = pos.Row;
				index.ColumnIndex = pos.Column;
				return true;
			}

			return false;
		}

		/// <summary>Sets the actual style value; since unboxing below took some time</summary>
		/// <param name="style">Grid style</param>
		/// <param name="value">Value to set</param>
		public void SetActualValue(GridStyleInfo style, object value)
		{
			// CellValue2 holds the raw double alongside the formatted text in Style.Text, so edit
			// text, commit comparison and size measurement can use the number itself.
			style.CellValue2 = value;
		}

		/// <summary>Gets the actual style value; since boxing above gave us some speed</summary>
		/// <param name="style">Grid style</param>
		/// <returns></returns>
		public object GetActualValue(GridStyleInfo style)
		{
			return style.CellValue2;
		}

		/// <summary>Sets the actual readonly bit in the Tag</summary>
		/// <param name="style">Grid style</param>
		/// <param name="readOnly">True to mark read-only, false for data entry</param>
		public void SetActualReadonly(GridStyleInfo style, bool readOnly)
		{
			// StyleTagInfo is a struct, so the Tag is unboxed into a copy, changed and then stored
			// back. Changing the copy alone would leave the Tag as it was. A null Tag starts from
			// the default, which is not read-only.
			var tag = (StyleTagInfo)(style.Tag ?? new StyleTagInfo());
			tag.ReadOnly = readOnly;
			style.Tag = tag;
		}

		/// <summary>Gets whether cell is truly readonly</summary>
		/// <param name="style">Grid style</param>
		/// <returns></returns>
		/// <remarks>
		/// Table view needs to know if the cell is allowed to change values or not because it might
		/// turn around and try to clear it out.
		/// </remarks>
		public bool GetActualReadonly(GridStyleInfo style)
		{
			// A null Tag reads as not read-only.
			var tag = (StyleTagInfo)(style.Tag ?? new StyleTagInfo());
			return tag.ReadOnly;
		}

		/// <summary>Retrieves a value from the grid for text editing</summary>
		/// <param name="style">Cell style</param>
		/// <returns>Value as string</returns>
		public string GetValueForEditing(GridStyleInfo style)
		{
			// Builds the text shown when a cell enters edit mode. A NaN number gives an empty box,
			// and every other value is converted to a string with the current culture.
			var val = GetActualValue(style);
			if (val is double && double.IsNaN((double)val))
			{
				return string.Empty;
			}

			// The comparison in Model_CommittedCellInfo depends on this text, so a commit equal to
			// it writes nothing.
			return (string)ValueConvert.ChangeType(val, typeof(string), CultureInfo.CurrentCulture);
		}

		/// <summary>Parent window of grid (assuming it's loaded)</summary>
		/// <returns>Window reference (might be null)</returns>
		public Window GetHostWindow()
		{
			// Returns the nearest Window above the grid in the tree; a grid that is not in a
			// window gives null.
			return AssociatedObject.FindAncestor<Window>();
		}
		#endregion
        #region Context Menu
        /// <summary>
        /// The right-click menu of a cell: the grid commands its view binds (Set/Remove as Default
        /// and Copy Value to Manual Selected in the method view, Show Formula in every view) and
        /// the cell note commands, each offered only where it can run on the selection. The
        /// top-left header cell gets no menu.
        /// </summary>
        private void Model_QueryContextMenuInfo(object sender, GridQueryContextMenuInfoEventArgs e)
        {
            // The top-left corner, where header rows and header columns cross, gets no menu and
            // the grid's own handling is left alone.
            if (e.Cell.RowIndex < HeaderRowCount && e.Cell.ColumnIndex < HeaderColumnCount) return;

            var menu = new ContextMenu();
            foreach (var command in new[] { ViewCommands.SetAsDefault, ViewCommands.RemoveAsDefault, ViewCommands.CopyValueToManualSelected, ViewCommands.ShowFormula,
                                            Solrotec.LossReserving.UI.ViewModel.Commands.TableCommands.EditCellNote, Solrotec.LossReserving.UI.ViewModel.Commands.TableCommands.DeleteCellNote })
            {
                // Each command is checked against the grid as its target. For the cell-note
                // commands this runs the CanExecute handlers bound in BindCommands on the current
                // selection.
                if (command.CanExecute(null, AssociatedObject))
                {
                    menu.Items.Add(new MenuItem { Header = command.Text, Command = command, CommandTarget = AssociatedObject });
                }
            }
            // When no command applies, the event is left unhandled and no menu opens.
            if (menu.Items.Count == 0) return;

            e.Handled = true;
            menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
            menu.PlacementTarget = AssociatedObject;
            menu.IsOpen = true;
        }
        #endregion
        #region Cell Note commands

        /// <summary>
        /// Passes the selected cells, materialized as a list, to the view model's command. Handled
        /// is left false here, while the delete check below sets it true.
        /// </summary>
        private void CanExecuteAddCelNote(object sender, CanExecuteRoutedEventArgs canExecuteRoutedEventArgs)
        {
            var cells = AssociatedObject.EnumerateSelectedCells(false).ToList();
            canExecuteRoutedEventArgs.CanExecute = ViewModel.EditCellNoteCommand.CanExecute(cells);
            canExecuteRoutedEventArgs.Handled = false;
        }

        /// <summary>
        /// Uses the selection at the moment of execution, which can differ from the one checked in
        /// CanExecute.
        /// </summary>
        private void AddCellNote()
        {
            var cells = AssociatedObject.EnumerateSelectedCells(false).ToList();
            ViewModel.EditCellNoteCommand.Execute(cells);
        }

        /// <summary>
        /// Same selection snapshot as the add check, but asks the view model's delete command.
        /// </summary>
        private void CanExecuteDeleteCellNote(object sender, CanExecuteRoutedEventArgs canExecuteRoutedEventArgs)
        {
            var cells = AssociatedObject.EnumerateSelectedCells(false).ToList();
            canExecuteRoutedEventArgs.CanExecute = ViewModel.DeleteCellNoteCommand.CanExecute(cells);
            canExecuteRoutedEventArgs.Handled = true;
        }

        /// <summary>
        /// The view model's command decides what to do for each selected cell.
        /// </summary>
        private void DeleteCellNote()
        {
            var cells = AssociatedObject.EnumerateSelectedCells(false).ToList();
            ViewModel.DeleteCellNoteCommand.Execute(cells);
        }
        #endregion
        #endregion
        #region Inner classes and enumerations
        /// <summary>Custom IGridCopyPaste implementation</summary>
        public class GridCopyPaste : IGridCopyPaste
        {
            /// <summary>
            /// The owning behavior supplies the export, update, batch and undo helpers, so
            /// clipboard edits go through the same paths as keyboard edits.
            /// </summary>
            private readonly AriusModelGridBehavior _owner;

            #region Constructor
            public GridCopyPaste(AriusModelGridBehavior owner)
            {
                _owner = owner;
            }
            #endregion
            #region IGridCopyPaste members

            /// <summary>
            /// Copy passes clear as false, so nothing is written and the fresh undo state stays
            /// empty and is discarded.
            /// </summary>
            public void Copy(GridCellData gridCellData, GridRangeInfoList rangeList)
            {
                InternalCopyCut(gridCellData, rangeList, false, new AriusGridUndoState());
            }

            /// <summary>
            /// Writes one rectangular cell range to the clipboard as tab-separated text with one
            /// line per row. Selections with more than one range, or ranges that are not cell
            /// ranges, show a message and leave the clipboard unchanged.
            /// </summary>
            private void InternalCopyCut(GridCellData gridCellData, GridRangeInfoList rangeList, bool isCut, AriusGridUndoState undoState)
            {
                if (rangeList.Count != 1)
                {
                    MessageBox.Show("This command is not supported for multiple selections");
                    return;
                }

                var range = rangeList[0];
                if (!range.IsCells)
                {
                    MessageBox.Show("Only cell ranges are supported");
                    return;
                }

                // Rows run from top to bottom and cells from left to right, so the text matches
                // GetSourceRange and Paste.
                var sb = new StringBuilder();
                for (var i = range.Top; i <= range.Bottom; ++i)
                {
                    for (var j = range.Left; j <= range.Right; ++j)
                    {
                        // Each cell is followed by a tab, or by a newline after the last column.
                        // For example, a 2 by 2 range builds "a\tb\nc\td\n".
                        sb.Append(CellCopyCut(i, j, isCut, undoState)).Append(j == range.Right ? '\n' : '\t');
                    }
                }

                // The last character, always a newline, is removed before the text goes on the
                // clipboard, so the 2 by 2 example becomes "a\tb\nc\td".
                if (sb.Length > 0)
                {
                    Clipboard.SetDataObject(sb.ToString(0, sb.Length - 1));
                }
            }

            private string CellCopyCut(int row, int column, bool isCut, AriusGridUndoState undoState)
            {
                return _owner.GetExportValue(row, column, isCut, undoState);
            }

            /// <summary>
            /// Cut exports each cell and then clears it, all in one update batch. The undo state is
            /// added after the batch closes, and it is added even when the cut stops on an
            /// unsupported selection or an error.
            /// </summary>
            public void Cut(GridCellData gridCellData, GridRangeInfoList rangeList)
            {
                _owner.BeginUpdate();
                var undoState = new AriusGridUndoState();
                try
                {
                    InternalCopyCut(gridCellData, rangeList, true, undoState);
                }
                finally
                {
                    _owner.EndUpdate();
                    _owner.AddUndoState(undoState);
                }
            }

            /// <summary>
            /// Pastes clipboard text starting at the first cell of the first selected range. The
            /// range grows to at least the clipboard's size, and the text repeats across and down
            /// until the whole range is filled. It always returns null; errors are logged, reported
            /// in a message box and swallowed.
            /// </summary>
            public DataObject Paste(GridRangeInfoList rangeList)
            {
                var undoState = new AriusGridUndoState();
                _owner.BeginUpdate();
                try
                {
                    // The starting values are overwritten by GetFirstCell before they are used.
                    var i = 1;
                    var j = 1;
                    GridRangeInfo rii = null;
                    if (rangeList.Count >= 1)
                    {
                        rii = rangeList[0];
                    }

                    if (rii == null)
                    {
                        return null;
                    }

                    rii.GetFirstCell(out i, out j);
                    var text = Clipboard.GetText();
                    if (string.IsNullOrEmpty(text))
                    {
                        return null;
                    }

                    // The union lets a single selected cell grow to the clipboard block. For
                    // example, a selection at (5,2) and 2 by 3 text give rows 5 to 6 and columns 2
                    // to 4, while a larger selection stays as it is.
                    rii = GridRangeInfo.UnionRange(rii, GetSourceRange(i, j, text));
                    // The text is read again from its first line each time it runs out, so a range
                    // taller than the text is filled by repeating the rows.
                    while (true)
                    {
                        using (var rdr = new StringReader(text))
                        {
                            var line = string.Empty;
                            while ((line = rdr.ReadLine()) != null)
                            {
                                var parts = line.Split('\t');
                                var rowChanged = false;
                                // A line is repeated until the range moves to another row, so a
                                // range wider than the line repeats its fields. Fields past the
                                // right edge of the range are dropped, because the break leaves
                                // the rest of the line unused.
                                while (!rowChanged)
                                {
                                    foreach (var s in parts)
                                    {
                                        _owner.UpdateCell(i, j, s, undoState);
                                        var current = i;
                                        // Reaching the end of the range is the only way out of the
                                        // loops; the return still passes through finally, so the
                                        // batch is closed and the undo state recorded.
                                        if (!rii.GetNextCell(ref i, ref j))
                                        {
                                            return null;
                                        }

                                        if (i != current)
                                        {
                                            rowChanged = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception x)
                {
                    // The error is logged with its full details, then a message box shows the
                    // message; the cells pasted before the failure stay and can be undone.
                    ErrorHandler.Log(x.ToString(), "Paste");
                    ErrorHandler.Report("Error while pasting data into the grid: " + x.Message, null, ErrorHandler.ReportType.MessageBox, "Error");
                    return null;
                }
                finally
                {
                    _owner.EndUpdate();
                    _owner.AddUndoState(undoState);
                }
            }
            #endregion
        }
        #endregion
    }
}
