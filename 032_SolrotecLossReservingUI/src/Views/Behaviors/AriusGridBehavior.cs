/*
 * Binds a grid control to a table template plus either a view model or a property-change data
 * source. Both feed a mapped data source, which is rebuilt on each invalidation and answers the
 * grid's per-cell style queries. Committed edits, Delete/Backspace clears, cut, paste, undo and
 * redo all write back through UpdateCell into the mapped cell accessors, and each user step
 * records one undo state in a shared history. Whole-object change notifications rebuild the map
 * and queue an auto-size on the dispatcher, while single-cell changes invalidate one cell and
 * widen columns. Once ViewModel or DataSource has been set, setting the other throws.
 */
using System.Xaml;
using Solrotec.LossReserving.UI.Views.GridSupport;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Syncfusion.Windows.ComponentModel;
using Syncfusion.Windows.Controls.Cells;
using Syncfusion.Windows.Controls.Grid;
using Syncfusion.Windows.Styles;
using Belnevan.Client.Common;
using Syncfusion;
using System.Windows.Interactivity;
using Solrotec.LossReserving.CompositeManager.View;
using IBooleanCell = Solrotec.LossReserving.UI.ViewModel.ReservePro.IBooleanCell;
using IInputCell = Solrotec.LossReserving.UI.Common.IInputCell;
using IViewModel = Solrotec.LossReserving.UI.ViewModel.ReservePro.IViewModel;
using TableTemplate = Solrotec.LossReserving.UI.Common.TableTemplate;
using MessageBox = System.Windows.MessageBox;

namespace Solrotec.LossReserving.UI.Views.Behaviors
{
	public class AriusGridBehavior : Behavior<GridControl>, IWeakEventListener, ISmartCellManager
	{
		/// <summary>
		/// Stripped from non-formattable exported values so a copied cell cannot break the tab and
		/// newline layout of the clipboard text built in InternalCopyCut.
		/// </summary>
		static readonly char[] invalidChars = { '\t', '\n', '\r' };

		#region color blending

		/// <summary>
		/// Boxed into a grid style's Tag to carry the cell's real read-only flag, which can differ
		/// from Style.ReadOnly because UpdateReadWriteStyle leaves numeric data cells activatable.
		/// </summary>
		private struct StyleTagInfo
		{
			public bool ReadOnly { get; set; }
		}

		/// <summary>
		/// Read once per behavior instance; DisplaySettings.IsRed is checked on every numeric style
		/// query to colour negative values.
		/// </summary>
		private Solrotec.LossReserving.UI.ViewModel.ProjectSettings projectSettings = ObjectManager.Instance.ProjectSettings;

        #endregion

		#region handle value types and model placement

        /// <summary>
        /// Set by whichever source is bound first and never reset to None, so the mutual-exclusion
        /// checks in OnDataSourceChanged and OnViewModelChanged hold for the behavior's whole
        /// lifetime.
        /// </summary>
        private enum DataSourceType
		{
			None,
			ViewModel,
			PropertyObject
		}

		private DataSourceType _dataSourceType;
		/// <summary>
		/// Set after the first ViewModel assignment so the current cell is moved to an editable row
		/// only once.
		/// </summary>
		private bool _selectionInitialized;

		#endregion

		#region dependency properties

		public static readonly DependencyProperty ShowAllColumnsProperty
			= DependencyProperty.Register("ShowAllColumns", typeof(bool), typeof(AriusGridBehavior),
			    new PropertyMetadata(false));

		public bool ShowAllColumns
		{
			get { return (bool)GetValue(ShowAllColumnsProperty); }
			set { SetValue(ShowAllColumnsProperty, value); }
		}

		/// <summary>
		/// Background colour table indexed by the value IProvideCellBackground.BackGroundIndex
		/// returns; GetColor clamps indices that fall outside it.
		/// </summary>
		private static readonly Color[] gradient = GradientBuilder.Build(Color.FromRgb(0x8e, 0xa9, 0xdb), Color.FromRgb(0xff, 0xff, 0xff), Color.FromRgb(0xff, 0x7c, 0x80), 255).ToArray();

		/// <summary>
		/// Zero-based data column written by Model_SelectionChanged, or -1 when the selection spans
		/// several columns or cannot be read.
		/// </summary>
		public static readonly DependencyProperty SelectedColumnProperty
			= DependencyProperty.Register("SelectedColumn", typeof(int), typeof(AriusGridBehavior), new PropertyMetadata(-1));

		public int SelectedColumn
		{
			get { return (int)GetValue(SelectedColumnProperty); }
			set { SetValue(SelectedColumnProperty, value); }
		}

		/// <summary>
		/// Only ShowAllColumns is handled here; every other dependency property relies on its own
		/// change callback or on being read when needed.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property == ShowAllColumnsProperty)
			{
				UpdateHiddenState();
			}
		}

		public static readonly DependencyProperty TableTemplateProperty
			= DependencyProperty.Register("TableTemplate", typeof(TableTemplate), typeof(AriusGridBehavior),
				new PropertyMetadata(default(TableTemplate), OnTableTemplateChanged));

		public TableTemplate TableTemplate
		{
			get { return (TableTemplate)GetValue(TableTemplateProperty); }
			set { SetValue(TableTemplateProperty, value); }
		}

		static void OnTableTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((AriusGridBehavior)d).OnTableTemplateChanged(e);
		}

		/// <summary>
		/// A template change rebuilds the data map and sizes the grid immediately, because
		/// InvalidateGrid is called without delaying the sizing.
		/// </summary>
		protected virtual void OnTableTemplateChanged(DependencyPropertyChangedEventArgs e)
		{
			InvalidateGrid();
		}

		#endregion

		#region table header rows/columns

		/// <summary>
		/// Shares HeaderCountChanged with the column-count callback. HeaderColumnCount also decides
		/// which columns AutoSize treats as headers and which as data.
		/// </summary>
		private static void OnHeaderRowCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((AriusGridBehavior)d).HeaderCountChanged();
		}

		public static readonly DependencyProperty HeaderRowCountProperty
			= DependencyProperty.Register("HeaderRowCount", typeof(int), typeof(AriusGridBehavior), 
				new PropertyMetadata(1, OnHeaderRowCountChanged));

		public int HeaderRowCount
		{
			get { return (int)GetValue(HeaderRowCountProperty); }
			set { SetValue(HeaderRowCountProperty, value); }
		}


		private static void OnHeaderColumnCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((AriusGridBehavior)d).HeaderCountChanged();
		}

		public static readonly DependencyProperty HeaderColumnCountProperty
			= DependencyProperty.Register("HeaderColumnCount", typeof(int), typeof(AriusGridBehavior), 
				new PropertyMetadata(1, OnHeaderColumnCountChanged));

		public int HeaderColumnCount
		{
			get { return (int)GetValue(HeaderColumnCountProperty); }
			set { SetValue(HeaderColumnCountProperty, value); }
		}

		#endregion

		#region table data

		private static void DataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((AriusGridBehavior)d).OnDataSourceChanged(e);
		}

		/// <summary>
		/// Moves the weak listener from the old source to the new one before the rebuild. After
		/// this, whole-object notifications from the old source no longer reach ReceiveWeakEvent.
		/// </summary>
		private void OnDataSourceChanged(DependencyPropertyChangedEventArgs e)
		{
			if(_dataSourceType == DataSourceType.ViewModel)
			{
				throw new InvalidOperationException("Cannot set both ViewModel and DataSource at the same time");
			}
			_dataSourceType = DataSourceType.PropertyObject;
			DetachPropertyChanged(e.OldValue as INotifyPropertyChanged);
			AttachPropertyChanged(e.NewValue as INotifyPropertyChanged);
			InvalidateGrid();
		}

		/// <summary>
		/// An empty property name in the weak event manager covers every property of the source, so
		/// both listener calls must use the same name.
		/// </summary>
		private void DetachPropertyChanged(INotifyPropertyChanged src)
		{
			if (src != null)
			{
				PropertyChangedEventManager.RemoveListener(src, this, string.Empty);
			}
		}

		private void AttachPropertyChanged(INotifyPropertyChanged src)
		{
			if (src != null)
			{
				PropertyChangedEventManager.AddListener(src, this, string.Empty);
			}
		}

		public static readonly DependencyProperty DataSourceProperty
			= DependencyProperty.Register("DataSource", typeof(INotifyPropertyChanged), typeof(AriusGridBehavior),
				new PropertyMetadata(default(INotifyPropertyChanged), DataSourceChanged));

		public INotifyPropertyChanged DataSource
		{
			get { return (INotifyPropertyChanged)GetValue(DataSourceProperty); }
			set { SetValue(DataSourceProperty, value); }
		}


		public static readonly DependencyProperty ViewModelProperty
			= DependencyProperty.Register("ViewModel", typeof(IViewModel), typeof(AriusGridBehavior), 
				new PropertyMetadata(default(IViewModel), OnViewModelChanged));

		public IViewModel ViewModel
		{
			get { return (IViewModel)GetValue(ViewModelProperty); }
			set { SetValue(ViewModelProperty, value); }
		}

		private static void OnViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((AriusGridBehavior)d).OnViewModelChanged(e);
		}

		/// <summary>
		/// Detaches before attaching, so the old view model is told the view closed and loses its
		/// Disposed handler before the new one is opened. The first call, even with a null value,
		/// also positions the current cell.
		/// </summary>
		protected virtual void OnViewModelChanged(DependencyPropertyChangedEventArgs e)
		{
			if (_dataSourceType == DataSourceType.PropertyObject)
			{
				throw new InvalidOperationException("Cannot set both ViewModel and DataSource at the same time");
			}
			_dataSourceType = DataSourceType.ViewModel;
			OnDetachViewModel((IViewModel)e.OldValue);
			OnAttachViewModel((IViewModel)e.NewValue);
			InvalidateGrid();
			if (!_selectionInitialized)
			{
				InitializeSelection();
			}
		}

		private void OnAttachViewModel(IViewModel vm)
		{
			if (vm != null)
			{
				vm.NotifyViewOpened();
				AttachPropertyChanged(vm);
				vm.Disposed += ViewModelDisposed;
			}
		}

		/// <summary>
		/// FindEditableRow scans from row 0. The move is posted to the dispatcher instead of run
		/// inline, and it always targets column 1 of the found row. For example, if the first
		/// writable cell is (3,2), the current cell moves to (3,1); with no map or no writable cell
		/// it moves to (1,1).
		/// </summary>
		private void InitializeSelection()
		{
			var editableRow = new CellPoint();
			editableRow = FindEditableRow(editableRow);
			var rowIndex = editableRow.Row;
			DispatcherExtension.BeginInvoke(Dispatcher, new Action(() => AssociatedObject.CurrentCell.MoveTo(rowIndex, 1)));
			_selectionInitialized = true;
		}

		private void OnDetachViewModel(IViewModel vm)
		{
			if (vm != null)
			{
				vm.NotifyViewClosed();
				vm.Disposed -= ViewModelDisposed;
				DetachPropertyChanged(vm);
			}
		}

		/// <summary>
		/// Clearing ViewModel detaches through OnViewModelChanged. The host view is then closed: an
		/// enclosing CompositeCell is cleared in preference to closing the window, and the window
		/// is closed only when no composite cell encloses the grid.
		/// </summary>
		private void ViewModelDisposed(object sender, EventArgs e)
		{
			ViewModel = null;
			var parentCompositeCell = MyVisualTreeHelper.FindAncestor<CompositeCell>(AssociatedObject);
			if(parentCompositeCell != null)
			{
				parentCompositeCell.ClearView(false);
				return;
			}
			var window = MyVisualTreeHelper.FindAncestor<Window>(AssociatedObject);
			if (window != null)
			{
				window.Close();
			}
		}

		/// <summary>
		/// Notifications arriving off the UI thread are acknowledged but ignored. Only a null or
		/// empty PropertyName, meaning the whole object changed, triggers a rebuild through Update,
		/// which defers the sizing. Returning true tells the weak event manager the event was
		/// handled.
		/// </summary>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (!CheckAccess())
			{
				return true;
			}
			if (managerType == typeof(PropertyChangedEventManager))
			{
				var evnt = e as PropertyChangedEventArgs;
				if (evnt != null && string.IsNullOrEmpty(evnt.PropertyName))
				{
					Update();
				}
			}
			return true;
		}

		#endregion

		#region column width

		/// <summary>
		/// Cap used when widening a data column for one changed cell, and the width all data
		/// columns start from before AutoSize measures them.
		/// </summary>
		public static readonly DependencyProperty MaxDataColumnWidthProperty
			= DependencyProperty.Register("MaxDataColumnWidth", typeof(double), typeof(AriusGridBehavior),
			    new PropertyMetadata(100.0));

		public double MaxDataColumnWidth
		{
			get { return (double)GetValue(MaxDataColumnWidthProperty); }
			set { SetValue(MaxDataColumnWidthProperty, value); }
		}

		/// <summary>
		/// Cap for header columns: AdjustColumnWidth clamps to it, and SizeHeaderColumn starts
		/// column 0 at it and shrinks a header column only below it.
		/// </summary>
		public static readonly DependencyProperty MaxHeaderColumnWidthProperty
			= DependencyProperty.Register("MaxHeaderColumnWidth", typeof(double), typeof(AriusGridBehavior),
			    new PropertyMetadata(200.0));

		public double MaxHeaderColumnWidth
		{
			get { return (double)GetValue(MaxHeaderColumnWidthProperty); }
			set { SetValue(MaxHeaderColumnWidthProperty, value); }
		}

        #endregion

        #region table data binding
        /// <summary>
        /// The map lives in the grid control's Tag instead of a field, so anything reading that Tag
        /// sees the current map. Setting the same instance again does nothing; a new non-null map
        /// is passed to the DataContext's formatter when the DataContext supports dynamic
        /// formatting.
        /// </summary>
        protected MappedGridDataSource DataMap
		{
			get { return (MappedGridDataSource)AssociatedObject.Tag; }
			set
			{
				if (AssociatedObject.Tag != value)
				{
					AssociatedObject.Tag = value;
					var formatter = AssociatedObject.DataContext as ISupportDynamicFormatting;
					if(formatter != null && value != null)
					{
						formatter.FormatData(value);
					}
				}
			}
		}

		/// <summary>
		/// Detaches and unloads the previous map first so it stops raising CellChanged into this
		/// behavior. With no data model or no template the grid is emptied to zero rows and
		/// columns; otherwise the grid takes the map's Height and Width. If both are set, ViewModel
		/// wins over DataSource.
		/// </summary>
		private void InitializeDataMap()
		{
			DetachTableData(DataMap);
			var dataModel = ViewModel ?? (INotifyPropertyChanged)DataSource;
			if (dataModel == null || TableTemplate == null)
			{
				AssociatedObject.Model.RowCount = 0;
				AssociatedObject.Model.ColumnCount = 0;
				return;
			}
			DataMap = new MappedGridDataSource(TableTemplate, dataModel);
			AttachTableData(DataMap);
			AssociatedObject.Model.RowCount = DataMap.Height;
			AssociatedObject.Model.ColumnCount = DataMap.Width;
		}

		private void AttachTableData(INotifyCellChanged tabledata)
		{
			if (tabledata != null)
			{
				tabledata.CellChanged += TableCellChanged;
			}
		}

		/// <summary>
		/// True from ScheduleAutoSize until AutoSize finishes. While it is set, single-cell width
		/// adjustments are skipped because a full resize is already queued.
		/// </summary>
		private bool autoSizePending;
		/// <summary>
		/// Repaints only the changed cell. A change in a header column queues a full auto-size, and
		/// a change in a data column queues AdjustColumnWidth at Normal priority; both are skipped
		/// while an auto-size is pending.
		/// </summary>
		private void TableCellChanged(object sender, CellChangedEventArgs e)
		{
			if (!CheckAccess() || AssociatedObject == null || AssociatedObject.Model == null)
			{
				return;
			}
			var model = AssociatedObject.Model;
			model.InvalidateCell(new RowColumnIndex(e.Row, e.Column));
			if (!autoSizePending)
			{
				if (e.Column < HeaderColumnCount)
				{
					ScheduleAutoSize();
				}
				else
				{
					Dispatcher.BeginInvoke(new Action<GridModel, int, int>(AdjustColumnWidth), DispatcherPriority.Normal, model, e.Row, e.Column);
				}
			}
		}

		/// <summary>
		/// Only widens, never narrows, and the preferred width is capped by the header or data
		/// maximum. For example, a data cell preferring 130 with a cap of 100 in a column now 80
		/// wide sets every data column, from HeaderColumnCount to the last, to 100, keeping data
		/// columns uniform. A header column changes only itself.
		/// </summary>
		private void AdjustColumnWidth(GridModel m, int row, int column)
		{
			GridStyleInfo style = m[row, column];
			Size size = style.CellModel.CalculatePreferredCellSize(row, column, style, GridQueryBounds.Width);
			var max = Math.Min(size.Width, column < HeaderColumnCount ? MaxHeaderColumnWidth : MaxDataColumnWidth);
			if (m.ColumnWidths[column] < max)
			{
				if (column < HeaderColumnCount)
				{
					m.ColumnWidths.SetRange(column, column, max);
				}
				else
				{ 
					m.ColumnWidths.SetRange(HeaderColumnCount, m.ColumnCount - 1, max);
				}
				AssociatedObject.InvalidateMeasure();
			}
		}

		private void DetachTableData(MappedGridDataSource tabledata)
		{
			if (tabledata != null)
			{
				tabledata.CellChanged -= TableCellChanged;
				tabledata.Unload();
			}
		}
		#endregion

		/// <summary>
		/// Removes borders, makes a double click start editing, gives Enter no action and uses star
		/// column sizing. It registers a TextBox cell model that calls back into this behavior, and
		/// wires cell queries, commits, keys, load/unload, selection, editing events, undo/redo and
		/// copy/paste. The final InvalidateGrid builds the map when ViewModel, DataSource or
		/// TableTemplate were set before attachment, since their callbacks could not reach a grid
		/// then.
		/// </summary>
		protected override void OnAttached()
		{

			AssociatedObject.AutoScroller.Enabled = false;
			AssociatedObject.Model.HeaderRows = HeaderRowCount;
			AssociatedObject.Model.HeaderColumns = HeaderColumnCount;
			AssociatedObject.Model.TableStyle.Borders = new CellBordersInfo();
			AssociatedObject.Model.TableStyle.TextMargins = new CellMarginsInfo(2, 0, 4, 0);
			AssociatedObject.Model.QueryCellInfo += Model_QueryCellInfo;
			AssociatedObject.Model.CommittedCellInfo += Model_CommittedCellInfo;
			AssociatedObject.Model.Options.ActivateCurrentCellBehavior = GridCellActivateAction.DblClickOnCell;
			AssociatedObject.Model.Options.EnterKeyBehaviour = EnterKeyBehaviour.None;
			AssociatedObject.Model.Options.ExcelLikeSelectionFrame = true;
			AssociatedObject.Model.EnableContextMenu = true;
			AssociatedObject.Model.Options.ColumnSizer = GridControlLengthUnitType.Star;
			AssociatedObject.Model.CellModels.Add("TextBox", new TextBoxCellModel(this));
			AssociatedObject.KeyDown += GridKeyDown;
			AssociatedObject.Loaded += AssociatedObject_Loaded;
			AssociatedObject.Unloaded += AssociatedObject_Unloaded;
			AssociatedObject.Model.SelectionChanged += Model_SelectionChanged;
			AssociatedObject.CurrentCellStartEditing += AssociatedObject_CurrentCellStartEditing;
			AssociatedObject.CurrentCellEditingComplete += this.AssociatedObject_CurrentCellEditingComplete;
			AssociatedObject.CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, Undo, UndoCanExecute));
			AssociatedObject.CommandBindings.Add(new CommandBinding(ApplicationCommands.Redo, Redo, RedoCanExecute));
			AssociatedObject.Model.GridCopyPaste = new GridCopyPaste(this);
			InvalidateGrid();
		}

		#region grid throttling
		//Edits made in a burst are run as one ViewModel update batch. The first edit of a batch
		//calls BeginUpdate on the ViewModel; when the timer interval passes without a new edit
		//starting, EndUpdate is called and the batch ends.

		private readonly DispatcherTimer dispatcherTimer = new DispatcherTimer();
		
		/// <summary>
		/// Fixes the batch-closing delay at 500 ms; the interval is never changed later.
		/// </summary>
		public AriusGridBehavior()
		{
			dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
			dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
		}

		/// <summary>
		/// Runs when a cell starts editing. Stopping the timer keeps the previous edit's batch
		/// open, and a new view model batch opens only if none is active.
		/// </summary>
		private void PrepareToThrottle()
		{
			dispatcherTimer.Stop();
			if (isEditing == false)
			{
				isEditing = true;
				BeginUpdate();
			}
		}

		/// <summary>
		/// Starts the countdown once an edit completes. An edit that starts within the interval
		/// stops it again through PrepareToThrottle.
		/// </summary>
		private void ThrottleUpdates()
		{
			dispatcherTimer.Start();
		}

		void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			dispatcherTimer.Stop();
			if (isEditing == true)
			{
				EndUpdate();
				isEditing = false;
			}
		}
		#endregion

		private void AssociatedObject_CurrentCellStartEditing(object sender, SyncfusionCancelRoutedEventArgs args)
		{
			PrepareToThrottle();
		}

		private void AssociatedObject_CurrentCellEditingComplete(object sender, SyncfusionRoutedEventArgs args)
		{
			ThrottleUpdates();
		}

		/// <summary>
		/// Returns early before attachment; OnAttached copies both counts into the model then.
		/// </summary>
		private void HeaderCountChanged()
		{
			if (AssociatedObject == null || AssociatedObject.Model == null)
			{
				return;
			}

			AssociatedObject.Model.HeaderRows = HeaderRowCount;
			AssociatedObject.Model.HeaderColumns = HeaderColumnCount;

		}

		/// <summary>
		/// Converts a single-column selection to a data column index by subtracting one. For
		/// example, Left = Right = 3 gives SelectedColumn 2, while columns 2 to 4 give -1. An
		/// InvalidOperationException from reading SelectedCells also leaves -1.
		/// </summary>
		private void Model_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
		{
			var col = -1;
			try
			{
				var sel = AssociatedObject.Model.SelectedCells;
				col = sel.Left == sel.Right ? sel.Left - 1 : -1;
			}
			catch (InvalidOperationException) { }
			SelectedColumn = col;
		}
		/// <summary>
		/// Gives the grid logical focus within its focus scope once it is loaded.
		/// </summary>
		private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
		{
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(AssociatedObject), AssociatedObject);
		}


		/// <summary>
		/// Row-major scan from start.Row for the first cell whose accessor is not read-only.
		/// Returns (1,1) when there is no map or no such cell.
		/// </summary>
		private CellPoint FindEditableRow(CellPoint start)
		{
			if (DataMap != null)
			{
				for (int row = start.Row; row < DataMap.Height; row++)
				{
					for (int col = 0; col < DataMap.Width; col++)
					{
						ICellAccessor cell = DataMap.FindCell(row, col);
						if (cell != null && !cell.ReadOnly)
						{
							return new CellPoint(row, col);
						}
					}
				}
			}
			return new CellPoint(1, 1);
		}

		/// <summary>
		/// Does nothing without a view model, so in DataSource mode edits are not batched.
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

		/// <summary>
		/// Clearing ViewModel runs the detach path and notifies the view model that the view
		/// closed. The grid model is taken off the control and disposed later on the application
		/// dispatcher instead of inline. Then the map's handler is removed, the map is unloaded and
		/// the Tag is cleared.
		/// </summary>
		private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
		{
			ViewModel = null;
			var model = AssociatedObject.Model;
			AssociatedObject.Model = null;
			GridTooltipService.Dispose(AssociatedObject);
			GridCommentService.Dispose(AssociatedObject);
			Application.Current.Dispatcher.BeginInvoke((Action)(model.Dispose));
			DetachTableData(DataMap);
			DataMap = null;
		}


		/// <summary>
		/// Delete and Backspace both clear the whole selection as one undoable step.
		/// </summary>
		private void GridKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Delete || e.Key == Key.Back)
			{
				ClearCells(AssociatedObject.Model.SelectedCells);
			}
		}

		/// <summary>
		/// Walks the selected cells with GetFirstCell/GetNextCell, and the loop ends at the first
		/// enumerated cell outside the current row or column count. The undo state and EndUpdate
		/// sit in finally, so a failure midway still records the cells cleared so far and closes
		/// the batch.
		/// </summary>
		private void ClearCells(GridRangeInfo selectedCells)
		{
			if (selectedCells == null)
			{
				return;
			}
			var last = AssociatedObject.Model.RowCount;
			var ln = AssociatedObject.Model.ColumnCount;
			BeginUpdate();
			var undoState = new AriusGridUndoState();
			try
			{
				int top, left;
				for (bool more = selectedCells.GetFirstCell(out top, out left);
					 more && top < last && left < ln;
					 more = selectedCells.GetNextCell(ref top, ref left))
				{
					UpdateCell(top, left, string.Empty, undoState);
				}
			}
			finally
			{
				AddUndoState(undoState);
				EndUpdate();
			}
		}

		/// <summary>
		/// Shared by cell commits, clears, cut and paste; each call adds one step to the undo
		/// history.
		/// </summary>
		private void AddUndoState(AriusGridUndoState state)
		{
            undoHistory.Add(state);
		}

		/// <summary>
		/// Formats IFormattable values in the current culture and turns other values into text with
		/// tabs and line breaks removed; a missing map, a missing cell or a null value gives an
		/// empty string. When clear is set, the cell is emptied in finally, after its value was
		/// read, so a cut records the original value in the undo state.
		/// </summary>
		private string GetExportValue(int row, int column, bool clear, AriusGridUndoState undoState)
		{
			if (DataMap == null)
			{
				return string.Empty;
			}
			var part = DataMap.FindCell(row, column);
			if (part == null)
			{
				return string.Empty;
			}
			try
			{
				var val = part.Value;
				var fval = val as IFormattable;
				if (fval != null)
				{
					return fval.ToString(null, CultureInfo.CurrentCulture);
				}
				return val == null ? string.Empty : FilterInvalidCharacters(val.ToString());
			}
			finally
			{
				if (clear)
				{
					UpdateCell(row, column, string.Empty, undoState);
				}
			}
		}

		/// <summary>
		/// Returns the same string when none of the characters occur. For example, "a\tb\r\n"
		/// becomes "ab".
		/// </summary>
		private string FilterInvalidCharacters(string s)
		{
			if (s.IndexOfAny(invalidChars) < 0)
			{
				return s;
			}
			return new string(s.Where(c => !invalidChars.Contains(c)).ToArray());
		}

		/// <summary>
		/// Runs for each cell the grid needs to draw. Cells without an accessor become read-only
		/// and transparent. Row 0 and column 0 use the accessor's own background, while other cells
		/// map IProvideCellBackground's index through the gradient, where -1 keeps the accessor's
		/// colour. The declared ValueType then picks checkbox, numeric or runtime-type handling.
		/// </summary>
		private void Model_QueryCellInfo(object sender, GridQueryCellInfoEventArgs e)
		{
			if (DataMap == null)
			{
				return;
			}
			ICellAccessor part = this.DataMap.FindCell(e.Cell.RowIndex, e.Cell.ColumnIndex);
			if (part == null)
			{
				e.Style.ReadOnly = true;
				e.Style.Background = Brushes.Transparent;
				return;
			}
			if (e.Cell.RowIndex == 0 || e.Cell.ColumnIndex == 0)
			{
				e.Style.Background = part.Background;
			}
			else
			{
				var dataContext = AssociatedObject.DataContext as IProvideCellBackground;
				if(dataContext != null)
				{
					var idx = dataContext.BackGroundIndex(e.Cell.RowIndex, e.Cell.ColumnIndex);
					if (idx == -1)
					{
						e.Style.Background = part.Background;
					}
					else
					{
						e.Style.Background = BrushCache.Get(GetColor(idx));
					}
				}
				else
				{
					e.Style.Background = part.Background;
				}
			}

			e.Style.VerticalAlignment = part.VerticalAlignment;

			switch (part.ValueType)
			{
			case TypeCode.Boolean:
				GetBooleanCellInfo(e, part);
				return;
			case TypeCode.Double:
				// These casts expect Value to be boxed as exactly the declared type; an Int32 is
				// unboxed as int and then widened to double.
				GetDoubleCellInfo(e, part, (double)part.Value);
				return;
			case TypeCode.Int32:
				GetDoubleCellInfo(e, part, (int)part.Value);
				return;
			default:
				GetObjectCellInfo(e, part);
				return;
			}
		}

		/// <summary>
		/// Excluded cells are struck through. Passing isData true keeps Style.ReadOnly false even
		/// for a read-only accessor, while the real flag is stored in the style tag, where
		/// GetActualReadonly reads it.
		/// </summary>
		private void GetDoubleCellInfo(GridQueryCellInfoEventArgs e, ICellAccessor cell, double val)
		{
			UpdateStyle(e, cell, cell.IsExcluded);
			UpdateReadWriteStyle(e, cell.ReadOnly, true);
			UpdateDoubleValueStyle(e, cell, val);
		}

		/// <summary>
		/// Inspects the runtime value. A boxed double is treated like a Double cell, an IInputCell
		/// shows its value or nothing when empty, and an IBooleanCell becomes a checkbox governed
		/// by its own IsReadOnly. Anything else is shown as plain text. Input cells end up writable
		/// and every other value read-only.
		/// </summary>
		private void GetObjectCellInfo(GridQueryCellInfoEventArgs e, ICellAccessor cell)
		{
			object val = cell.Value;
			if (val is double)
			{
				GetDoubleCellInfo(e, cell, (double)val);
				return;
			}
			IInputCell input = null;
			IInputCell inputCell = null;
			input = val as IInputCell;
			if (input != null)
			{
				UpdateDoubleValueStyle(e, cell, input.HasValue ? (double?)input.Value : default(double?));
			}
			else
			{
				IBooleanCell booleanCell = val as IBooleanCell;
				if (booleanCell != null)
				{
					e.Style.CellValue = booleanCell.Value;
					// The read/write style goes first because it sets writable cells to TextBox;
					// setting CheckBox afterwards overrides that.
					UpdateReadWriteStyle(e, booleanCell.IsReadOnly);
					e.Style.CellType = "CheckBox";
					e.Style.HorizontalAlignment = HorizontalAlignment.Center;
					e.Style.IsThreeState = false;
					return;
				}
				e.Style.Text = val == null ? string.Empty : val.ToString();
			}
			UpdateStyle(e, cell);
			UpdateReadWriteStyle(e, input == null, inputCell != null);
		}

		/// <summary>
		/// Style.ReadOnly is true only when readOnly is true and isData is false. Writable cells
		/// become TextBox cells with a white background, replacing the background chosen in
		/// Model_QueryCellInfo.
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
		/// The text comes from the accessor's FormatValue. The raw double, or null, is kept in
		/// CellValue2, and GetValueForEditing later reads it to decide whether a commit changed
		/// anything.
		/// </summary>
		private void UpdateDoubleValueStyle(GridQueryCellInfoEventArgs e, ICellAccessor cell, double? val)
		{
			e.Style.Text = val.HasValue ? cell.FormatValue(val.Value) : string.Empty;
			SetActualValue(e.Style, val);
			if (val.HasValue && val.Value < 0 && projectSettings.DisplaySettings.IsRed)
			{
				e.Style.Foreground = _redForegroundBrush;
			}
      }

        SolidColorBrush _redForegroundBrush = Brushes.Red;

        /// <summary>
        /// Unboxes Value as bool. The read/write style is applied before CellType is set to
        /// CheckBox so that a writable checkbox is not left as a TextBox.
        /// </summary>
        private void GetBooleanCellInfo(GridQueryCellInfoEventArgs e, ICellAccessor part)
		{
			e.Style.CellValue = (bool)part.Value;
          UpdateReadWriteStyle(e, part.ReadOnly);
			e.Style.CellType = "CheckBox";
			e.Style.HorizontalAlignment = HorizontalAlignment.Center;
			e.Style.IsThreeState = false;
		}

		/// <summary>
		/// Justify is shown centred. Decorations are appended to the font's existing collection,
		/// and a new collection is created when the font has none.
		/// </summary>
		private void UpdateStyle(GridQueryCellInfoEventArgs e, ICellAccessor cell, bool strikeThrough = false)
		{
			switch (cell.TextAlignment)
			{
			case TextAlignment.Left:
				e.Style.HorizontalAlignment = HorizontalAlignment.Left;
				break;
			case TextAlignment.Right:
				e.Style.HorizontalAlignment = HorizontalAlignment.Right;
				break;
			case TextAlignment.Center:
			case TextAlignment.Justify:
				e.Style.HorizontalAlignment = HorizontalAlignment.Center;
				break;
			}
			if ((cell.TextDecoration != null && cell.TextDecoration.Count > 0) | strikeThrough)
			{
				TextDecorationCollection colls;
				if (e.Style.Font.TextDecorations == null)
				{
					colls = new TextDecorationCollection();
					e.Style.Font.TextDecorations = colls;
				} 
                else 
				{
					colls = e.Style.Font.TextDecorations;
				}
				if (cell.TextDecoration != null)
				{
					colls.Add(cell.TextDecoration);
				}
                if (strikeThrough)
				{
					colls.Add(TextDecorations.Strikethrough);
				}
			}
		}

		/// <summary>
		/// Compares the text the edit started from with the committed CellValue read as a string; a
		/// non-string CellValue reads as null and so counts as a change. For example, with a value
		/// of 12.5 in en-US, retyping "12.5" writes nothing while "13" updates the cell. Handled
		/// and the undo step are set in finally even if UpdateCell throws.
		/// </summary>
		private void Model_CommittedCellInfo(object sender, GridCommitCellInfoEventArgs e)
		{
			if (GetValueForEditing(e.Style) != e.Style.CellValue as string)
			{
				var undoState = new AriusGridUndoState();
				try
				{
					UpdateCell(e.Cell.RowIndex, e.Cell.ColumnIndex, e.Style.CellValue, undoState);
				}
				finally
				{
					e.Handled = true;
					AddUndoState(undoState);
				}
			}
		}


		/// <summary>
		/// Stopwatch-based batching state: the stopwatch measures time since the last edit, and a
		/// batch closes 500 ms after it.
		/// </summary>
		private Stopwatch editStopwatch = new Stopwatch();
		private int batchCommitMsec = 500;
		bool batchStarted = false;

        /// <summary>
        /// Restarts the quiet period on each edit. The first edit of a batch opens it and starts
        /// the watcher without awaiting it.
        /// </summary>
        private void OnCellEdit()
        {
            editStopwatch.Restart();
            if (!batchStarted)
            {
                BeginUpdate();
                batchStarted = true;
                EditBatchWatcher();
            }
        }
        
        /// <summary>
        /// Sleeps for whatever remains of the 500 ms since the last restart, then checks again. For
        /// example, with edits at 0 and 300 ms it wakes at 500 ms, sees 200 ms elapsed, sleeps 300
        /// more and closes the batch at about 800 ms.
        /// </summary>
        private async Task EditBatchWatcher()
        {
            while (true)
            {
                var span = editStopwatch.Elapsed;
                int remainingMsec = (int)(batchCommitMsec - span.TotalMilliseconds);
                if (remainingMsec <= 0) break;
                await Task.Delay(remainingMsec);
            }
            batchStarted = false;
            EndUpdate();
        }

		/// <summary>
		/// Single write path for commits, clears, cut, paste, undo and redo. Object-typed accessors
		/// wrap an IInputCell, parsed to double, or a writable IBooleanCell. Typed accessors ignore
		/// writes when read-only, clear on null or "", and otherwise store the value as given. Each
		/// write records its previous and new state, including emptiness, so undo can restore "no
		/// value" as distinct from a value.
		/// </summary>
		private void UpdateCell(int rowIndex, int columnIndex, object sv, AriusGridUndoState undoState)
		{
			var acc = DataMap.FindCell(rowIndex, columnIndex);
			if (acc == null)
			{
				return;
			}
			var point = new CellPoint(rowIndex, columnIndex);
			if (acc.ValueType == TypeCode.Object)
			{
				var value = acc.Value;
				var inputCell = value as IInputCell;
				if (inputCell != null)
				{
					var val = GetDoubleValue(sv, acc.Converter);
					UpdateInputCell(point, inputCell, val, undoState);
				}
				var boolCell = value as IBooleanCell;
				if (boolCell != null && !boolCell.IsReadOnly)
				{
					UpdateBooleanCell(point, boolCell, ConvertToBool(sv), undoState);
				}
			}
			else
			{
				if (acc.ReadOnly)
				{
					//we swallow this without feedback
					return;
				}
				var cellChange = new CellChange {Point = point};
				if (acc.HasValue)
				{
					cellChange.FromState = acc.Value;
				}
				else
				{
					cellChange.FromEmpty = true;
				}
				if (IsNullToken(sv))
				{
					cellChange.ToEmpty = true;
					acc.Clear();
				}
				else
				{
					cellChange.ToState = sv;
					acc.Value = sv;
				}
				undoState.Add(cellChange);
			}
		}

		/// <summary>
		/// Only null and the empty string count as empty; whitespace such as " " is stored as a
		/// value.
		/// </summary>
		private bool IsNullToken(object sv)
		{
			if (sv == null)
			{
				return true;
			}
			var str = sv as string;
			return str != null && str.Length == 0;
		}

		/// <summary>
		/// Checks in order: null gives false, a bool is returned as is, "" gives false, and
		/// anything else goes through Convert.ToBoolean. For example, "True" gives true, while
		/// "yes" raises FormatException and gives false.
		/// </summary>
		private bool ConvertToBool(object sv)
		{
			if (sv == null)
				return false;
			var res = sv as bool?;
			if (res.HasValue)
			{
				return res.Value;
			}
			if (sv as string == string.Empty)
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
			var view = AssociatedObject;
			if (view == null || !view.IsInitialized)
			{
				return;
			}
		}

		/// <summary>
		/// Returns early only when both counts are zero. Headers are sized before data columns;
		/// clearing autoSizePending at the end lets later cell changes schedule again.
		/// </summary>
		private void AutoSize()
		{
            var timer = Stopwatch.StartNew();
			var gridModel = AssociatedObject.Model;
			if (gridModel.RowCount == 0 && gridModel.ColumnCount == 0)
			{
				return;
			}

			//The header columns are sized first, then the data columns.

			SizeHeaderColumn(gridModel);
			SizeDataColumns(gridModel);
            UpdateHiddenState();
            AssociatedObject.InvalidateMeasure();
            autoSizePending = false;
		}

		/// <summary>
		/// Every data column gets one shared width: the widest preferred width of any data-column
		/// cell in any row, header rows included. That width is not capped by MaxDataColumnWidth.
		/// For example, preferred widths of 40, 75 and 60 make every data column 75. Row heights
		/// only grow to fit.
		/// </summary>
		private void SizeDataColumns(GridModel gridModel)
		{
			double maxColumnWidth = 0;
			int last = gridModel.ColumnCount - 1;
			gridModel.ColumnWidths.SetRange(HeaderColumnCount, last, MaxDataColumnWidth);
			for (int col = HeaderColumnCount; col < gridModel.ColumnCount; col++)
			{
				for (int row = 0; row < gridModel.RowCount; row++)
				{
					var size = GetPreferredCellSize(gridModel, row, col, GridQueryBounds.Height);
                    if (size.Height > gridModel.RowHeights[row])
                    {
                        gridModel.RowHeights[row] = size.Height;
                    }
                    if (size.Width > maxColumnWidth)
					{
						maxColumnWidth = size.Width;
					}
				}
			}
			gridModel.ColumnWidths.SetRange(HeaderColumnCount, last, maxColumnWidth);
		}

		/// <summary>
		/// Column 0 starts at MaxHeaderColumnWidth. Each header column is set to its widest
		/// preferred cell only when that is below the maximum. For example, with a maximum of 200,
		/// a widest cell of 150 gives 150, while 260 leaves column 0 at 200 and other header
		/// columns at their current width.
		/// </summary>
		private void SizeHeaderColumn(GridModel gridModel)
		{
			gridModel.ColumnWidths[0] = MaxHeaderColumnWidth;
			for (int col = 0; col < HeaderColumnCount; col++)
			{
				double maxColumnWidth = 0.0;
				for (int row = 0; row < gridModel.RowCount; row++)
				{
					var size = GetPreferredCellSize(gridModel, row, col, GridQueryBounds.Height);
					if (size.Width > maxColumnWidth)
		            {
						maxColumnWidth = size.Width;
					}
					if (gridModel.RowHeights[row] < size.Height)
					{
						gridModel.RowHeights[row] = size.Height;
					}
				}
				if (maxColumnWidth < MaxHeaderColumnWidth)
				{
			        gridModel.ColumnWidths[col] = maxColumnWidth;
				}
			}
		}

		/// <summary>
		/// Preferred size of the first empty cell measured, reused by GetPreferredDataCellSize for
		/// every later empty cell.
		/// </summary>
		private Size? emptySize;

		/// <summary>
		/// Returns null for numeric cells whose magnitude is below max, meaning no measurement is
		/// needed. Otherwise it returns the measured size paired with the value, or with max for
		/// non-numeric cells. For example, with max 1000, 523 gives null, -2500 gives a size with
		/// -2500, and an empty cell gives the cached size with 1000.
		/// </summary>
		private Tuple<Size, double> GetPreferredDataCellSize(GridModel m, int r, int c, double max)
		{
			var style = m[r, c];
			if (style.Text == string.Empty)
			{
				if (emptySize == null)
				{
					emptySize = GetPreferredCellSize(m, r, c, GridQueryBounds.Height);
				}
				return Tuple.Create(emptySize.Value, max);
			}
			var val = style.CellValue2 as double?;
			if (val != null && Math.Abs(val.Value) < max)
			{
				return null;
			}
			else
			{
				var size = GetPreferredCellSize(m, r, c, GridQueryBounds.Height);
				return Tuple.Create(size, val ?? max);
			}
		}

		private Size GetPreferredCellSize(GridModel m, int r, int c, GridQueryBounds bounds)
		{
			GridStyleInfo style = m[r, c];
			return style.CellModel.CalculatePreferredCellSize(r, c, style, bounds);
		}

		/// <summary>
		/// Logs the type name, and for UI elements the DesiredSize, of the given element and of
		/// each visual ancestor up to the root, to the attached debugger.
		/// </summary>
		private void OutputDesiredSize(DependencyObject parent)
		{
			while (parent != null)
			{
				var sb = new StringBuilder(parent.GetType().Name);
				var ui = parent as UIElement;
				if (ui != null)
				{
					sb.Append(' ').Append(ui.DesiredSize);
				}
				Debugger.Log(0, "NovusGrid", sb.ToString());
				parent = VisualTreeHelper.GetParent(parent);
			}
		}

		#region update processing

		/// <summary>
		/// True while a timer-driven batch opened by PrepareToThrottle is open.
		/// </summary>
		private bool isEditing;
		/// <summary>
		/// Token for the most recently queued auto-size, cancelled before another is queued.
		/// </summary>
		private CancellationTokenSource autoSizeCancel;
		/// <summary>
		/// Background priority runs sizing after input and rendering work already queued on the
		/// dispatcher.
		/// </summary>
		private const DispatcherPriority SizingPriority = DispatcherPriority.Background;

		private void Update()
		{
			InvalidateGrid(true);
		}

		/// <summary>
		/// The span to repaint is taken from the counts before the map is rebuilt. Sizing runs
		/// unless the view model implements IGridAutoSizeEnable and reports it disabled, so
		/// DataSource mode always sizes. Selections are pruned last, against the new counts.
		/// </summary>
		private void InvalidateGrid(bool delaySizing = false)
		{
			if (AssociatedObject == null || AssociatedObject.Model == null)
			{
				return;
			}

			CellSpanInfo spanInfo = new CellSpanInfo(
				0,
				0,
				AssociatedObject.Model.RowCount - 1,
				AssociatedObject.Model.ColumnCount - 1);

			InitializeDataMap();
			AssociatedObject.Model.InvalidateCell(spanInfo);
			if ((ViewModel as IGridAutoSizeEnable)?.IsAutoSizeEnabled ?? true)
            {
                if (delaySizing)
                {
                    ScheduleAutoSize();
                }
                else
                {
                    AutoSize();
                }
            }
			AdjustSelectedRanges();
		}

		/// <summary>
		/// Coalesces requests: while one is pending, nothing more is queued. Otherwise any earlier
		/// token is cancelled and AutoSize is queued at Background priority.
		/// </summary>
		private void ScheduleAutoSize()
		{
			if (autoSizePending)
			{
				return;
			}
            if (autoSizeCancel != null)
            {
                autoSizeCancel.Cancel();
            }
			autoSizeCancel = new CancellationTokenSource();
			autoSizePending = true;
            Dispatcher.InvokeAsync(AutoSize, SizingPriority, autoSizeCancel.Token);
		}

        private void AdjustSelectedRanges()
		{
			//this is called whenever the grid is invalidated.

			if (AssociatedObject == null || AssociatedObject.Model == null)
			{
				return;
			}

			var model = AssociatedObject.Model;
			var nr = model.RowCount;
			var nc = model.ColumnCount;
			// Walks backward so RemoveAt does not shift ranges not yet visited. A range extending
			// past the new counts is removed whole, not clipped; for example, after shrinking to 5
			// rows, a range whose Bottom is 7 is dropped.
			for (var index = model.SelectedRanges.Count - 1; index >= 0; index--)
			{
				var range = model.SelectedRanges[index];
				if (range.Left >= nc | range.Right >= nc | range.Top >= nr | range.Bottom >= nr)
				{
					model.SelectedRanges.RemoveAt(index);
				}
			}
		}

		#endregion

		/// <summary>
		/// Only the model events are unhooked here. CommandBindings.Clear removes every binding on
		/// the grid, not only the undo and redo bindings added in OnAttached.
		/// </summary>
		protected override void OnDetaching()
		{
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
		/// Replays each change's previous state, or empty for FromEmpty, through UpdateCell inside
		/// one batch. For redo the history's own entry supplies the ToState values, so redoState
		/// here only receives what UpdateCell records.
		/// </summary>
		private void Undo(object sender, ExecutedRoutedEventArgs e)
		{
		    BeginUpdate();
		    try
		    {
				var redoState = new AriusGridUndoState();
				var undoData = undoHistory.Undo();
				if (undoData == null)
				{
					return;
				}
				foreach (var change in undoData.Changes)
				{
					UpdateCell(change.Point.Row, change.Point.Column, change.FromEmpty ? string.Empty : change.FromState, redoState);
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
		/// Mirror of Undo: writes each change's new state, or empty for ToEmpty, back to its cell
		/// inside one batch.
		/// </summary>
		private void Redo(object sender, ExecutedRoutedEventArgs e)
		{
            BeginUpdate();
            try
            {
                var undoState = new AriusGridUndoState();
                var redoData = undoHistory.Redo();
                if (redoData == null)
                {
                    return;
                }
                foreach (var change in redoData.Changes)
                {
                    UpdateCell(change.Point.Row, change.Point.Column, change.ToEmpty ? string.Empty : change.ToState, undoState);
                }
            }
            finally
            {
                EndUpdate();
            }
		}

		#region undo algorithm

		/// <summary>
		/// One history per behavior instance, filled by AddUndoState and consumed by the Undo and
		/// Redo command handlers.
		/// </summary>
		private UndoHistory<AriusGridUndoState> undoHistory = new UndoHistory<AriusGridUndoState>();

        /// <summary>
        /// All cell changes made by one user step, undone or redone together.
        /// </summary>
        class AriusGridUndoState : IUndoState
        {
            private List<CellChange> changes = new List<CellChange>();
            public bool HasChanges => changes.Count > 0;

            public IEnumerable<CellChange> Changes
            {
                get { return changes; }
            }

            public void Add(CellChange cellChange)
            {
                changes.Add(cellChange);
            }
        }

        /// <summary>
        /// The Empty flags record "no value" separately from FromState and ToState, so that undoing
        /// to an empty cell clears it instead of writing null.
        /// </summary>
        private class CellChange
		{
			public CellPoint Point { get; set; }
			public bool FromEmpty { get; set; }
			public object FromState { get; set; }
			public bool ToEmpty { get; set; }
			public object ToState { get; set; }
		}
        #endregion

        #region grid cell updates


        /// <summary>
        /// Records the previous value, or emptiness, and the new one, then sets or clears the input
        /// cell. A null val, for instance from unparseable text, clears it.
        /// </summary>
        private void UpdateInputCell(CellPoint globalPoint, IInputCell inputCell, double? val, AriusGridUndoState undoState)
		{
			if (inputCell != null)
			{
				var cellChange = new CellChange {Point = globalPoint};
				if (inputCell.HasValue)
				{
					cellChange.FromState = inputCell.Value;
				}
				else 
				{
					cellChange.FromEmpty = true;
				}
				if (val.HasValue)
				{
					cellChange.ToState = val.Value;
					inputCell.SetValue(val.Value);
				}
				else
				{
					cellChange.ToEmpty = true;
					inputCell.ClearValue();
				}
				undoState.Add(cellChange);
			}
		}

		private void UpdateBooleanCell(CellPoint globalPoint, IBooleanCell boolCell, bool  val, AriusGridUndoState undoState)
		{
			if (boolCell != null)
			{
				// val is already a bool, so ConvertToBool returns it unchanged; the previous state
				// is always recorded as a value, never as empty.
				var bval = ConvertToBool(val);
				undoState.Add(new CellChange
				             	{
				             		Point = globalPoint,
									FromState = boolCell.Value,
									ToState = bval
				             	});
				boolCell.Value = bval;
			}
		}

		/// <summary>
		/// Null gives null. With a converter, the ConvertBack result is unboxed as double.
		/// Otherwise the text is parsed with NumberStyles.Any in the current culture. For example,
		/// in en-US "1,234.5" gives 1234.5, while "abc" gives null, which clears the input cell.
		/// </summary>
		private double? GetDoubleValue(object val, IValueConverter converter)
		{
			if (val == null)
			{
				return null;
			}
			if (converter != null)
			{
				return (double)converter.ConvertBack(val, typeof(double), null, CultureInfo.CurrentCulture);
			}
			double dval;
			if (double.TryParse(val.ToString(), NumberStyles.Any, CultureInfo.CurrentCulture, out dval))
			{
				return dval;
			}
			return null;
		}
		#endregion

		#region smart cell manager

		/// <summary>
		/// Tab moves right, wrapping from the last column to column 1 of the next row; Return moves
		/// down, wrapping from the last row to row 1 of the next column. For example, with a width
		/// of 5, Tab at (2,4) goes to (3,1). Starting on an input cell it stops only on input
		/// cells, otherwise on any numeric, input or writable cell. It returns false for other keys
		/// or when it reaches a position without an accessor, and true on a match or after looping
		/// back to the start.
		/// </summary>
		public bool GetNextAppropriateCellIndex(Key key, ref RowColumnIndex index)
		{
			if (DataMap != null)
			{
				var start = index;
				bool lookForInputCell = false;
				ICellAccessor cell = DataMap.FindCell(index.RowIndex, index.ColumnIndex);
				if (cell == null)
				{
					return false;
				}
				if (cell.Value is IInputCell)
				{
					lookForInputCell = true;
				}
				for (;;)
				{
					switch (key)
					{
						case Key.Tab:
							// Move to the next column, or to the next row if it is in the last column.
							index = new RowColumnIndex(
								index.RowIndex + (index.ColumnIndex == DataMap.Width - 1 ? 1 : 0),
								index.ColumnIndex == DataMap.Width - 1 ? 1 : index.ColumnIndex + 1);
							break;
						case Key.Return:
							// Move to the Next Row or the next column if it is in last row.
							index = new RowColumnIndex(
								index.RowIndex == DataMap.Height - 1 ? 1 : index.RowIndex + 1,
								index.ColumnIndex + (index.RowIndex == DataMap.Height - 1 ? 1 : 0));
							break;
						default:
							return false;
					}
					cell = DataMap.FindCell(index.RowIndex, index.ColumnIndex);
					if (cell == null)
					{
						return false;
					}
					var val = cell.Value;
					if (lookForInputCell)
					{
						if (val is IInputCell)
						{
							break;
						}
					}
					else 
					{
						if (val is double?|| val is IInputCell || !cell.ReadOnly)
						{
							break;
						}
					}
					if (index == start)
					{
						break;
					}
				}
				return true;
			}
			return false;
		}

		public void SetActualValue(GridStyleInfo style, object value)
		{
			style.CellValue2 = value;
		}

		public object GetActualValue(GridStyleInfo style)
		{
			return style.CellValue2;
		}

		/// <summary>
		/// Expects Tag to be null or a StyleTagInfo. The struct is unboxed as a copy, changed and
		/// boxed back into the Tag.
		/// </summary>
		public void SetActualReadonly(GridStyleInfo style, bool readOnly)
		{
			var tag = style.Tag ?? default(StyleTagInfo);
			var tagInfo = (StyleTagInfo)tag;
			tagInfo.ReadOnly = readOnly;
			style.Tag = tagInfo;
		}

		public bool GetActualReadonly(GridStyleInfo style)
		{
			var tag = style.Tag ?? default(StyleTagInfo);
			var tagInfo = (StyleTagInfo)tag;
			return tagInfo.ReadOnly;
		}

		/// <summary>
		/// NaN is edited as an empty string; any other value is converted to text in the current
		/// culture, and Model_CommittedCellInfo compares that text with the committed value.
		/// </summary>
		public string GetValueForEditing(GridStyleInfo style)
		{
			var value = GetActualValue(style);
			if (value is double? && double.IsNaN((double)value))
			{
				return string.Empty;
			}
			return (string)ValueConvert.ChangeType(value, typeof(string), (CultureInfo.CurrentCulture));
		}

		public Window GetHostWindow()
		{
			return MyVisualTreeHelper.FindAncestor<Window>(AssociatedObject);
		}
		#endregion
		
		#region copy and paste

        /// <summary>
        /// Installed as the grid model's copy/paste handler; all reads and writes go through the
        /// owning behavior, so they share its batching and undo history.
        /// </summary>
        public class GridCopyPaste : IGridCopyPaste
		{
			private readonly AriusGridBehavior _owner;

			public GridCopyPaste(AriusGridBehavior owner)
			{
				_owner = owner;
			}

			public void Copy(GridCellData gridCellData, GridRangeInfoList rangeList)
			{
				InternalCopyCut(gridCellData, rangeList, false, new AriusGridUndoState());
			}

			/// <summary>
			/// Supports only a single rectangular cell range; anything else shows a message and
			/// copies nothing. Cells are joined by tabs and rows by newlines, with the final
			/// newline dropped. For example, a 2x2 range gives "a\tb\nc\td".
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
				var sb = new StringBuilder();
				for (int r = range.Top; r <= range.Bottom; r++)
				{
					for (int c = range.Left; c <= range.Right; c++)
					{
						sb.Append(CellCopyCut(r, c, isCut, undoState)).Append(c == range.Right ? '\n' : '\t');
					}
				}
				if (sb.Length > 0)
				{
					Clipboard.SetDataObject(sb.ToString(0, sb.Length - 1));
				}
			}

			private string CellCopyCut(int row, int column, bool isCut, AriusGridUndoState undoState)
			{
                return _owner.GetExportValue(row, column, isCut, undoState);
			}

			private string FromDouble(double d)
			{
				if(double.IsNaN(d))
				{
					return string.Empty;
				}
				return d.ToString(CultureInfo.CurrentCulture);
			}

			/// <summary>
			/// Each cell is cleared right after it is read. The whole cut is one batch and one undo
			/// step, and both are closed in finally.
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
			/// The anchor is the top-left of the single selected range, of the outer range of
			/// several ranges, or (1,1) with no selection. Each clipboard line fills one row and
			/// each tab-separated field one column; for example, anchor (2,3) with "1\t2\n3" writes
			/// 1 to (2,3), 2 to (2,4) and 3 to (3,3). Errors are logged and reported, and the batch
			/// and undo step are still closed.
			/// </summary>
			public DataObject Paste(GridRangeInfoList rangeList)
			{
				var undoState = new AriusGridUndoState();
				_owner.BeginUpdate();
				try
				{
					int baseRow = 1;
					int baseCol = 1;
					GridRangeInfo range = null;
					if (rangeList.Count == 1)
					{
						range = rangeList[0];
					}
					else if (rangeList.Count > 1)
					{
						range = rangeList.GetOuterRange(GridRangeInfo.Table());
					}
					if (range != null)
					{
						baseRow = range.Top;
						baseCol = range.Left;
					}
					using (var sr = new StringReader(Clipboard.GetText()))
					{
						string line;
						while ((line = sr.ReadLine()) != null)
						{
							var col = baseCol;
							foreach (var str in line.Split('\t'))
							{
								_owner.UpdateCell(baseRow, col, str, undoState);
								col++;
							}
							baseRow++;
						}
					}
					return null;
				}
				catch (Exception ex)
				{
					ErrorHandler.Log(ex.ToString(), "Paste");
					ErrorHandler.Report("Error while pasting data into the grid: " + ex.Message, null,  ErrorHandler.ReportType.All, "Error");
					return null;
				}
				finally
				{
					_owner.EndUpdate();
					_owner.AddUndoState(undoState);
				}
			}
		}

		#endregion
        #region UTILITY

        /// <summary>
        /// Clamps the index. For example, -1 gives the first colour and an index at or past the
        /// table length gives the last.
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
        #endregion

    }
}
