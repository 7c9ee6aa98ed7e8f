// Stand-in for Syncfusion's data-bound grid (GridDataControl, GridDataTableModel,
// GridDataVisibleColumn, FilterManager; Syncfusion.Grid.Wpf, not served). A plain WPF control that
// draws no cells of its own. Its model shows the items of ItemsSource (through a filterable
// collection view) as rows under one header row, one column per visible column (made from the
// items' properties when none are given); a cell's value is read from and written back to the
// item's property; rows whose values fail a column's filters are left out; the selected items
// follow the selected rows (until the grid is disposed).
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Syncfusion.Windows.ComponentModel;
using Syncfusion.Windows.Data;

namespace Syncfusion.Windows.Controls.Grid
{
    /// <summary>The look of a data column's cells.</summary>
    public class GridDataColumnStyle : GridStyleInfo
    {
    }

    public class GridDataVisibleColumn
    {
        public string MappingName { get; set; }

        public string HeaderText { get; set; }

        public bool IsHidden { get; set; }

        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Nothing in this stub reads AllowSort, and the rows keep the view's order, unlike
        /// Syncfusion's grid, which sorts a column when its header is clicked.
        /// </summary>
        public bool AllowSort { get; set; } = true;

        public bool AllowFilter { get; set; }

        public bool AllowResize { get; set; } = true;

        public double MinimumWidth { get; set; }

        /// <summary>The type of the mapped property.</summary>
        public Type ColumnType { get; set; } = typeof(object);

        public GridDataColumnStyle ColumnStyle { get; } = new GridDataColumnStyle();

        /// <summary>Turns the item's value into the shown value.</summary>
        public IValueConverter ValueConverter { get; set; }

        /// <summary>The conditions a row's value in this column must meet to be shown.</summary>
        public ObservableCollection<FilterPredicate> Filters { get; } = new ObservableCollection<FilterPredicate>();
    }

    /// <summary>Asks for the settings of a visible column while the columns are set up.</summary>
    public class QueryVisibleColumnInfoArgs : EventArgs
    {
        public QueryVisibleColumnInfoArgs(GridDataVisibleColumn visibleColumn)
        {
            VisibleColumn = visibleColumn;
        }

        public GridDataVisibleColumn VisibleColumn { get; private set; }
    }

    /// <summary>The rows of a data grid: the source's items, filtered and sorted.</summary>
    public class GridDataCollectionView : CollectionView
    {
        public GridDataCollectionView(IEnumerable source) : base(source)
        {
        }

        /// <summary>Applies a changed Filter.</summary>
        public void RefreshFilters()
        {
            Refresh();
        }
    }

    public class GridDataTableModel : GridModel
    {
        private readonly GridDataControl _owner;
        private object[] _records = new object[0];

        internal GridDataTableModel(GridDataControl owner)
        {
            _owner = owner;
            HeaderRows = 1;
            HeaderColumns = 0;
            RowCount = 1;
            QueryCellInfo += OnQueryCellInfo;
            CommittedCellInfo += OnCommittedCellInfo;
        }

        /// <summary>Raised when the columns and rows have been set up for a new source.</summary>
        public event EventHandler Initialized;

        public event EventHandler<QueryVisibleColumnInfoArgs> QueryVisibleColumnInfo;

        /// <summary>The view of the source's items the rows show.</summary>
        public GridDataCollectionView View { get; private set; }

        /// <summary>The item shown in a row, or null for the header row.</summary>
        public object GetRecordAt(int rowIndex)
        {
            int index = rowIndex - HeaderRows;
            return index >= 0 && index < _records.Length ? _records[index] : null;
        }

        public int GetRowIndexOf(object record)
        {
            int index = Array.IndexOf(_records, record);
            return index < 0 ? -1 : index + HeaderRows;
        }

        internal void Load(IEnumerable source)
        {
            if (View != null)
                ((INotifyCollectionChanged)View).CollectionChanged -= OnViewChanged;
            View = source == null ? null : new GridDataCollectionView(source) { Filter = PassesColumnFilters };
            if (View != null)
                ((INotifyCollectionChanged)View).CollectionChanged += OnViewChanged;
            SetUpColumns(source);
            Reload();
            var handler = Initialized;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>Whether a record meets every filter of every visible column.</summary>
        private bool PassesColumnFilters(object record)
        {
            foreach (var column in _owner.VisibleColumns)
            {
                if (column.Filters.Count == 0)
                    continue;
                var property = Property(record, column);
                var value = property == null ? null : property.GetValue(record);
                if (!column.Filters.All(f => f.Matches(value)))
                    return false;
            }
            return true;
        }

        /// <summary>Applies changed column filters to the rows.</summary>
        internal void RefreshColumnFilters()
        {
            if (View != null)
                View.Refresh();
        }

        private void SetUpColumns(IEnumerable source)
        {
            var columns = _owner.VisibleColumns;
            var properties = Properties(source);
            if (columns.Count == 0 && properties != null)
            {
                foreach (PropertyDescriptor property in properties)
                    columns.Add(new GridDataVisibleColumn { MappingName = property.Name, HeaderText = property.DisplayName });
            }
            foreach (var column in columns)
            {
                var property = properties != null && column.MappingName != null ? properties.Find(column.MappingName, false) : null;
                if (property != null)
                {
                    column.ColumnType = property.PropertyType;
                    column.IsReadOnly |= property.IsReadOnly;
                }
                var handler = QueryVisibleColumnInfo;
                if (handler != null)
                    handler(this, new QueryVisibleColumnInfoArgs(column));
            }
        }

        private static PropertyDescriptorCollection Properties(IEnumerable source)
        {
            var typed = source as ITypedList;
            if (typed != null)
                return typed.GetItemProperties(null);
            var first = source == null ? null : source.Cast<object>().FirstOrDefault();
            return first == null ? null : TypeDescriptor.GetProperties(first);
        }

        private void OnViewChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Reload();
        }

        private void Reload()
        {
            _records = View == null ? new object[0] : View.Cast<object>().ToArray();
            ColumnCount = Shown().Length;
            RowCount = HeaderRows + _records.Length;
            InvalidateCell(GridRangeInfo.Table());
        }

        /// <summary>The visible columns that are not hidden, in grid column order.</summary>
        internal GridDataVisibleColumn[] Shown()
        {
            return _owner.VisibleColumns.Where(c => !c.IsHidden).ToArray();
        }

        public GridDataVisibleColumn GetVisibleColumn(int columnIndex)
        {
            var shown = Shown();
            return columnIndex >= 0 && columnIndex < shown.Length ? shown[columnIndex] : null;
        }

        private PropertyDescriptor Property(object record, GridDataVisibleColumn column)
        {
            if (record == null || column == null || column.MappingName == null)
                return null;
            var properties = Properties(View) ?? TypeDescriptor.GetProperties(record);
            return properties.Find(column.MappingName, false);
        }

        private void OnQueryCellInfo(object sender, GridQueryCellInfoEventArgs e)
        {
            var column = GetVisibleColumn(e.Cell.ColumnIndex);
            if (column == null)
                return;
            if (e.Cell.RowIndex < HeaderRows)
            {
                e.Style.CellValue = column.HeaderText ?? column.MappingName;
                return;
            }
            e.Style.CopyFrom(column.ColumnStyle);
            var record = GetRecordAt(e.Cell.RowIndex);
            var property = Property(record, column);
            if (property == null)
                return;
            var value = property.GetValue(record);
            if (column.ValueConverter != null)
                value = column.ValueConverter.Convert(value, typeof(object), record, CultureInfo.CurrentCulture);
            e.Style.CellValue = value;
            e.Style.ReadOnly = e.Style.ReadOnly || column.IsReadOnly;
            if (property.PropertyType == typeof(bool) && !e.Style.HasValue("CellType"))
                e.Style.CellType = "CheckBox";
        }

        private void OnCommittedCellInfo(object sender, GridCommitCellInfoEventArgs e)
        {
            var column = GetVisibleColumn(e.Cell.ColumnIndex);
            var record = GetRecordAt(e.Cell.RowIndex);
            var property = Property(record, column);
            if (property == null || property.IsReadOnly || column.IsReadOnly)
                return;
            var value = e.Style.CellValue;
            if (column.ValueConverter != null)
                value = column.ValueConverter.ConvertBack(value, property.PropertyType, record, CultureInfo.CurrentCulture);
            if (value != null && !property.PropertyType.IsInstanceOfType(value))
                value = property.Converter.ConvertFrom(null, CultureInfo.CurrentCulture, value);
            property.SetValue(record, value);
        }
    }

    /// <summary>Turns clipboard text into a data grid's cells.</summary>
    public class GridDataModelTextDataExchange : GridTextDataExchange
    {
        public GridDataModelTextDataExchange(GridDataTableModel model) : base(model)
        {
        }
    }

    public class GridDataControl : Control, IDisposable
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(GridDataControl), new PropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(GridDataControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        public static readonly RoutedEvent ItemsSourceChangedEvent = EventManager.RegisterRoutedEvent(
            "ItemsSourceChanged", RoutingStrategy.Bubble, typeof(EventHandler<SyncfusionRoutedEventArgs>), typeof(GridDataControl));

        /// <summary>
        /// This inner grid is never placed in the control's visual tree, so it is not shown and
        /// gets no mouse or keyboard input, and the CellClick it relays can only be raised from
        /// code, unlike Syncfusion's data grid, which shows its cells and takes clicks.
        /// </summary>
        private readonly GridControl _view = new GridControl();
        private bool _syncingSelection;

        public GridDataControl()
        {
            VisibleColumns.CollectionChanged += OnVisibleColumnsChanged;
            SelectedItems = new ObservableCollection<object>();
            Model = new GridDataTableModel(this);
            _view.Model = Model;
            Model.SelectionChanged += OnModelSelectionChanged;
            _view.CellClick += (s, e) => RaiseEvent(new GridCellClickEventArgs(e.RowIndex, e.ColumnIndex, e.MouseEventArgs) { RoutedEvent = GridControlBase.CellClickEvent });
            Loaded += (s, e) => OnModelLoaded();
        }

        public GridDataTableModel Model { get; private set; }

        public ObservableCollection<GridDataVisibleColumn> VisibleColumns { get; } = new ObservableCollection<GridDataVisibleColumn>();

        public ObservableCollection<object> SelectedItems { get; private set; }

        public GridSelectionFlags AllowSelection
        {
            get { return Model.Options.AllowSelection; }
            set { Model.Options.AllowSelection = value; }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public event EventHandler<SyncfusionRoutedEventArgs> ItemsSourceChanged
        {
            add { AddHandler(ItemsSourceChangedEvent, value); }
            remove { RemoveHandler(ItemsSourceChangedEvent, value); }
        }

        public event EventHandler<GridCellClickEventArgs> CellClick
        {
            add { AddHandler(GridControlBase.CellClickEvent, value); }
            remove { RemoveHandler(GridControlBase.CellClickEvent, value); }
        }

        /// <summary>
        /// Stops following the model's selection and lets go of the selected items.
        /// </summary>
        public void Dispose()
        {
            Model.SelectionChanged -= OnModelSelectionChanged;
            SelectedItems.Clear();
        }

        /// <summary>A column's filters take effect as they change.</summary>
        private void OnVisibleColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (GridDataVisibleColumn column in e.NewItems)
                    column.Filters.CollectionChanged += (s, a) => Model.RefreshColumnFilters();
        }

        /// <summary>Raised once the control is loaded and its model is ready.</summary>
        public event EventHandler ModelLoaded;

        private void OnModelLoaded()
        {
            var handler = ModelLoaded;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (GridDataControl)d;
            grid.SelectedItems.Clear();
            grid.Model.SelectedRanges.Clear();
            grid.Model.Load((IEnumerable)e.NewValue);
            grid.RaiseEvent(new SyncfusionRoutedEventArgs(ItemsSourceChangedEvent, grid));
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (GridDataControl)d;
            if (grid._syncingSelection)
                return;
            int row = e.NewValue == null ? -1 : grid.Model.GetRowIndexOf(e.NewValue);
            grid.Model.SelectedCells = row < 0 ? GridRangeInfo.Empty : GridRangeInfo.Row(row);
        }

        /// <summary>The selected items follow the rows the selection covers.</summary>
        private void OnModelSelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            _syncingSelection = true;
            try
            {
                var items = Model.SelectedRanges
                    .SelectMany(r => Enumerable.Range(Math.Max(r.Top, Model.HeaderRows), Math.Max(0, Math.Min(r.Bottom, Model.RowCount - 1) - Math.Max(r.Top, Model.HeaderRows) + 1)))
                    .Distinct().Select(Model.GetRecordAt).Where(i => i != null).ToList();
                SelectedItems.Clear();
                foreach (var item in items)
                    SelectedItems.Add(item);
                SelectedItem = items.FirstOrDefault();
            }
            finally
            {
                _syncingSelection = false;
            }
        }
    }

    /// <summary>The filter settings of data grids.</summary>
    public static class FilterManager
    {
        public static readonly DependencyProperty CurrentFilterColumnProperty = DependencyProperty.RegisterAttached(
            "CurrentFilterColumn", typeof(GridDataVisibleColumn), typeof(FilterManager), new PropertyMetadata(null));

        /// <summary>The column whose filter the user is setting.</summary>
        public static GridDataVisibleColumn GetCurrentFilterColumn(DependencyObject grid)
        {
            return (GridDataVisibleColumn)grid.GetValue(CurrentFilterColumnProperty);
        }

        public static void SetCurrentFilterColumn(DependencyObject grid, GridDataVisibleColumn column)
        {
            grid.SetValue(CurrentFilterColumnProperty, column);
        }
    }
}
