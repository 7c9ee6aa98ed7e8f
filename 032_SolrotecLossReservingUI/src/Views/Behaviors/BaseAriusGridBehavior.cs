/*
 * Builds a Syncfusion grid from a TableTemplate plus one data object, which is either a view-model
 * or a plain property-change source, and styles the cells for derived behaviors. Setting
 * TableTemplate, DataSource or ViewModel calls InvalidateGrid, and so does a whole-object
 * property-change notice. InvalidateGrid rebuilds the MappedGridDataSource through
 * InitializeDataMap, repaints, resizes the columns and rows in AutoSize, and drops selections that
 * fall outside the new size. The current map is kept in the grid's Tag, and derived classes hook
 * into it through DetachTableData and AttachTableData. Derived classes supply cell content through
 * Model_QueryCellInfo, using the shared styling helpers. Unloading the grid releases the
 * view-model, disposes the grid model and clears the map.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Threading;
using Syncfusion.Windows.Controls.Cells;
using Syncfusion.Windows.Controls.Grid;
using Solrotec.LossReserving.CompositeManager.View;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Solrotec.LossReserving.UI.Views.GridSupport;

namespace Solrotec.LossReserving.UI.Views.Behaviors {
    /// <summary>
    /// An interactivity behavior that maps an object's properties using
    /// a TableTemplate definition to an associated GridView with configurable
    /// headers.
    /// </summary>
    public abstract class BaseAriusGridBehavior : Behavior<GridControl>, IWeakEventListener {
        #region DataSourceType enum
        /// <summary>
        /// Records which source property has been used. Once it leaves None it is never set back,
        /// so using the other property afterwards throws.
        /// </summary>
        private enum DataSourceType {
            None,
            ViewModel,
            PropertyObject,
        }
        #endregion // DataSourceType enum

        #region Fields

        /// <summary>
        /// Repeated five times to build the Underline string in the static constructor.
        /// </summary>
        private const char Dash = '–'; // N-Dash (EN-Dash)

        /// <summary>
        /// Read once per AppDomain in the static constructor and shared by every instance; the
        /// red-negative display setting is read from it.
        /// </summary>
        protected static readonly ProjectSettings ProjectSettings;
        protected static readonly SolidColorBrush RedForegroundBrush;
        protected static readonly string Underline;
        protected static readonly CellBordersInfo GreenPenCellBordersInfo;
        protected static readonly CellBordersInfo CellBordersInfo;
        protected static readonly CellMarginsInfo CellMarginsInfo;

        /// <summary>
        /// Set by the first change to DataSource or ViewModel, and never reset. Even setting
        /// ViewModel back to null keeps it at ViewModel.
        /// </summary>
        private DataSourceType _dataSourceType;
        /// <summary>
        /// True from a Loaded event until the queued dispatcher callback at Loaded priority runs;
        /// Unloaded events that arrive in that window do no teardown.
        /// </summary>
        private bool _isStillLoading;

        #endregion // Fields

        #region Dependency Properties

        /// <summary>
        /// Has no change callback here, so setting it does not rebuild the grid.
        /// </summary>
        public static readonly DependencyProperty ShowAllColumnsProperty = DependencyProperty.Register(
            "ShowAllColumns",
            typeof(bool),
            typeof(BaseAriusGridBehavior),
            new PropertyMetadata(false));

        /// <summary>
        /// Defaults to -1 and has no change callback here.
        /// </summary>
        public static readonly DependencyProperty SelectedColumnProperty = DependencyProperty.Register(
            "SelectedColumn",
            typeof(int),
            typeof(BaseAriusGridBehavior),
            new PropertyMetadata(-1));

        public static readonly DependencyProperty TableTemplateProperty = DependencyProperty.Register(
            "TableTemplate",
            typeof(TableTemplate),
            typeof(BaseAriusGridBehavior),
            new PropertyMetadata(null, OnTableTemplateChanged));

        /// <summary>
        /// Both header counts share one handler, which pushes both values to the grid model
        /// together.
        /// </summary>
        public static readonly DependencyProperty HeaderRowCountProperty = DependencyProperty.Register(
            "HeaderRowCount",
            typeof(int),
            typeof(BaseAriusGridBehavior),
            new PropertyMetadata(1, OnHeaderRowCountChanged));

        public static readonly DependencyProperty HeaderColumnCountProperty = DependencyProperty.Register(
            "HeaderColumnCount",
            typeof(int),
            typeof(BaseAriusGridBehavior),
            new PropertyMetadata(1, OnHeaderColumnCountChanged));

        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            "DataSource",
            typeof(INotifyPropertyChanged),
            typeof(BaseAriusGridBehavior),
            new PropertyMetadata(null, DataSourceChanged));

        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            "ViewModel",
            typeof(IViewModel),
            typeof(BaseAriusGridBehavior),
            new PropertyMetadata(null, OnViewModelChanged));

        /// <summary>
        /// Caps the shared width of the data columns in AutoSize, though GetWidestDataCell can push
        /// the width past this cap.
        /// </summary>
        public static readonly DependencyProperty MaxDataColumnWidthProperty = DependencyProperty.Register(
            "MaxDataColumnWidth",
            typeof(double),
            typeof(BaseAriusGridBehavior),
            new PropertyMetadata(100d));

        public static readonly DependencyProperty MaxHeaderColumnWidthProperty = DependencyProperty.Register(
            "MaxHeaderColumnWidth",
            typeof(double),
            typeof(BaseAriusGridBehavior),
            new PropertyMetadata(200d));

        #endregion // Dependency Properties

        #region Constructors

        static BaseAriusGridBehavior() {
            // Resolved at first use of the type, so ObjectManager.Instance must already hold its
            // settings by then.
            ProjectSettings = ObjectManager.Instance.ProjectSettings;

            RedForegroundBrush = Brushes.Red;
            var greenPen = new Pen(Brushes.Green, 0.5);
            // Five en-dashes in a row, exposed to derived classes.
            Underline = new string(Dash, 5);
            GreenPenCellBordersInfo = new CellBordersInfo() { All = greenPen };
            CellBordersInfo = new CellBordersInfo();
            // Text margins of 2 on the left and 4 on the right, applied to the whole table in
            // OnAttached.
            CellMarginsInfo = new CellMarginsInfo(left:2, top:0, right:4, bottom:0);
        }

        protected BaseAriusGridBehavior() {
            // Starts with no source chosen, so either DataSource or ViewModel may be set first.
            _dataSourceType = DataSourceType.None;
        }

        #endregion // Constructors

        #region Properties

        public bool ShowAllColumns {
            get { return (bool)GetValue(ShowAllColumnsProperty); }
            set { SetValue(ShowAllColumnsProperty, value); }
        }

        public int SelectedColumn {
            get { return (int)GetValue(SelectedColumnProperty); }
            set { SetValue(SelectedColumnProperty, value); }
        }

        public TableTemplate TableTemplate {
            get { return (TableTemplate)GetValue(TableTemplateProperty); }
            set { SetValue(TableTemplateProperty, value); }
        }

        private static void OnTableTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((BaseAriusGridBehavior)d).OnTableTemplateChanged(e);
        }

        /// <summary>
        /// Any template change rebuilds the whole map and resizes the grid.
        /// </summary>
        protected virtual void OnTableTemplateChanged(DependencyPropertyChangedEventArgs e) {
            InvalidateGrid();
        }

        public int HeaderRowCount {
            get { return (int)GetValue(HeaderRowCountProperty); }
            set { SetValue(HeaderRowCountProperty, value); }
        }

        private static void OnHeaderRowCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((BaseAriusGridBehavior)d).HeaderCountChanged();
        }

        private void HeaderCountChanged() {
            // Does nothing before the behavior is attached; OnAttached copies both counts anyway,
            // so values set earlier still take effect.
            if (AssociatedObject == null || AssociatedObject.Model == null) { return; }
            AssociatedObject.Model.HeaderRows = HeaderRowCount;
            AssociatedObject.Model.HeaderColumns = HeaderColumnCount;
        }

        public int HeaderColumnCount {
            get { return (int)GetValue(HeaderColumnCountProperty); }
            set { SetValue(HeaderColumnCountProperty, value); }
        }

        private static void OnHeaderColumnCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((BaseAriusGridBehavior)d).HeaderCountChanged();
        }

        public INotifyPropertyChanged DataSource {
            get { return (INotifyPropertyChanged)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Notice of change in the data source.  Discard old data source,
        /// update view with new source.
        /// </summary>
        /// <param name="e"> Updated data source.</param>
        private void OnDataSourceChanged(DependencyPropertyChangedEventArgs e) {
            // DataSource and ViewModel exclude each other. After ViewModel has been set even once,
            // any DataSource change throws here.
            if (this._dataSourceType == DataSourceType.ViewModel) {
                throw new InvalidOperationException("Cannot set both ViewModel and DataSource at the same time");
            }
            this._dataSourceType = DataSourceType.PropertyObject;
            // Moves the weak listener from the old object to the new one; null on either side is
            // skipped by the helpers.
            DetachPropertyChanged(e.OldValue as INotifyPropertyChanged);
            AttachPropertyChanged(e.NewValue as INotifyPropertyChanged);
            this.InvalidateGrid();
        }

        private static void DataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((BaseAriusGridBehavior)d).OnDataSourceChanged(e);
        }

        public IViewModel ViewModel {
            get { return (IViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        private static void OnViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((BaseAriusGridBehavior)d).OnViewModelChanged(e);
        }

        /// <summary>
        /// Notice of change in the view-model.  Detach the old view-model,
        /// attach the new one and update the view.
        /// </summary>
        protected virtual void OnViewModelChanged(DependencyPropertyChangedEventArgs e) {
            if (this._dataSourceType == DataSourceType.PropertyObject) {
                throw new InvalidOperationException("Cannot set both ViewModel and DataSource at the same time");
            }
            this._dataSourceType = DataSourceType.ViewModel;
            OnDetachViewModel(e.OldValue as IViewModel);
            OnAttachViewModel(e.NewValue as IViewModel);
            this.InvalidateGrid();
        }

        /// <summary>
        /// Order matters: the view-model is told the view opened before it starts getting
        /// property-change notices and the disposal callback.
        /// </summary>
        private void OnAttachViewModel(IViewModel vm) {
            if (vm == null) { return; }
            vm.NotifyViewOpened();
            AttachPropertyChanged(vm);
            vm.Disposed += ViewModelDisposed;
        }

        /// <summary>
        /// Mirrors OnAttachViewModel, so a replaced or cleared view-model stops driving this grid.
        /// </summary>
        private void OnDetachViewModel(IViewModel vm) {
            if (vm == null) { return; }
            vm.NotifyViewClosed();
            vm.Disposed -= ViewModelDisposed;
            DetachPropertyChanged(vm);
        }

        /// <summary>
        /// When the view-model goes away, clear the hosting composite cell or
        /// close the hosting window.
        /// </summary>
        private void ViewModelDisposed(object sender, EventArgs e) {
            // Goes through OnViewModelChanged, which unhooks the disposed view-model and rebuilds
            // an empty grid.
            this.ViewModel = null;
            // A grid inside a composite cell only clears that cell. The window is closed only when
            // no such cell is found.
            var cell = MyVisualTreeHelper.FindAncestor<CompositeCell>(AssociatedObject);
            if (cell != null) {
                cell.ClearView(false);
                return;
            }
            var window = MyVisualTreeHelper.FindAncestor<Window>(AssociatedObject);
            if (window != null) {
                window.Close();
            }
        }

        public double MaxDataColumnWidth {
            get { return (double)GetValue(MaxDataColumnWidthProperty); }
            set { SetValue(MaxDataColumnWidthProperty, value); }
        }

        public double MaxHeaderColumnWidth {
            get { return (double)GetValue(MaxHeaderColumnWidthProperty); }
            set { SetValue(MaxHeaderColumnWidthProperty, value); }
        }

        /// <summary>
        /// We need to store our private data somewhere in a universal way.
        /// Originally this was our ViewModel property and then we tried our
        /// DataSource property.  Now we store attached to our grid container.
        /// </summary>
        protected MappedGridDataSource DataMap {
            // Throws if Tag holds anything other than a MappedGridDataSource or null, and needs
            // AssociatedObject to be attached.
            get { return (MappedGridDataSource)AssociatedObject.Tag; }
            set {
                this.AssociatedObject.Tag = value;
                // Lets a DataContext that supports dynamic formatting format each new non-null
                // map; clearing the map skips this.
                ISupportDynamicFormatting df = AssociatedObject.DataContext as ISupportDynamicFormatting;
                if (df != null && value != null) {
                    df.FormatData(value);
                }
            }
        }

        #endregion // Properties

        #region Methods

        protected virtual void AssociatedObject_Loaded(object sender, RoutedEventArgs e) {
            // This gets triggered when the model is placed in a new container...
            // on each of these events the container may have a different ViewModel
            // associated with it ... so let's move the logic here.
            _isStillLoading = true;
            // Makes the grid the focused element in its focus scope each time it is placed in a
            // container.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(AssociatedObject), AssociatedObject);
            AssociatedObject.InvalidateMeasure();
            // Queued at Loaded priority, so the flag clears only after the current load pass has
            // been handled.
            AssociatedObject.Dispatcher.BeginInvoke((Action)(() => {
                _isStillLoading = false;
            }), DispatcherPriority.Loaded);
        }

        protected virtual void AssociatedObject_Unloaded(object sender, RoutedEventArgs e) {
            // Teardown is skipped while a load is still pending, so a grid being moved between
            // containers keeps its model.
            if (!_isStillLoading) {
                if (this.ViewModel != null) {
                    this.ViewModel.NotifyViewClosed();
                }
                ViewModel = null;
                // The view-model was already released above; the grid objects below are reached
                // only while the behavior is attached.
                if (this.AssociatedObject == null) { return; }

                // Dispose of the table model
                var m = AssociatedObject.Model;
                // The model is detached from the grid first, and its Dispose is queued on the
                // dispatcher instead of running inline.
                AssociatedObject.Model = null;
                GridTooltipService.Dispose(AssociatedObject);
                GridCommentService.Dispose(AssociatedObject);

                DispatcherExtension.BeginInvoke(Dispatcher, new Action(m.Dispose));

                // Gives derived classes the last map before it is dropped from Tag.
                DetachTableData(DataMap);
                DataMap = null;
            }
        }

        protected override void OnAttached() {
            // Turns off the grid's auto-scroller and sets automatic column sizing before any data
            // arrives.
            this.AssociatedObject.AutoScroller.Enabled = false;

            AssociatedObject.Model.Options.ColumnSizer = GridControlLengthUnitType.Auto;

            AssociatedObject.Model.HeaderRows = HeaderRowCount;
            AssociatedObject.Model.HeaderColumns = HeaderColumnCount;
            AssociatedObject.Model.TableStyle.Borders = CellBordersInfo;
            AssociatedObject.Model.TableStyle.TextMargins = CellMarginsInfo;
            // Registers the "TextBox" cell type that UpdateReadWriteStyle assigns to editable
            // cells.
            AssociatedObject.Model.CellModels.Add("TextBox", new TextBoxCellModel(null));
            // Cell content is pulled on demand through this event, which derived classes handle by
            // overriding Model_QueryCellInfo.
            AssociatedObject.Model.QueryCellInfo += Model_QueryCellInfo;
            AssociatedObject.Loaded += new RoutedEventHandler(AssociatedObject_Loaded);
            AssociatedObject.Unloaded += new RoutedEventHandler(AssociatedObject_Unloaded);
        }

        protected override void OnDetaching() {
            // Only the query handler is removed here; the Loaded and Unloaded handlers stay
            // attached to the grid.
            AssociatedObject.Model.QueryCellInfo -= Model_QueryCellInfo;
        }

        protected void InitializeDataMap() {
            // Allow the derived class to detach from the old table
            DetachTableData(DataMap);

            // Create a new data mapping source from the template and my data source
            var data = ViewModel ?? DataSource;
            // With no data or no template the grid shrinks to zero rows and columns, and AutoSize
            // then returns early.
            if (data == null || TableTemplate == null) {
                AssociatedObject.Model.RowCount = 0;
                AssociatedObject.Model.ColumnCount = 0;
                return;
            }
            // The setter also stores the map in Tag and may run dynamic formatting before derived
            // classes see it.
            DataMap = new MappedGridDataSource(TableTemplate, data);

            // Let the derived class update the table state
            AttachTableData(DataMap);

            // Update the models to reflect the new size/shape of the grid
            AssociatedObject.Model.RowCount = DataMap.Height;
            // The grid's size comes entirely from the map. For example, a map 12 high and 5 wide
            // gives 12 rows and 5 columns, header row and column included.
            AssociatedObject.Model.ColumnCount = DataMap.Width;
        }

        /// <summary>
        /// The derived class may detach or prepare the existing data source to
        /// change.  This event is triggered after the assigned data source or
        /// view-model has changed, but prior to the InitializeDataMap() method
        /// being invoked.
        /// </summary>
        /// <param name="tabledata">Unassociated grid data map.</param>
        protected virtual void DetachTableData(MappedGridDataSource tabledata) { }

        /// <summary>
        /// The derived class may attach or prepare the assigned data source to
        /// update the table's view.
        /// </summary>
        /// <param name="tabledata">Associated grid data map.</param>
        protected virtual void AttachTableData(INotifyCellChanged tabledata) { }

        /// <summary>
        /// Empty here, so cells stay blank unless a derived class fills e.Style, usually through
        /// the helpers below.
        /// </summary>
        protected virtual void Model_QueryCellInfo(object sender, GridQueryCellInfoEventArgs e) {
        }

        /// <summary>
        /// Order matters: read/write styling may replace the cell type and background, and only
        /// then is the number text and red colour applied.
        /// </summary>
        protected virtual void GetDoubleCellInfo(GridQueryCellInfoEventArgs e, ICellAccessor cell, double val) {
            this.UpdateStyle(e, cell, cell.IsExcluded);
            this.UpdateReadWriteStyle(e, cell.ReadOnly);
            this.UpdateDoubleValueStyle(e, cell, val);
        }

        protected virtual void GetObjectCellInfo(GridQueryCellInfoEventArgs e, ICellAccessor cell) {
            Object content = cell.Value;
            // Raw doubles take the full numeric path, including strikethrough for excluded cells
            // and the cell's own read-only flag.
            if (content is Double) {
                this.GetDoubleCellInfo(e, cell, (double)content);
                return;
            } else if (content is IInputCell) {
                IInputCell dc = content as IInputCell;
                // An input cell without a value shows empty text instead of a formatted zero.
                this.UpdateDoubleValueStyle(e, cell, dc.HasValue ? new Double?(dc.Value) : new Double?());
            } else if (content is IBooleanCell) {
                // Mapped in the read/write style...
                var bc = content as IBooleanCell;
                e.Style.CellValue = bc.Value;
                // Called before the cell type is set, so the "CheckBox" type overrides the
                // "TextBox" type an editable cell would get; the white background stays.
                this.UpdateReadWriteStyle(e, bc.IsReadOnly);
                e.Style.CellType = "CheckBox";
                e.Style.HorizontalAlignment = HorizontalAlignment.Center;
                e.Style.IsThreeState = false;
                return;
            } else {
                // Any other content shows as plain text, and null shows as an empty string.
                e.Style.Text = content == null ? String.Empty : content.ToString();
            }

            // Input cells and plain text never get strikethrough here, whatever the cell's
            // excluded flag says.
            this.UpdateStyle(e, cell, false);
            // Input cells become editable and everything else read-only; the cell's own ReadOnly
            // flag is not read on this path.
            this.UpdateReadWriteStyle(e, !(content is IInputCell));
        }

        /// <summary>
        /// Sets the ReadOnly property, as well as enables editing of the content
        /// for all inputable cells.
        /// </summary>
        protected virtual void UpdateReadWriteStyle(GridQueryCellInfoEventArgs e, bool readOnly) {
            // Read-only cells keep whatever cell type and background they had.
            e.Style.ReadOnly = readOnly;

            if (readOnly) { return; }

            // Editable cells use the TextBox cell model registered in OnAttached, shown on a white
            // background.
            e.Style.CellType = "TextBox";
            e.Style.Background = Brushes.White;
        }

        /// <summary>
        /// Formats the value of the cell, special cases are used for
        /// negative numbers in red, as well as other special cases. Derived classes can override
        /// to provide their own specific behavior.
        /// </summary>
        protected virtual void UpdateDoubleValueStyle(GridQueryCellInfoEventArgs e, ICellAccessor cell, double? val) {
            // Formatting is left to the cell accessor; a null value clears the text.
            e.Style.Text = val.HasValue ? cell.FormatValue(val.Value) : String.Empty;
            // Only strictly negative values turn red, and only when the project display setting
            // asks for it. For example, -5 turns red while 0 and empty cells keep the default
            // colour.
            if (val.HasValue && val < 0 && ProjectSettings.DisplaySettings.IsRed) {
                e.Style.Foreground = RedForegroundBrush;
            }
        }

        protected virtual void GetBooleanCellInfo(GridQueryCellInfoEventArgs e, ICellAccessor part) {
            // Throws if the cell's value is not a boolean.
            e.Style.CellValue = (bool)part.Value;
            this.UpdateReadWriteStyle(e, part.ReadOnly);
            e.Style.CellType = "CheckBox";
            e.Style.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            e.Style.IsThreeState = false;
        }

        /// <summary>
        /// Updates the text alignment, foreground and background, and font decoration
        /// style for the cell in question using the source's cell as a defining feature..
        /// </summary>
        protected virtual void UpdateStyle(GridQueryCellInfoEventArgs e, ICellAccessor cell, bool strikeThrough) {
            // Left and Right map directly. Other alignments leave the style's alignment unchanged.
            switch (cell.TextAlignment) {
                case TextAlignment.Left:
                    e.Style.HorizontalAlignment = HorizontalAlignment.Left;
                    break;

                case TextAlignment.Right:
                    e.Style.HorizontalAlignment = HorizontalAlignment.Right;
                    break;

                // Justified text is shown centred, since horizontal cell alignment has no justify
                // option.
                case TextAlignment.Justify:
                case TextAlignment.Center:
                    e.Style.HorizontalAlignment = HorizontalAlignment.Center;
                    break;
            }

            // Decorations are added to the style's existing collection, or to a new one if there
            // is none, so any earlier decoration is kept.
            if ((((cell.TextDecoration != null && cell.TextDecoration.Count > 0) | strikeThrough))) {
                TextDecorationCollection tdc;
                if (e.Style.Font.TextDecorations == null) {
                    tdc = new TextDecorationCollection();
                    e.Style.Font.TextDecorations = tdc;
                } else {
                    tdc = e.Style.Font.TextDecorations;
                }
                if (cell.TextDecoration != null) {
                    tdc.Add(cell.TextDecoration);
                }
                if (strikeThrough) {
                    tdc.Add(TextDecorations.Strikethrough);
                }
            }
        }

        protected virtual void UpdateHiddenState() {
        }

        protected virtual void AutoSize() {
            // Returns early only when both counts are zero; a grid with rows but no columns is
            // still resized.
            if (AssociatedObject.Model.RowCount == 0 && AssociatedObject.Model.ColumnCount == 0) {
                return;
            }

            // Auto-size unconstrained columns...

            AssociatedObject.Model.ResizeColumnsToFit(GridRangeInfo.Row(0), GridResizeToFitOptions.ResizeCoveredCells);

            // Do the header columns, with a floor of 60 and a cap at MaxHeaderColumnWidth.
            AssociatedObject.Model.ResizeColumnsToFit(GridRangeInfo.Col(0), GridResizeToFitOptions.ResizeCoveredCells);
            // The fitted header width is clamped between 60 and MaxHeaderColumnWidth. With the
            // default cap of 200, a fit of 45 becomes 60 and a fit of 250 becomes 200.
            double headerSize = AssociatedObject.Model.ColumnWidths[0];
            if (headerSize < 60) {
                AssociatedObject.Model.ColumnWidths.SetRange(0, 0, 60);
            } else if (headerSize > MaxHeaderColumnWidth) {
                AssociatedObject.Model.ColumnWidths.SetRange(0, 0, MaxHeaderColumnWidth);
            }

            // Size the data columns, capping based on MaxDataColumnWidth
            Double maxwidth = 0;
            // Every data column gets one shared width, starting from the widest fitted data
            // column.
            for (int col = 1; col < AssociatedObject.Model.ColumnCount; col++) {
                maxwidth = Math.Max(maxwidth, AssociatedObject.Model.ColumnWidths[col]);
            }
            if (maxwidth > MaxDataColumnWidth) {
                maxwidth = MaxDataColumnWidth;
            }
            // The widest measured data cell can exceed the cap. For example, with a fitted maximum
            // of 130 and a cap of 100 the width drops to 100, but a widest cell of 112 raises it
            // back to 112.
            double widestdatacell = GetWidestDataCell();
            if (widestdatacell > maxwidth) {
                maxwidth = widestdatacell;
            }
            // Skipped when there are no data columns, because the range would run from 1 down to
            // 0.
            if (AssociatedObject.Model.ColumnCount > 1) {
                AssociatedObject.Model.ColumnWidths.SetRange(1, AssociatedObject.Model.ColumnCount - 1, maxwidth);
            }

            // Auto-size rows .. because the cells wrap text, we need to trigger a resize on the header
            // rows, which are set up with a min height of 3 in the right/center header where there is
            // no need to wrap.
            AssociatedObject.Model.ResizeRowsToFit(GridRangeInfo.Col(0), GridResizeToFitOptions.ResizeCoveredCells);
            AssociatedObject.Model.ResizeRowsToFit(GridRangeInfo.Row(0), GridResizeToFitOptions.IncludeCellsWithinCoveredRange);
            // Keeps each fitted height but takes 3 off every row below the first. A data row
            // fitted to 26 ends at 23, while row 0 keeps its fitted height.
            var heights = new Double[AssociatedObject.Model.RowCount];
            for (int row = 0; row < AssociatedObject.Model.RowCount; row++) {
                heights[row] = AssociatedObject.Model.RowHeights[row] - (row == 0 ? 0 : 3);
            }
            // All rows are first reset to 20 as a block, then set back one by one to the adjusted
            // heights.
            AssociatedObject.Model.RowHeights.SetRange(0, heights.Length - 1, 20);
            for (int row = 0; row < AssociatedObject.Model.RowCount; row++) {
                AssociatedObject.Model.RowHeights[row] = heights[row];
            }

            // Hook for derived classes to hide rows or columns once the sizes are final.
            UpdateHiddenState();
            AssociatedObject.InvalidateMeasure(); // semi-brute force here == but good to inval everything as we changed the dims of the grid
        }

        protected virtual Double GetWidestDataCell() {
            // Acts as a floor: with no map, or only tiny cells, the result is 20.
            const double MaxSearchWidth = 20;
            double width = MaxSearchWidth;
            GridModel model = AssociatedObject.Model;
            if (DataMap == null) { return width; }

            // Starts at 1 in both loops, so the header row and header column are not measured, and
            // every data cell is measured each time the grid resizes.
            for (int clo = 1; clo < model.ColumnCount; clo++) {
                for (int cro = 1; cro < model.RowCount; cro++) {
                    GridStyleInfo sinfo = model[cro, clo];
                    double cellSize = sinfo.CellModel.CalculatePreferredCellSize(cro, clo, sinfo, GridQueryBounds.Width).Width;
                    if (width < cellSize) {
                        width = cellSize;
                    }
                }
            }
            return width;
        }

        protected virtual void InvalidateGrid() {
            if (AssociatedObject == null || AssociatedObject.Model == null) { return; }
            // Taken from the size before the rebuild, so the repaint covers the old extent. A grid
            // that was 10 by 4 invalidates (0,0) to (9,3).
            CellSpanInfo r = new CellSpanInfo(0, 0, AssociatedObject.Model.RowCount - 1, AssociatedObject.Model.ColumnCount - 1);
            // Must run before AutoSize, which measures the cells produced from the new map.
            InitializeDataMap();
            AssociatedObject.Model.InvalidateCell(r);
            AutoSize();
            // Runs last, when the row and column counts are final.
            this.AdjustSelectedRanges();
        }

        protected virtual void AdjustSelectedRanges() {
            if (AssociatedObject == null || AssociatedObject.Model == null) {
                return;
            }
            var m = AssociatedObject.Model;
            var rc = m.RowCount;
            var cc = m.ColumnCount;
            // Walks backwards so RemoveAt does not shift ranges that have not been checked yet.
            for (int i = m.SelectedRanges.Count - 1; i >= 0; i--) {
                var cr = m.SelectedRanges[i];
                // Drops any range that reaches past the new edges. For example, after shrinking to
                // 5 columns, a range whose Right is 6 is removed.
                if (cr.Left >= cc || cr.Right >= cc || cr.Top >= rc || cr.Bottom >= rc) {
                    m.SelectedRanges.RemoveAt(i);
                }
            }
        }

        private void DetachPropertyChanged(INotifyPropertyChanged src) {
            if (src == null) { return; }
            // The empty property name matches the registration in AttachPropertyChanged.
            PropertyChangedEventManager.RemoveListener(src, this, String.Empty);
        }

        private void AttachPropertyChanged(INotifyPropertyChanged src) {
            if (src == null) { return; }
            // Registers through the weak event manager with an empty property name, which delivers
            // changes to every property of the source.
            PropertyChangedEventManager.AddListener(src, this, String.Empty);
        }

        #endregion // Methods

        #region IWeakEventListener Implementation

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e) {
            if (managerType == typeof(PropertyChangedEventManager)) {
                var ea = e as PropertyChangedEventArgs;
                // Only whole-object notices, with a null or empty property name, trigger a full
                // rebuild; named property changes are ignored here.
                if (ea != null && String.IsNullOrEmpty(ea.PropertyName)) {
                    InvalidateGrid();
                }
            }
            // Returns true for every event, including events from other managers.
            return true;
        }

        #endregion
    }
}
