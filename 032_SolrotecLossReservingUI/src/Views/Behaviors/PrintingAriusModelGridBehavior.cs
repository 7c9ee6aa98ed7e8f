/*
 * Shows an ITableViewModel in a Syncfusion GridControl and packs the result into a descriptor for
 * printing. The grid keeps no data of its own. Model_QueryCellInfo reads CellData from the view
 * model for each cell the grid asks about and turns its value type, highlight, read-only and
 * excluded flags into a style. Commits, Delete or Backspace clears, and undo or redo all go
 * through UpdateCell. UpdateCell writes to the view model and records CellChange entries in one
 * shared undo history, with BeginUpdate and EndUpdate around each batch. Setting ViewModel resizes
 * the grid model, invalidates every cell and autosizes rows and columns.
 * InitializeAriusGridDescriptor then copies sizes, text, colours, borders, margins and the flags
 * that the cell queries set into an AriusGridDescriptor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Windows.Interactivity;
using System.Globalization;

using Prirebex.ViewModel;

using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Solrotec.LossReserving.UI.Views.GridSupport;

using Syncfusion.Windows.ComponentModel;
using Syncfusion.Windows.Controls.Cells;
using Syncfusion.Windows.Controls.Grid;

using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;


namespace Solrotec.LossReserving.UI.Views.Behaviors
{
  /// <summary>
  /// Implements ISmartCellManager so the TextBoxCellModel registered in OnAttached can call back
  /// into this behavior for raw values, read-only tags, the next writable cell and the host window.
  /// </summary>
  public class PrintingAriusModelGridBehavior : Behavior<GridControl>, ISmartCellManager
  {
    private static readonly char[] invalidChars = {'\t', '\n', '\r'};

    /// <summary>
    /// Colour ramp built once in the static constructor; GetColor indexes it with
    /// CellData.BackgroundIndex and clamps indexes that fall outside it.
    /// </summary>
    private static readonly Color[] gradient;
    /// <summary>
    /// Set when Model_QueryCellInfo draws the black line under row 0; only ever set to true here,
    /// so once set it stays set and is copied into every later descriptor.
    /// </summary>
    private bool _hasLineUnderRow0;
    /// <summary>
    /// Set together with _totalRowIndex when a last row whose first cell contains "Total" gets its
    /// extra top margin.
    /// </summary>
    private bool _hasMarginOverTotalRow;
    private static readonly Pen BlackPen;

    /// <summary>
    /// Index of the detected total row; stays 0 until such a row is queried.
    /// </summary>
    private int _totalRowIndex;

    private static readonly Color ExhibitDataBackgroundColor = (Color)ColorConverter.ConvertFromString("#EEECE1");
    private static readonly Color HayneMleResidualDataBackgroundColor = (Color)ColorConverter.ConvertFromString("#666666");
    /// <summary>
    /// Shared border sets that UpdateReferenceStyle assigns for green and blue highlights.
    /// </summary>
    protected static readonly CellBordersInfo GreenPenCellBordersInfo = new CellBordersInfo { All = new Pen(Brushes.Green, 0.5) };
    protected static readonly CellBordersInfo BluePenCellBordersInfo = new CellBordersInfo { All = new Pen(Brushes.Blue, 0.5) };
    /// <summary>
    /// The three purple pieces make a run of cells look like one outlined box: the first has a left
    /// edge, the middle only top and bottom, the last a right edge.
    /// </summary>
    private static CellBordersInfo PurpleBorderFirstCell;
    private static CellBordersInfo PurpleBorderMiddleCell;
    private static CellBordersInfo PurpleBorderLastCell;
    private bool _selectionInitialized;
    private IDisposable dispSettingsSubscription;
    private ProjectSettings projectSettings;

    private DataSourceType _dataSourceType;

    private readonly SolidColorBrush _redForegroundBrush = Brushes.Red;

    public static readonly DependencyProperty ShowAllColumnsProperty = DependencyProperty.Register("ShowAllColumns", typeof(bool), typeof(PrintingAriusModelGridBehavior), new PropertyMetadata(false));
    /// <summary>
    /// Changing ViewModel runs OnViewModelChanged, which resizes the grid model to the new table
    /// and starts a rebuild.
    /// </summary>
    public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(ITableViewModel), typeof(PrintingAriusModelGridBehavior), new PropertyMetadata(null, OnViewModelChanged));
    /// <summary>
    /// Holds -1 unless the selection covers exactly one grid column, as worked out in
    /// Model_SelectionChanged.
    /// </summary>
    public static readonly DependencyProperty SelectedColumnProperty = DependencyProperty.Register("SelectedColumn", typeof(int), typeof(PrintingAriusModelGridBehavior), new PropertyMetadata(-1));
    public static readonly DependencyProperty ReadOnlyBackgroundProperty = DependencyProperty.Register("ReadOnlyBackground", typeof(SolidColorBrush), typeof(PrintingAriusModelGridBehavior), new PropertyMetadata(null));
    public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.Register("HeaderBackground", typeof(SolidColorBrush), typeof(PrintingAriusModelGridBehavior), new PropertyMetadata(null));
    /// <summary>
    /// Header counts are pushed into the grid model on change and in OnAttached; IsHeaderCell and
    /// both sizing methods also read them.
    /// </summary>
    public static readonly DependencyProperty HeaderRowCountProperty = DependencyProperty.Register("HeaderRowCount", typeof(int), typeof(PrintingAriusModelGridBehavior), new PropertyMetadata(1, OnHeaderRowCountChanged));
    public static readonly DependencyProperty HeaderColumnCountProperty = DependencyProperty.Register("HeaderColumnCount", typeof(int), typeof(PrintingAriusModelGridBehavior), new PropertyMetadata(1, OnHeaderColumnCountChanged));
    /// <summary>
    /// Width caps used while measuring: data columns are set to this width while their cells are
    /// measured, and header columns shrink only when their content is narrower than
    /// MaxHeaderColumnWidth.
    /// </summary>
    public static readonly DependencyProperty MaxDataColumnWidthProperty = DependencyProperty.Register("MaxDataColumnWidth", typeof(double), typeof(PrintingAriusModelGridBehavior), new PropertyMetadata(100.0));
    public static readonly DependencyProperty MaxHeaderColumnWidthProperty = DependencyProperty.Register("MaxHeaderColumnWidth", typeof(double), typeof(PrintingAriusModelGridBehavior), new PropertyMetadata(200.0));

    /// <summary>
    /// Builds the shared purple border pieces, the black pen and the background gradient once, for
    /// all instances.
    /// </summary>
    static PrintingAriusModelGridBehavior()
    {
      Pen purplePen = new Pen(Brushes.Purple, 1.0);
      PurpleBorderFirstCell = new CellBordersInfo { Left = purplePen, Top = purplePen, Bottom = purplePen };
      PurpleBorderMiddleCell = new CellBordersInfo { Top = purplePen, Bottom = purplePen };
      PurpleBorderLastCell = new CellBordersInfo { Right = purplePen, Top = purplePen, Bottom = purplePen };
      // Three colour stops, green to yellow to red; the resulting array is read only through
      // GetColor.
      gradient = GradientBuilder.Build(Color.FromRgb(99, 190, 123), Color.FromRgb(255, 235, 132), Color.FromRgb(255, 105, 107), 255).ToArray();
      BlackPen = new Pen(Brushes.Black, 1.0);
    }

    /// <summary>
    /// Project settings are read once and used later for the exposure-period row limit and the
    /// red-negatives option. The timer delays EndUpdate by 500 ms after an edit completes, so edits
    /// that follow each other quickly stay inside one BeginUpdate/EndUpdate pair.
    /// </summary>
    public PrintingAriusModelGridBehavior()
    {
      projectSettings = ObjectManager.Instance.ProjectSettings;
      dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
      dispatcherTimer.Tick += dispatcherTimer_Tick;
    }

    private static void OnViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((PrintingAriusModelGridBehavior) d).OnViewModelChanged(e);
    }

    /// <summary>
    /// Does nothing until the behavior is attached to a grid that has a model. It then drops any
    /// display-settings subscription, sizes the grid model to the table, and starts invalidation
    /// and autosizing. The task is kept in AutoSizing so callers can await the layout.
    /// </summary>
    private void OnViewModelChanged(DependencyPropertyChangedEventArgs e)
    {
      if (AssociatedObject == null || AssociatedObject.Model == null)
        return;
      if (dispSettingsSubscription != null)
      {
        dispSettingsSubscription.Dispose();
        dispSettingsSubscription = null;
      }
      ITableViewModel viewModel = ViewModel;
      if (viewModel != null)
      {
        AssociatedObject.Model.RowCount = viewModel.RowCount;
        AssociatedObject.Model.ColumnCount = viewModel.ColumnCount;
      }
      else
      {
        // A 1x1 grid is left when the view model is cleared; Model_QueryCellInfo returns early for
        // it because ViewModel is null.
        AssociatedObject.Model.RowCount = 1;
        AssociatedObject.Model.ColumnCount = 1;
      }
      // InvalidateGrid returns at once when ViewModel is null, so AutoSizing is then an already
      // completed task.
      AutoSizing = InvalidateGrid();
    }

    /// <summary>
    /// Repaints the header row and header column, then starts a new autosize pass, which cancels
    /// any pass still running.
    /// </summary>
    private void OnDisplaySettingsChanged(EventPattern<PropertyChangedEventArgs> evt)
    {
      AssociatedObject.Model.InvalidateCell(GridRangeInfo.Row(0));
      AssociatedObject.Model.InvalidateCell(GridRangeInfo.Col(0));
      ScheduleAutoSize();
    }

    private void OnDataChanged(CellRegion cr)
    {
    }

    public ITableViewModel ViewModel
    {
      get { return (ITableViewModel)GetValue(ViewModelProperty); }
      set { SetValue(ViewModelProperty, value); }
    }

    public bool ShowAllColumns
    {
      get { return (bool)GetValue(ShowAllColumnsProperty); }
      set { SetValue(ShowAllColumnsProperty, value); }
    }

    public int SelectedColumn
    {
      get { return (int) GetValue(SelectedColumnProperty); }
      set { SetValue(SelectedColumnProperty, value); }
    }

    /// <summary>
    /// Only ShowAllColumns needs handling here; the other properties react through their own
    /// metadata callbacks.
    /// </summary>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);
      if (e.Property == ShowAllColumnsProperty)
      {
        UpdateHiddenState();
      }
    }

    public SolidColorBrush ReadOnlyBackground
    {
      get { return (SolidColorBrush)GetValue(ReadOnlyBackgroundProperty); }
      set { SetValue(ReadOnlyBackgroundProperty, value); }
    }

    public SolidColorBrush HeaderBackground
    {
      get { return (SolidColorBrush)GetValue(HeaderBackgroundProperty); }
      set { SetValue(HeaderBackgroundProperty, value); }
    }

    private static void OnHeaderRowCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((PrintingAriusModelGridBehavior) d).HeaderCountChanged();
    }

    public int HeaderRowCount
    {
      get { return (int)GetValue(HeaderRowCountProperty); }
      set { SetValue(HeaderRowCountProperty, value); }
    }

    private static void OnHeaderColumnCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((PrintingAriusModelGridBehavior)d).HeaderCountChanged();
    }

    public int HeaderColumnCount
    {
      get { return (int)GetValue(HeaderColumnCountProperty); }
      set { SetValue(HeaderColumnCountProperty, value); }
    }

    /// <summary>
    /// Moves the current cell to column 1 of the row that FindEditableRow returns. The move goes
    /// through the dispatcher, so it runs after the current call has returned.
    /// </summary>
    private void InitializeSelection()
    {
      CellPoint empty;
      empty = new CellPoint();
      empty = FindEditableRow(empty);
      int rowIndex = empty.Row;
      Solrotec.LossReserving.UI.Common.DispatcherExtension.BeginInvoke(Dispatcher, () => AssociatedObject.CurrentCell.MoveTo(rowIndex, 1));
      _selectionInitialized = true;
    }

    public double MaxDataColumnWidth
    {
      get { return (double)GetValue(MaxDataColumnWidthProperty); }
      set { SetValue(MaxDataColumnWidthProperty, value); }
    }

    public double MaxHeaderColumnWidth
    {
      get { return (double)GetValue(MaxHeaderColumnWidthProperty); }
      set { SetValue(MaxHeaderColumnWidthProperty, value); }
    }

    /// <summary>
    /// Sets the grid up to pull every cell's style from Model_QueryCellInfo and to push commits
    /// through Model_CommittedCellInfo. A cell enters edit mode only on double click, and Enter
    /// moves to the next cell.
    /// </summary>
    protected override void OnAttached()
    {
      AssociatedObject.AutoScroller.Enabled = false;
      AssociatedObject.Model.HeaderRows = HeaderRowCount;
      AssociatedObject.Model.HeaderColumns = HeaderColumnCount;
      // An empty border set on the table style means cells get borders only from the highlight and
      // row-0 rules in Model_QueryCellInfo.
      AssociatedObject.Model.TableStyle.Borders = new CellBordersInfo();
      // Default text padding for all cells; each cell's margins are later copied into the
      // descriptor.
      AssociatedObject.Model.TableStyle.TextMargins = new CellMarginsInfo(2.0, 0.0, 4.0, 0.0);
      AssociatedObject.Model.QueryCellInfo += Model_QueryCellInfo;
      AssociatedObject.Model.CommittedCellInfo += Model_CommittedCellInfo;
      AssociatedObject.Model.Options.ActivateCurrentCellBehavior = GridCellActivateAction.DblClickOnCell;
      AssociatedObject.Model.Options.EnterKeyBehaviour = EnterKeyBehaviour.MoveToNextCell;
      AssociatedObject.Model.Options.ExcelLikeSelectionFrame = true;
      AssociatedObject.Model.EnableContextMenu = true;
      AssociatedObject.Model.Options.ColumnSizer = GridControlLengthUnitType.AutoWithLastColumnFill;
      // Registers the "TextBox" cell type that UpdateReadWriteStyle assigns to writable cells; the
      // model gets this behavior as its ISmartCellManager.
      AssociatedObject.Model.CellModels.Add("TextBox", new TextBoxCellModel(this));
      AssociatedObject.KeyDown += GridKeyDown;
      AssociatedObject.Loaded += AssociatedObject_Loaded;
      AssociatedObject.Unloaded += AssociatedObject_Unloaded;

      AssociatedObject.Model.SelectionChanged += Model_SelectionChanged;

      AssociatedObject.CurrentCellStartEditing += AssociatedObject_CurrentCellStartEditing;
      AssociatedObject.CurrentCellEditingComplete += AssociatedObject_CurrentCellEditingComplete;

      // Undo and Redo are bound on the grid itself, so they reach this behavior only while the
      // grid or one of its children has focus.
      AssociatedObject.CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, Undo, UndoCanExecute));
      AssociatedObject.CommandBindings.Add(new CommandBinding(ApplicationCommands.Redo, Redo, RedoCanExecute));

      InvalidateGrid();
    }

    /// <summary>
    /// Runs when editing starts. Stopping the timer cancels a pending EndUpdate, and BeginUpdate is
    /// called only for the first edit of a burst. Example: three cells edited 200 ms apart give one
    /// BeginUpdate and one EndUpdate, 500 ms after the last edit completes.
    /// </summary>
    private void PrepareToThrottle()
    {
      dispatcherTimer.Stop();
      if (!isEditing)
      {
        isEditing = true;
        BeginUpdate();
      }
    }

    private void ThrottleUpdates()
    {
      dispatcherTimer.Start();
    }

    /// <summary>
    /// Fires only when no new edit has started within 500 ms of the last completed one; it closes
    /// the batch that PrepareToThrottle opened.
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

    private void AssociatedObject_CurrentCellStartEditing(object sender, SyncfusionCancelRoutedEventArgs args)
    {
      PrepareToThrottle();
    }

    private void AssociatedObject_CurrentCellEditingComplete(object sender, SyncfusionRoutedEventArgs args)
    {
      ThrottleUpdates();
    }

    private void HeaderCountChanged()
    {
      if (AssociatedObject == null || AssociatedObject.Model == null)
        return;
      AssociatedObject.Model.HeaderRows = HeaderRowCount;
      AssociatedObject.Model.HeaderColumns = HeaderColumnCount;
    }

    /// <summary>
    /// Example: selecting only grid column 3 (Left and Right both 3) gives SelectedColumn 2, while
    /// a range over columns 2 to 4 gives -1. If reading SelectedCells throws
    /// InvalidOperationException, the value stays -1.
    /// </summary>
    private void Model_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
    {
      int column = -1;
      try
      {
        GridRangeInfo s = AssociatedObject.Model.SelectedCells;
        column = s.Left == s.Right ? s.Left - 1 : -1;
      }
      catch (System.InvalidOperationException)
      {
        //Throw While Scrolling Simple Solution Catch Exception.
      }

      SelectedColumn = column;
    }

    private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
    {
      // Makes the grid the focused element of its focus scope, so Delete, Backspace and the
      // Undo/Redo bindings reach it without a click first.
      FocusManager.SetFocusedElement(FocusManager.GetFocusScope(AssociatedObject), AssociatedObject);
    }

    private CellPoint FindEditableRow(CellPoint start)
    {
      return new CellPoint(1, 1);
    }

    /// <summary>
    /// Both update helpers do nothing without a view model, so the timer tick and the undo paths
    /// can still run after ViewModel has been cleared.
    /// </summary>
    private void BeginUpdate()
    {
      if (ViewModel != null)
        ViewModel.BeginUpdate();
    }

    private void EndUpdate()
    {
      if (ViewModel != null)
        ViewModel.EndUpdate();
    }

    /// <summary>
    /// Tears down in order: it clears ViewModel so cell queries stop, detaches the model from the
    /// control, and disposes the tooltip and comment services. The old model is disposed through
    /// the dispatcher, so that happens after this handler has returned.
    /// </summary>
    private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
    {
      ViewModel = null;
      GridModel model = AssociatedObject.Model;
      AssociatedObject.Model = (GridModel) null;
      GridTooltipService.Dispose((DependencyObject) AssociatedObject);
      GridCommentService.Dispose((DependencyObject) AssociatedObject);
      Solrotec.LossReserving.UI.Common.DispatcherExtension.BeginInvoke(Dispatcher, (Action) (() => model.Dispose()));
    }

    private void GridKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Delete || e.Key == Key.Back)
      {
        ClearCells(AssociatedObject.Model.SelectedCells);
      }
    }

    /// <summary>
    /// Writes an empty string into each selected cell and records all of them as one undo step. The
    /// loop ends at the first cell it reaches outside the current row or column count, and
    /// UpdateCell skips read-only cells. The finally block records changes already made and pairs
    /// EndUpdate with BeginUpdate even when an update throws.
    /// </summary>
    private void ClearCells(GridRangeInfo selectedCells)
    {
      if (selectedCells == (GridRangeInfo) null)
        return;
      int row;
      int column;
      int rowCount = AssociatedObject.Model.RowCount;
      int columnCount = AssociatedObject.Model.ColumnCount;
      BeginUpdate();
      AriusGridUndoState state = new AriusGridUndoState();
      try
      {
        for (bool firstCell = selectedCells.GetFirstCell(out row, out column); firstCell && row < rowCount && column < columnCount; firstCell = selectedCells.GetNextCell(ref row, ref column))
        {
          UpdateCell(row, column, string.Empty, state);
        }
      }
      finally
      {
        AddUndoState(state);
        EndUpdate();
      }
    }

    /// <summary>
    /// Every finished commit or clear passes its state to the single undo history here.
    /// </summary>
    private void AddUndoState(AriusGridUndoState state)
    {
      undoHistory.Add(state);
    }

    /// <summary>
    /// Runs each time the grid needs a cell's style. It builds the style in layers: empty check,
    /// header or read-only background, alignment, highlight borders, lines and margins that depend
    /// on the data context, then formatting by value type. That last layer can override the earlier
    /// background and borders.
    /// </summary>
    private void Model_QueryCellInfo(object sender, GridQueryCellInfoEventArgs e)
    {
      if (ViewModel == null)
      {
        return;
      }
      bool isInput = false;
      bool isMethod = false;
      bool isExhibit = true;
      if (AssociatedObject.DataContext is InputViewModel) { isInput = true; } if (AssociatedObject.DataContext is MethodViewModel) { isMethod = true; } if (AssociatedObject.DataContext is ExhibitViewModel) {  isExhibit = true; }
      CellData cell = default(CellData);
      this.ViewModel.GetCellInfo(e.Cell.RowIndex, e.Cell.ColumnIndex, ref cell);
      // Empty cells are transparent and read-only, and skip all later styling, including the row-0
      // line and total-row margin.
      if (cell.ValueType == CellValueType.Empty)
      {
        e.Style.Text = string.Empty;
        e.Style.ReadOnly = true;
        e.Style.Background = Brushes.Transparent;
        return;
      }
      // A cell counts as a header by position or by its own IsHeader flag. Example: with one
      // header row and one header column, cells (0,3) and (5,0) get HeaderBackground, while (2,2)
      // gets ReadOnlyBackground unless it is flagged.
      e.Style.Background = IsHeaderCell(e.Cell.RowIndex, e.Cell.ColumnIndex) || cell.IsHeader ? HeaderBackground : ReadOnlyBackground;
      // Row 0 text sits at the bottom, next to the line that some data contexts draw under that
      // row.
      e.Style.VerticalAlignment = e.Cell.RowIndex == 0 ? VerticalAlignment.Bottom : VerticalAlignment.Center;
      // These borders apply to every value type; for numeric cells UpdateReferenceStyle may assign
      // the shared border sets again afterwards.
      switch (cell.Highlight)
      {
        case CellHighlight.Green:
          e.Style.Borders = new CellBordersInfo { All = new Pen(Brushes.Green, 0.5) };
          break;
        case CellHighlight.Blue:
          e.Style.Borders = new CellBordersInfo { All = new Pen(Brushes.Blue, 0.5) };
          break;
        case CellHighlight.PurpleFirst:
          e.Style.Borders = PurpleBorderFirstCell;
          break;
        case CellHighlight.PurpleMiddle:
          e.Style.Borders = PurpleBorderMiddleCell;
          break;
        case CellHighlight.PurpleLast:
          e.Style.Borders = PurpleBorderLastCell;
          break;
      }
      if (isInput)
      {
        if (e.Cell.RowIndex == 0)
        {
          // Input grids get a black line under row 0, and the flag lets the descriptor reproduce
          // it.
          e.Style.Borders.Bottom = BlackPen;
          _hasLineUnderRow0 = true;
        }
        else if (e.Cell.RowIndex == this.AssociatedObject.Model.RowCount-1
          && this.AssociatedObject.Model[this.AssociatedObject.Model.RowCount - 1, 0].Text.Contains("Total"))
        {
          // The last row counts as the total row only if its column 0 text contains "Total". A top
          // margin of 10 on that first cell and on the cell being queried separates it from the
          // rows above, and the index is kept for the descriptor.
          this.AssociatedObject.Model[this.AssociatedObject.Model.RowCount - 1, 0].TextMargins.Top = 10;
          e.Style.TextMargins.Top = 10;
          _hasMarginOverTotalRow = true;
          _totalRowIndex = e.Cell.RowIndex;
        }
      }
      else if (isMethod)
      {
        // Method grids get the same total-row margin but no line under row 0.
        if (e.Cell.RowIndex == this.AssociatedObject.Model.RowCount - 1
          && this.AssociatedObject.Model[this.AssociatedObject.Model.RowCount - 1, 0].Text.Contains("Total"))
        {
          this.AssociatedObject.Model[this.AssociatedObject.Model.RowCount - 1, 0].TextMargins.Top = 10;
          e.Style.TextMargins.Top = 10;
          _hasMarginOverTotalRow = true;
          _totalRowIndex = e.Cell.RowIndex;
        }
      }
      else if (isExhibit)
      {
        // Other data contexts get only the line under row 0.
        if (e.Cell.RowIndex == 0)
        {
          e.Style.Borders.Bottom = BlackPen;
          _hasLineUnderRow0 = true;
        }
      }
      switch (cell.ValueType)
      {
        case CellValueType.Boolean:
          GetBooleanCellInfo(e, ref cell);
          break;
        case CellValueType.Double:
          // The flag makes UpdateReferenceStyle draw highlight borders even when
          // ShowHighlightedCells is off. Example: with nExpoPeriods 10, rows 0 to 9 get the flag
          // and row 10 does not.
          bool firstCellBlankColumnUnemerged = false;
          if (isExhibit)
          {
            if (e.Cell.RowIndex < projectSettings.nExpoPeriods)
            {
              firstCellBlankColumnUnemerged = true;
            } 
          }
          GetDoubleCellInfo(e, ref cell, cell.GetNumericValue(), firstCellBlankColumnUnemerged);
          // This runs after GetDoubleCellInfo, so it replaces both the header background and the
          // white set for writable cells: a BackgroundIndex picks a gradient colour, otherwise the
          // cell is white.
          if (cell.BackgroundIndex != null)
          {
            e.Style.Background = BrushCache.Get(GetColor((int) cell.BackgroundIndex));
          }
          else
          {
            e.Style.Background = BrushCache.Get(Colors.White);
          }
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
    /// Clamps the index instead of throwing. Zero or negative gives the first colour, and an index
    /// at or past the end gives the last one. Example: with an array of length n, index n + 5
    /// returns entry n - 1.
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

    private bool IsHeaderCell(int row, int column)
    {
      return row < HeaderRowCount || column < HeaderColumnCount;
    }

    /// <summary>
    /// The order matters: UpdateReferenceStyle runs last, so its borders win over earlier ones.
    /// Passing isData true keeps numeric cells editable in the grid even when CellData says
    /// read-only; the real status goes into the style Tag, where GetActualReadonly reads it.
    /// </summary>
    private void GetDoubleCellInfo(GridQueryCellInfoEventArgs e, ref CellData cell, double val, bool isExhibitTriangleFactorsCell = false)
    {
      e.Style.HorizontalAlignment = HorizontalAlignment.Right;
      UpdateStyle(e, ref cell, cell.IsExcluded);
      UpdateReadWriteStyle(e, cell.IsReadOnly, true);
      UpdateDoubleValueStyle(e, ref cell);
      UpdateReferenceStyle(e, cell, isExhibitTriangleFactorsCell);
    }

    /// <summary>
    /// A cell without a highlight is left alone. Highlight borders are assigned only when
    /// ShowHighlightedCells is on or the caller forces them; otherwise the borders
    /// Model_QueryCellInfo already set stay as they are.
    /// </summary>
    protected void UpdateReferenceStyle(GridQueryCellInfoEventArgs e, CellData cell, bool isExhibitTriangleFactorsCell = false)
    {
      if (cell.Highlight == CellHighlight.None)
        return;
      if (ShowHighlightedCells || isExhibitTriangleFactorsCell)
      {
        switch (cell.Highlight)
        {
          case CellHighlight.Green:
            e.Style.Borders = GreenPenCellBordersInfo;
            break;
          case CellHighlight.Blue:
            e.Style.Borders = BluePenCellBordersInfo;
            break;
          case CellHighlight.PurpleFirst:
            e.Style.Borders = PurpleBorderFirstCell;
            break;
          case CellHighlight.PurpleMiddle:
            e.Style.Borders = PurpleBorderMiddleCell;
            break;
          case CellHighlight.PurpleLast:
            e.Style.Borders = PurpleBorderLastCell;
            break;
        }
      }
      
    }

    private void GetStringCellInfo(GridQueryCellInfoEventArgs e, ref CellData cell)
    {
      e.Style.Text = cell.GetStringValue();
      e.Style.HorizontalAlignment = HorizontalAlignment.Center;
      UpdateStyle(e, ref cell, cell.IsExcluded);
      UpdateReadWriteStyle(e, cell.IsReadOnly);
    }

    private void GetDateCellInfo(GridQueryCellInfoEventArgs e, ref CellData cell)
    {
      e.Style.Text = FormatDate(cell.GetDateValue());
      e.Style.HorizontalAlignment = HorizontalAlignment.Center;
      UpdateStyle(e, ref cell, cell.IsExcluded);
      UpdateReadWriteStyle(e, cell.IsReadOnly);
    }

    /// <summary>
    /// Uses the date format string from the display settings, or the short date pattern "d" when
    /// the view model has none, in the current culture.
    /// </summary>
    private string FormatDate(DateTime dateTime)
    {
      IDisplaySettingsProvider displaySettings = ViewModel.DisplaySettings;
      string format = displaySettings == null ? "d" : displaySettings.DateFormatString;
      return dateTime.ToString(format, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Example: a read-only string cell gets ReadOnly true, while a read-only numeric cell (isData
    /// true) gets ReadOnly false but its Tag still marks it read-only. Writable cells switch to the
    /// TextBox cell type on a white background.
    /// </summary>
    private void UpdateReadWriteStyle(GridQueryCellInfoEventArgs e, bool readOnly, bool isData = false)
    {
      e.Style.ReadOnly = !isData & readOnly;
      SetActualReadonly(e.Style, readOnly);
      if (!readOnly)
      {
        e.Style.CellType = "TextBox";
        e.Style.Background = Brushes.White;
      }
    }

    /// <summary>
    /// The grid shows the view model's formatted text, while the raw number goes into CellValue2.
    /// GetValueForEditing and GetPreferredDataCellSize read it from there. Negative values turn red
    /// only when the project's display settings enable it.
    /// </summary>
    private void UpdateDoubleValueStyle(GridQueryCellInfoEventArgs e, ref CellData cell)
    {
      e.Style.Text = cell.FormattedValue;
      SetActualValue(e.Style, cell.GetNumericValue());
      if (cell.GetNumericValue() < 0 && projectSettings.DisplaySettings.IsRed)
      {
        e.Style.Foreground = _redForegroundBrush;
      }
    }

    /// <summary>
    /// Boolean cells show a two-state check box bound to CellValue.
    /// </summary>
    private void GetBooleanCellInfo(GridQueryCellInfoEventArgs e, ref CellData cell)
    {
      e.Style.CellValue = cell.GetBooleanValue();
      UpdateReadWriteStyle(e, cell.IsReadOnly);
      e.Style.CellType = "CheckBox";
      e.Style.HorizontalAlignment = HorizontalAlignment.Center;
      e.Style.IsThreeState = false;
    }

    /// <summary>
    /// Only the strikeThrough argument can lead to a change here. Excluded cells get a
    /// strikethrough added to the font's decorations, and the collection is created when the font
    /// has none. InitializeAriusGridDescriptor later reads that strikethrough back as IsExcluded.
    /// </summary>
    private void UpdateStyle(GridQueryCellInfoEventArgs e, ref CellData cell, bool strikeThrough)
    {
      TextDecorationCollection collection = null;
      if (collection != null && collection.Count > 0 || strikeThrough)
      {
        TextDecorationCollection decorationCollection;
        if (e.Style.Font.TextDecorations == null)
        {
          decorationCollection = new TextDecorationCollection();
          e.Style.Font.TextDecorations = decorationCollection;
        }
        else
        {
          decorationCollection = e.Style.Font.TextDecorations;
        }
        if (collection != null)
          decorationCollection.Add(collection);
        if (strikeThrough)
          decorationCollection.Add(TextDecorations.Strikethrough);
      }
    }

    /// <summary>
    /// Compares the raw value as edit text (NaN as empty, otherwise converted in the current
    /// culture) with CellValue taken as a string. Only a difference is written, and it becomes its
    /// own undo step. When CellValue is not a string, displayValue is null, so any non-null edit
    /// text counts as a change. The event is marked handled even if UpdateCell throws.
    /// </summary>
    private void Model_CommittedCellInfo(object sender, GridCommitCellInfoEventArgs e)
    {
      if (ViewModel == null) return;

      string editingValue = GetValueForEditing(e.Style);
      string displayValue = e.Style.CellValue as string;
      if (editingValue != displayValue)
      {
        AriusGridUndoState state = new AriusGridUndoState();
        try
        {
          UpdateCell(e.Cell.RowIndex, e.Cell.ColumnIndex, e.Style.CellValue, state);
        }
        finally
        {
          e.Handled = true;
          AddUndoState(state);
        }
      }
    }

    /// <summary>
    /// Single write path for commits, clears, undo and redo. It reads the CellData again, ignores
    /// read-only cells, converts the incoming value to the cell's type and records old and new
    /// values. Date cells and other types fall through without a write.
    /// </summary>
    private void UpdateCell(int rowIndex, int columnIndex, object sv, AriusGridUndoState undoState)
    {
      CellData cell = new CellData();
      ViewModel.GetCellInfo(rowIndex, columnIndex, ref cell);
      if (cell.IsReadOnly) return;
      CellPoint globalPoint = new CellPoint(rowIndex, columnIndex);
      switch (cell.ValueType)
      {
        case CellValueType.Boolean:
          UpdateBooleanCell(globalPoint, cell.GetBooleanValue(), ConvertToBool(sv), undoState);
          break;
        case CellValueType.Double:
          // The value is parsed with no converter, so text that does not parse becomes null, and
          // the cell is then cleared to NaN and recorded as empty.
          UpdateInputCell(globalPoint, cell.GetNumericValue(), GetDoubleValue(sv, null), undoState);
          break;
        case CellValueType.String:
          UpdateStringCell(globalPoint, cell.GetStringValue(), sv == null ? string.Empty : sv.ToString(), undoState);
          break;
      }
    }

    /// <summary>
    /// Blank and whitespace-only text counts as empty on both sides. Example: typing "   " stores
    /// string.Empty and records ToEmpty, and undo later replays FromEmpty as string.Empty.
    /// </summary>
    private void UpdateStringCell(CellPoint globalPoint, string prevValue, string newValue, AriusGridUndoState undoState)
    {
      CellChange cellChange = new CellChange { Point = globalPoint };
      if (!string.IsNullOrWhiteSpace(prevValue))
      {
        cellChange.FromState = prevValue;
      }
      else
      {
        cellChange.FromEmpty = true;
      }
      if (string.IsNullOrWhiteSpace(newValue))
      {
        cellChange.ToEmpty = true;
        ViewModel.UpdateValue(globalPoint.Row, globalPoint.Column, string.Empty);
      }
      else
      {
        cellChange.ToState = newValue;
        ViewModel.UpdateValue(globalPoint.Row, globalPoint.Column, newValue);
      }
      undoState.Add(cellChange);
    }

    /// <summary>
    /// null, an empty string and text that cannot be parsed all give false, and a bool passes
    /// through unchanged. Other values go through Convert.ToBoolean, so "True" or "false" parse and
    /// nonzero numbers give true.
    /// </summary>
    private bool ConvertToBool(object sv)
    {
      if (sv == null)
      {
        return false;
      }
      bool? flag = sv as bool?;
      if (flag != null)
      {
        return flag.Value;
      }
      if ((sv as string) == string.Empty)
      {
        return false;
      }
      try
      {
        return Convert.ToBoolean(sv);
      }
      catch (FormatException)
      {
        return false;
      }
    }

    private void UpdateHiddenState()
    {
      if (AssociatedObject != null && AssociatedObject.IsInitialized)
      {
      }
    }

    /// <summary>
    /// Returns early only when the model has neither rows nor columns. Header columns are sized
    /// first, then data columns, with cancellation checks between columns, so a newer
    /// ScheduleAutoSize call stops an older pass with OperationCanceledException.
    /// </summary>
    private async Task AutoSize(CancellationToken token)
    {
      Stopwatch stopwatch = Stopwatch.StartNew();
      GridModel gridModel = AssociatedObject.Model;
      if (gridModel.RowCount == 0 && gridModel.ColumnCount == 0) return;
      SizeHeaderColumn(gridModel);
      token.ThrowIfCancellationRequested();
      await SizeDataColumns(gridModel, token);
      UpdateHiddenState();
      AssociatedObject.InvalidateMeasure();
    }

    /// <summary>
    /// Each data column is set to MaxDataColumnWidth while its cells are measured, and rows grow to
    /// fit but never shrink. The widest preferred width across all data columns is tracked, and
    /// each column gets its earlier width back before the shared width is applied.
    /// </summary>
    private async Task SizeDataColumns(GridModel gridModel, CancellationToken token)
    {
      double totalWidth = 0;
      // The last data column index.
      int columnMax = gridModel.ColumnCount - 1;
      for (int c = HeaderColumnCount; c < gridModel.ColumnCount; c++)
      {
        double defaultWidth = gridModel.ColumnWidths[c];
        gridModel.ColumnWidths.SetRange(c, c, MaxDataColumnWidth);
        for (int r = 0; r < gridModel.RowCount; r++)
        {
          Size prefsize = GetPreferredCellSize(gridModel, r, c, GridQueryBounds.NotNeeded);
          if (prefsize.Height > gridModel.RowHeights[r]) gridModel.RowHeights[r] = prefsize.Height;
          if (prefsize.Width > totalWidth) totalWidth = prefsize.Width;
        }
        gridModel.ColumnWidths.SetRange(c, c, defaultWidth);
        token.ThrowIfCancellationRequested();
      }
      // All data columns from HeaderColumnCount through columnMax get one shared width, the widest
      // preferred width found in any data cell. The range is applied only when columnMax is past
      // HeaderColumnCount. Example: 1 header column and 10 columns give columnMax = 9,
      // so columns 1 to 9 become equal. With 1 header column and 2 columns, columnMax is 1 and no
      // range is set.
      if (columnMax > HeaderColumnCount) gridModel.ColumnWidths.SetRange(HeaderColumnCount, columnMax, totalWidth);
    }

    /// <summary>
    /// Column 0 starts at MaxHeaderColumnWidth. Each header column shrinks to its widest cell when
    /// that is below the cap and otherwise keeps its current width. Example: with a cap of 200, a
    /// widest cell of 150 gives column 0 a width of 150, while a widest cell of 250 leaves it at
    /// 200. Row heights grow to fit header cells as well.
    /// </summary>
    private void SizeHeaderColumn(GridModel gridModel)
    {
      gridModel.ColumnWidths[0] = MaxHeaderColumnWidth;
      for (int c = 0; c < HeaderColumnCount; c++)
      {
        double max = 0.0;
        for (int r = 0; r < gridModel.RowCount; r++)
        {
          Size prefsize = GetPreferredCellSize(gridModel, r, c, GridQueryBounds.NotNeeded);
          if (prefsize.Width > max) max = prefsize.Width;
          if (gridModel.RowHeights[r] < prefsize.Height) gridModel.RowHeights[r] = prefsize.Height;
        }
        if (max < MaxHeaderColumnWidth)
        {
          gridModel.ColumnWidths[c] = max;
        }
      }
    }

    /// <summary>
    /// Returns null for a numeric cell whose absolute value is below max, so only values that could
    /// be wider get measured. Empty cells share one size, measured on the first empty cell met and
    /// cached in emptySize for the life of the behavior. Example: with max 1000, -250 gives null,
    /// 12345 gives its size with 12345 as the new max, and text gives its size with max unchanged.
    /// </summary>
    private Tuple<Size, double> GetPreferredDataCellSize(GridModel m, int r, int c, double max)
    {
      GridStyleInfo style = m[r, c];
      if (style.Text == String.Empty)
      {
        if (!emptySize.HasValue)
        { 
          emptySize = GetPreferredCellSize(m, r, c, GridQueryBounds.NotNeeded);
        }
        return Tuple.Create(emptySize.Value, max);
      }
      double? val = style.CellValue2 as double?;
      if (val != null && Math.Abs(val.Value) < max)
      {
        return null;
      }
      Size prefSize = GetPreferredCellSize(m, r, c, GridQueryBounds.NotNeeded);
      double prefVal = val == null ? max : val.Value;
      return Tuple.Create(prefSize, prefVal);
    }

    private Size? emptySize;

    /// <summary>
    /// Lets the cell's own model compute the size from the style the grid supplies for that cell,
    /// so the result follows the styling set in Model_QueryCellInfo.
    /// </summary>
    private Size GetPreferredCellSize(GridModel m, int r, int c, GridQueryBounds bounds)
    {
      GridStyleInfo s = m[r, c];
      return s.CellModel.CalculatePreferredCellSize(r, c, s, bounds);
    }

    private const System.Windows.Threading.DispatcherPriority SizingPriority = System.Windows.Threading.DispatcherPriority.Render;
    /// <summary>
    /// Invalidates every cell so the grid asks for their styles again, awaits autosizing, then
    /// drops selected ranges that no longer fit. If a newer call cancels the autosize pass, the
    /// exception propagates and this call skips AdjustSelectedRanges.
    /// </summary>
    private async Task InvalidateGrid()
    {
      if (ViewModel == null || AssociatedObject == null || AssociatedObject.Model == null)
        return;
      CellSpanInfo span = new CellSpanInfo(0, 0, AssociatedObject.Model.RowCount-1, AssociatedObject.Model.ColumnCount-1);
      AssociatedObject.Model.InvalidateCell(span);
      await ScheduleAutoSize();
      AdjustSelectedRanges();
    }

    /// <summary>
    /// The task started by the latest ViewModel change; it completes when that rebuild and autosize
    /// pass ends.
    /// </summary>
    public Task AutoSizing { get; private set; }

    private CancellationTokenSource autoSizeCancel;

    /// <summary>
    /// Cancels any pass still running, then starts a new one with a fresh token; only the newest
    /// pass can complete normally.
    /// </summary>
    private async Task ScheduleAutoSize()
    {
      if (autoSizeCancel != null)
      {
        autoSizeCancel.Cancel();
      }
      autoSizeCancel = new CancellationTokenSource();
      await AutoSize(autoSizeCancel.Token);
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift ranges that have not been checked yet. Example:
    /// after the grid shrinks to 5 rows, a range with Bottom 7 is removed and one with Bottom 4
    /// stays.
    /// </summary>
    private void AdjustSelectedRanges()
    {
      if (AssociatedObject == null || AssociatedObject.Model == null) return;
      var gridModel = AssociatedObject.Model;
      int rowCount = gridModel.RowCount;
      int columnCount = gridModel.ColumnCount;
      for (int i = gridModel.SelectedRanges.Count - 1; i >= 0; i--)
      {
        GridRangeInfo range = gridModel.SelectedRanges[i];
        if (range.Left >= columnCount || range.Right >= columnCount ||
          range.Top >= rowCount || range.Bottom >= rowCount)
          gridModel.SelectedRanges.RemoveAt(i);
      }
    }

    /// <summary>
    /// Clears ViewModel and unhooks the three model events; CommandBindings.Clear removes every
    /// binding on the grid, including ones not added here.
    /// </summary>
    protected override void OnDetaching()
    {
      ViewModel = null;
      AssociatedObject.Model.QueryCellInfo -= Model_QueryCellInfo;
      AssociatedObject.Model.CommittedCellInfo -= Model_CommittedCellInfo;
      AssociatedObject.Model.SelectionChanged -= Model_SelectionChanged;
      AssociatedObject.CommandBindings.Clear();
    }

    private void UndoCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = undoHistory.CanUndo;
      e.Handled = true;
    }

    /// <summary>
    /// Replays the old value of each change in the undone step through UpdateCell, so values are
    /// converted again and read-only cells are skipped. The changes from the replay go into a local
    /// state that is never added, which keeps the replay out of the history.
    /// </summary>
    private void Undo(object sender, ExecutedRoutedEventArgs e)
    {
      BeginUpdate();
      try
      {
        AriusGridUndoState state = new AriusGridUndoState();
        AriusGridUndoState undone = undoHistory.Undo();
        if (undone == null) return;
        foreach (CellChange change in undone.Changes)
        {
          // An empty origin replays as string.Empty: numeric cells then fail to parse and become
          // NaN, and Boolean cells become false.
          UpdateCell(change.Point.Row, change.Point.Column, change.FromEmpty ? string.Empty : change.FromState, state);
        }
      }
      finally
      {
        EndUpdate();
      }
    }

    private void RedoCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = undoHistory.CanRedo;
      e.Handled = true;
    }

    /// <summary>
    /// Mirrors Undo but replays each change's new value; the replay is again kept out of the
    /// history.
    /// </summary>
    private void Redo(object sender, ExecutedRoutedEventArgs e)
    {
      BeginUpdate();
      try
      {
        AriusGridUndoState state = new AriusGridUndoState();
        AriusGridUndoState redone = undoHistory.Redo();
        if (redone == null) return;
        foreach (CellChange change in redone.Changes)
        {
          UpdateCell(change.Point.Row, change.Point.Column, change.ToEmpty ? string.Empty : change.ToState, state);
        }
      }
      finally
      {
        EndUpdate();
      }
    }

    /// <summary>
    /// NaN stands for an empty numeric cell on both sides. Example: clearing 42 records FromState
    /// 42 and ToEmpty, and writes NaN to the view model.
    /// </summary>
    private void UpdateInputCell(CellPoint globalPoint, double prevValue, double? val, AriusGridUndoState undoState)
    {
      CellChange cellChange = new CellChange { Point = globalPoint };
      if (!double.IsNaN(prevValue))
      {
        cellChange.FromState = prevValue;
      }
      else
      {
        cellChange.FromEmpty = true;
      }
      if (val != null)
      {
        cellChange.ToState = val.Value;
        ViewModel.UpdateValue(globalPoint.Row, globalPoint.Column, val.Value);
      }
      else
      {
        cellChange.ToEmpty = true;
        ViewModel.UpdateValue(globalPoint.Row, globalPoint.Column, double.NaN);
      }
      undoState.Add(cellChange);
    }

    private void UpdateBooleanCell(CellPoint globalPoint, bool prevValue, bool val, AriusGridUndoState undoState)
    {
      // ConvertToBool on a bool returns it unchanged, so the recorded ToState equals val.
      bool flag = ConvertToBool(val);
      undoState.Add(new CellChange
      {
        Point = globalPoint,
        FromState = prevValue,
        ToState = flag
      });
      ViewModel.UpdateValue(globalPoint.Row, globalPoint.Column, val);
    }

    /// <summary>
    /// NumberStyles.Any accepts currency symbols, group separators, exponents and parentheses in
    /// the current culture. Example under en-US: "(1,234.5)" parses to -1234.5, and "abc" gives
    /// null.
    /// </summary>
    private double? GetDoubleValue(object val, IValueConverter converter)
    {
      if (val == null)
      {
        return null;
      }
      if (converter != null)
      {
        return (double) converter.ConvertBack(val, typeof(double), null, CultureInfo.CurrentCulture);
      }
      double num;
      if (double.TryParse(val.ToString(), NumberStyles.Any, CultureInfo.CurrentCulture, out num))
      {
        return num;
      }
      return null;
    }

    /// <summary>
    /// Lets the view model pick the next writable cell for a navigation key, telling it whether the
    /// key was Return; when it finds none, the index stays as it was and false is returned.
    /// </summary>
    public bool GetNextAppropriateCellIndex(Key key, ref RowColumnIndex index)
    {
      CellPosition cell = new CellPosition { Row = index.RowIndex, Column = index.ColumnIndex };
      if (ViewModel.GetNextWritable(ref cell, key == Key.Return))
      {
        index.RowIndex = cell.Row;
        index.ColumnIndex = cell.Column;
        return true;
      }
      return false;
    }

    /// <summary>
    /// CellValue2 holds the raw value next to the displayed text, so editing and sizing can use the
    /// unformatted number.
    /// </summary>
    public void SetActualValue(GridStyleInfo style, object value)
    {
      style.CellValue2 = value;
    }

    public object GetActualValue(GridStyleInfo style)
    {
      return style.CellValue2;
    }

    /// <summary>
    /// StyleTagInfo is a struct, so the tag is unboxed, changed and assigned back; changing the
    /// copy alone would leave style.Tag as it was. A missing Tag reads as not read-only.
    /// </summary>
    public void SetActualReadonly(GridStyleInfo style, bool readOnly)
    {
      StyleTagInfo tag = (StyleTagInfo) (style.Tag ?? default(StyleTagInfo));
      tag.ReadOnly = readOnly;
      style.Tag = tag;
    }

    public bool GetActualReadonly(GridStyleInfo style)
    {
      StyleTagInfo tag = (StyleTagInfo) (style.Tag ?? default(StyleTagInfo));
      return tag.ReadOnly;
    }

    /// <summary>
    /// A NaN raw value edits as empty text; any other value is converted to a string in the current
    /// culture.
    /// </summary>
    public string GetValueForEditing(GridStyleInfo style)
    {
      object actualValue = GetActualValue(style);
      if (actualValue is double && double.IsNaN((double) actualValue))
      {
        return string.Empty;
      }
      return (string) Syncfusion.Windows.Styles.ValueConvert.ChangeType(actualValue, typeof(string), CultureInfo.CurrentCulture);
    }

    public Window GetHostWindow()
    {
      return MyVisualTreeHelper.FindAncestor<Window>(AssociatedObject);
    }

    private struct StyleTagInfo
    {
      public bool ReadOnly { get; set; }
    }

    /// <summary>
    /// True from the BeginUpdate in PrepareToThrottle until the timer tick calls EndUpdate.
    /// </summary>
    private bool isEditing;
    private IDisposable dataSubscription;
    private System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

    public AriusGridDescriptor AriusGridDescriptor { get; private set; }
    /// <summary>
    /// Controls whether highlight borders are drawn and whether highlights outside the exposure
    /// rows reach the descriptor.
    /// </summary>
    public bool ShowHighlightedCells { get; internal set; }
    private UndoHistory<AriusGridUndoState> undoHistory = new UndoHistory<AriusGridUndoState>();

    /// <summary>
    /// Builds a new descriptor from the grid's current state on each call and keeps it in
    /// AriusGridDescriptor.
    /// </summary>
    public AriusGridDescriptor GetAriusGridDescriptor()
    {
      return AriusGridDescriptor = InitializeAriusGridDescriptor();
    }

    /// <summary>
    /// Holds the cell changes of one user action in the order they were made; undo and redo replay
    /// them in that order.
    /// </summary>
    private class AriusGridUndoState : IUndoState
    {
      public bool HasChanges => changes.Count > 0;

      public IEnumerable<CellChange> Changes { get { return changes; } }

      List<CellChange> changes = new List<CellChange>();

      public void Add(CellChange cellChange)
      {
        changes.Add(cellChange);
      }
    }

    /// <summary>
    /// When a change is replayed, the FromEmpty and ToEmpty flags take precedence over FromState
    /// and ToState.
    /// </summary>
    private class CellChange
    {
      public CellPoint Point { get; set; }

      public bool FromEmpty { get; set; }

      public object FromState { get; set; }

      public bool ToEmpty { get; set; }

      public object ToState { get; set; }
    }

    enum DataSourceType
    {
      None,
      ViewModel,
      PropertyObject
    }

    /// <summary>
    /// Builds the descriptor from the grid model's styles. Widths and heights are stored as
    /// fractions of their totals. Example: columns of 100, 50 and 50 give 0.5, 0.25 and 0.25, and a
    /// total extent of zero gives NaN fractions.
    /// </summary>
    protected AriusGridDescriptor InitializeAriusGridDescriptor()
    {
      int rowCount = AssociatedObject.Model.RowCount;
      int columnCount = AssociatedObject.Model.ColumnCount;

      var ariusGridDescriptor = new AriusGridDescriptor(rowCount, columnCount);
      var totalWidth = AssociatedObject.Model.ColumnWidths.TotalExtent;
      ExhibitViewModel exViewModel = null;
      bool hasExViewModel = AssociatedObject.DataContext is ExhibitViewModel;
      if (hasExViewModel)
      {
        exViewModel = (ExhibitViewModel)AssociatedObject.DataContext;
        ariusGridDescriptor.IsExhibit = true;
      }
      for (int c = 0; c < columnCount; c++)
      {
        var currentPercent = AssociatedObject.Model.ColumnWidths[c] / (totalWidth);
        ariusGridDescriptor.ColumnsWidthPerCent[c] = currentPercent;
      }

      var totalHeight = AssociatedObject.Model.RowHeights.TotalExtent;
      for (int r = 0; r < rowCount; r++)
      {
        var currentPercent = AssociatedObject.Model.RowHeights[r] / (totalHeight);
        ariusGridDescriptor.RowsHeightPerCent[r] = currentPercent;
      }

      for (int r = 0; r < rowCount; r++)
      {
        for (int c = 0; c < columnCount; c++)
        {
          var style = AssociatedObject.Model[r, c];
          ariusGridDescriptor.Cells[r, c].Column = c;
          ariusGridDescriptor.Cells[r, c].Row = r;
          ariusGridDescriptor.Cells[r, c].Value = style.Text;

          //Border
          ariusGridDescriptor.Cells[r, c].HasRectangle = style.Borders.HasTop;
          if (ariusGridDescriptor.Cells[r, c].HasRectangle)
            ariusGridDescriptor.Cells[r, c].Rectangle = style.Borders.Top.Brush as SolidColorBrush ?? Brushes.Green;

          if (hasExViewModel)
          {
            
            CellData cell = new CellData();
            // For exhibits, continue skips every remaining step for row 0 and column 0 cells,
            // including colours, exclusion and margins.
            if (r == 0 || c == 0)
            {
              continue;
            }

            exViewModel.GetCellInfo(r, c, ref cell);
            if (cell.Highlight == CellHighlight.PurpleFirst || cell.Highlight == CellHighlight.PurpleMiddle ||
                cell.Highlight == CellHighlight.PurpleLast)
            {
              // Purple highlights are kept for rows below the exposure count whatever
              // ShowHighlightedCells says, like the row rule in Model_QueryCellInfo; below that,
              // only when ShowHighlightedCells is on.
              if (r < exViewModel.GetNumberOfExposures())
              {
                ariusGridDescriptor.Cells[r, c].ExhibitCellHighlight = cell.Highlight;
                ariusGridDescriptor.Cells[r, c].Rectangle = Brushes.Purple;
              }
              else if (ShowHighlightedCells)
              {
                ariusGridDescriptor.Cells[r, c].ExhibitCellHighlight = cell.Highlight;
                ariusGridDescriptor.Cells[r, c].Rectangle = Brushes.Purple;
              }

            }
            else if (cell.Highlight == CellHighlight.Green && ShowHighlightedCells)
            {
              ariusGridDescriptor.Cells[r, c].ExhibitCellHighlight = cell.Highlight;
              ariusGridDescriptor.Cells[r, c].Rectangle = Brushes.Green;
            }
            else if (cell.Highlight == CellHighlight.Blue && ShowHighlightedCells)
            {
              ariusGridDescriptor.Cells[r, c].ExhibitCellHighlight = cell.Highlight;
              ariusGridDescriptor.Cells[r, c].Rectangle = Brushes.Blue;
            }
            else
            {
              // No highlight is recorded here, but any Rectangle set from the top border above
              // stays.
              ariusGridDescriptor.Cells[r, c].ExhibitCellHighlight = CellHighlight.None;
            }
          }

          ariusGridDescriptor.Cells[r, c].Foreground = (SolidColorBrush)AssociatedObject.Model[r, c].Foreground;
          ariusGridDescriptor.Cells[r, c].Background = (SolidColorBrush)AssociatedObject.Model[r, c].Background;

          // Reads back the strikethrough that UpdateStyle adds, marking the cell as excluded.
          if (AssociatedObject.Model[r, c].Font.HasTextDecorations)
          {
            foreach (var decoration in AssociatedObject.Model[r, c].Font.TextDecorations)
            {
              if (decoration.Location == TextDecorationLocation.Strikethrough)
              {
                ariusGridDescriptor.Cells[r, c].IsExcluded = true;
              }
            }
          }

          ariusGridDescriptor.Cells[r, c].LeftMargin = AssociatedObject.Model[r, c].TextMargins.Left;
          ariusGridDescriptor.Cells[r, c].TopMargin = AssociatedObject.Model[r, c].TextMargins.Top;
          ariusGridDescriptor.Cells[r, c].RightMargin = AssociatedObject.Model[r, c].TextMargins.Right;
          ariusGridDescriptor.Cells[r, c].BottomMargin = AssociatedObject.Model[r, c].TextMargins.Bottom;


        }
      }

      //Has heatmap
      if (AssociatedObject.DataContext is ExhibitViewModel && ((ExhibitViewModel)AssociatedObject.DataContext).ShowHeatMap)
      {
        ariusGridDescriptor.HasHeatMap = true;
      }
      // These flags were set during cell queries, so they describe styling the grid has already
      // asked for.
      ariusGridDescriptor.HasLineUnderRow0 = _hasLineUnderRow0;
      ariusGridDescriptor.HasMarginOverTotalRow = _hasMarginOverTotalRow;
      ariusGridDescriptor.ShowHighlightedCells = ShowHighlightedCells;
      ariusGridDescriptor.TotalRowIndex = _totalRowIndex;

      return ariusGridDescriptor;
    }
  }
}
