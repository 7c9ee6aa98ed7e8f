/*
 * Shows a composite editor view model as a read-only grid of CompositeCell controls sized from its
 * RowCount and ColumnCount. The token of each CompositeElement is turned into a view by the
 * CompositeManager singleton and placed in the cell at that element's row and column. Adding,
 * removing or resetting Components updates, clears or rebuilds the matching cells. Command
 * handlers either stretch one cell across the whole grid or pass it to a helper that opens it
 * externally. Unloading clears cell views but keeps their view models, while Dispose removes every
 * cell and disposes it.
 */
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel;
using Belnevan.Client.Common;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solrotec.LossReserving.UI.ViewModel.CompositesViewModel;

namespace Solrotec.LossReserving.CompositeManager.View {
  public partial class CompositePreview : UserControl, IDisposable {

    private delegate void CellOperation(CompositeCell cell);
    private const int margin = 5;

    private CompositeCell currentTarget = null;
    /// <summary>
    /// Mirrors ContentGrid's cells by row and column; AdjustGridChildren rebuilds it and GetCellAt
    /// reads it.
    /// </summary>
    private CompositeCell[,] cellMatrix = null;
    private CompositeCell zoomedCell = null;
    /// <summary>
    /// Saved position of the zoomed cell, restored on unzoom.
    /// </summary>
    private int zoomedRow, zoomedColumn;
    private bool IsDirty = false;
    int _numCols = 0;
    int _numRows = 0;
    /// <summary>
    /// Filled from the first view that reports a segment; it also sets Title.
    /// </summary>
    private string segmentName;

    public CompositeEditorVM ViewModel { get; set; }
    public string Title { get; set; }

    private CompositeManager Manager => (CompositeManager)CompositeManager.Instance;

    public CompositePreview(CompositeEditorVM compositeEditorVm)
    {
      ViewModel = compositeEditorVm;
      InitializeComponent();
      // With both counts still zero, this builds an empty cell matrix; the call below, after the
      // counts are read, builds the real grid.
      ResizeGrid(_numRows, _numCols);

      _numRows = compositeEditorVm.RowCount;
      _numCols = compositeEditorVm.ColumnCount;
            compositeEditorVm.Components.CollectionChanged += OnComponentListChanged;
      ResizeGrid(_numRows, _numCols);
      Loaded += LoadedHandler;
      Unloaded += UnloadedHandler;
      // Background priority defers loading the cells until the dispatcher has handled
      // higher-priority work, such as layout and rendering of the new control.
      Dispatcher.BeginInvoke(new Action(Initialize), System.Windows.Threading.DispatcherPriority.Background);
    }

    private void Initialize()
    {
      foreach(CompositeElement c in ViewModel.Components)
      {
        var cell = GetCellAt(c.Row, c.Column);
        cell.Token = c.Token;
        // InitializeCell is not awaited, so the views for all elements are created concurrently
        // and each cell fills when its own view is ready.
        InitializeCell(cell);
      }
    }

    private async Task InitializeCell(CompositeCell cell)
    {
      // ConfigureAwait(true) resumes on the UI thread, which SetView needs because it touches
      // controls.
      var content = await Manager.CreateWindow(cell.Token).ConfigureAwait(true);

      // The lookup is retried on each completion until a view reports a segment. A segment "West"
      // with composite name "Auto" gives "West > Auto". An empty segment name gives just the
      // composite name and stops further lookups.
      if (segmentName == null)
      {
                segmentName = TryGetSegmentName(content);
                if (string.IsNullOrWhiteSpace(segmentName))
                {
                    Title = ViewModel.Name;
                }
                else
                {
                    Title = segmentName + " > " + ViewModel.Name;
                }
            }
      cell.SetView(content);
    }

    /// <summary>
    /// Elements outside the grid are skipped and the given name is returned unchanged. Callers here
    /// pass string.Empty, so no segment lookup happens from them and Title is not changed.
    /// </summary>
    private async Task<string> UpdateCell(CompositeElement c, string segmentName)
    {
      var cell = GetCellAt(c.Row, c.Column);
      if (cell == null)
        return segmentName;
      cell.Token = c.Token;
      var content = await Manager.CreateWindow(cell.Token).ConfigureAwait(true);
      if (segmentName == null)
        segmentName = TryGetSegmentName(content);
      cell.SetView(content);
      return segmentName;
    }

    /// <summary>
    /// Each UpdateCell is awaited, so views are created one after another; Replace and Move actions
    /// are ignored.
    /// </summary>
    private async void OnComponentListChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          foreach (CompositeElement c in e.NewItems)
            await UpdateCell(c, string.Empty).ConfigureAwait(true);
          return;
        case NotifyCollectionChangedAction.Remove:
          // Removed elements clear and dispose the view model of their cell; elements outside the
          // grid are ignored through the null check.
          foreach (CompositeElement c in e.OldItems)
            GetCellAt(c.Row, c.Column)?.ClearView(true);
          return;
        case NotifyCollectionChangedAction.Reset:
          // Reset refills the cells that have an element and then clears every other cell. In a
          // 2x2 grid with elements at (0,0) and (1,1), the cells at (0,1) and (1,0) are cleared.
          // The current grid size is used; it is not read again from the view model.
          var filled = new bool[_numRows, _numCols];
          foreach (CompositeElement ce in (IEnumerable<CompositeElement>)sender)
          {
            await UpdateCell(ce, string.Empty).ConfigureAwait(true);
            // Checking the cell first keeps an element outside the grid from indexing past the
            // bounds of the filled array.
            if (GetCellAt(ce.Row, ce.Column) != null)
              filled[ce.Row, ce.Column] = true;
          }
          for (int row = 0; row < _numRows; row++)
            for (int col = 0; col < _numCols; col++)
              if (!filled[row, col])
                GetCellAt(row, col).ClearView(true);
          return;
      }
    }

    private string TryGetSegmentName(Control control)
    {
      if (control == null) return null;

      // The control is checked before its data context here, the opposite order to the title
      // lookup in CompositeCell.
      var vm = control as ISupportTitle ?? (control.DataContext as ISupportTitle);
      if (vm == null) return null;

      return vm.SegmentName;
    }


    private CompositeCell GetCellAt(int row, int column)
    {
      // Returns null before the first grid build and for any negative or out-of-range position.
      if (cellMatrix == null || row < 0 || column < 0)
        return null;
      if (row < cellMatrix.GetLength(0) && column < cellMatrix.GetLength(1))
        return cellMatrix[row, column];
      return null;
    }

    private void LoadedHandler(object sender, RoutedEventArgs e)
    {

    }

    private void UnloadedHandler(object sender, RoutedEventArgs e)
    {
      // ClearView without its flag keeps the view models alive, and the cells stay in the grid.
      ClearContent();
    }

    private void ClearContent() {
      foreach (CompositeCell c in ContentGrid.Children.OfType<CompositeCell>())
        c.ClearView();
    }

    #region IDisposable Support

    private bool disposedValue = false;

    protected virtual void Dispose(bool disposing) {
      if (!disposedValue) {
        if (disposing) {
          DisposeCells();
        }
        disposedValue = true;
      }
    }

    private void DisposeCells() {
      // The cells are copied to a list before Children is cleared, then each one is disposed,
      // which disposes the view models they host.
      var items = ContentGrid.Children.OfType<CompositeCell>().ToList();
      ContentGrid.Children.Clear();
      foreach (var c in items)
        c?.Dispose();
    }

    public void Dispose() {
      Dispose(true);
    }
    #endregion

    private void ResizeGrid(int newRows, int newColumns) {
      // IsInitialized becomes true during InitializeComponent, so calls made before it have no
      // effect.
      if (!IsInitialized)
        return;

      AdjustGridChildren(newRows, newColumns);
      AdjustGridRows(newRows);
      AdjustGridColumns(newColumns);

      IsDirty = true;
    }

    private void AdjustGridColumns(int newNumberOfColumns)
    {
      // ensure there are no extra columns (too many)
      int columnCount = ContentGrid.ColumnDefinitions.Count;
      while (columnCount > newNumberOfColumns)
      {
        --columnCount;
        ContentGrid.ColumnDefinitions.RemoveAt(columnCount);
      }
      // then fill in the missing columns
      // this is an alternative to something like ContentGrid.ColumnDefinitions.AddRange(...);
      while (columnCount < newNumberOfColumns)
      {
        ContentGrid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Star) });
        ++columnCount;
      }
    }

    private void AdjustGridRows(int newNumberOfRows)
    {
      // ensure there are no extra rows (too many)
      int rowCount = ContentGrid.RowDefinitions.Count;
      while (rowCount > newNumberOfRows)
      {
        --rowCount;
        ContentGrid.RowDefinitions.RemoveAt(rowCount);
      }
      // then fill in the missing rows
      while (rowCount < newNumberOfRows)
      {
        ContentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.0, GridUnitType.Star) });
        ++rowCount;
      }
    }

    private void AdjustGridChildren(int newRows, int newColumns)
    {
      // Delete all extra cells
      CompositeCell[,] newMatrix = new CompositeCell[newRows, newColumns];
      // Iterating backwards keeps RemoveAt from shifting children not yet visited. A cell outside
      // the new bounds, or a second cell at the same position, is removed from the grid.
      for (int i = ContentGrid.Children.Count - 1; i >= 0; i--)
      {
        CompositeCell cell = ContentGrid.Children[i] as CompositeCell;
                if (cell != null)
                {
        int row = Grid.GetRow(cell);
        int col = Grid.GetColumn(cell);
        if (row < newRows && col < newColumns && newMatrix[row, col] == null)
          newMatrix[row, col] = cell;
        else
          ContentGrid.Children.RemoveAt(i);
      }
      }

      // and create all missing ones
      for (int r = 0; r < newRows; r++)
      for (int c = 0; c < newColumns; c++)
      {
        // Each missing position gets a new read-only cell. Every cell has right and bottom
        // margins, and cells in the first column or first row add a left or top margin, which
        // gives 5-pixel gaps throughout: (0,0) gets 5,5,5,5 and (1,2) gets 0,0,5,5.
        CompositeCell cell = newMatrix[r, c];
        if (cell == null)
        {
            cell = new CompositeCell
            {
                DeleteButtonVisibility = Visibility.Collapsed, ReadOnly = true
            };
            Grid.SetColumn(cell, c);
          Grid.SetRow(cell, r);
          if (c == 0)
            cell.Margin = new Thickness(margin, r == 0 ? margin : 0, margin, margin);
          else
            cell.Margin = new Thickness(0   , r == 0 ? margin : 0, margin, margin);
          newMatrix[r, c] = cell;
          ContentGrid.Children.Add(cell);
        }
      }
      cellMatrix = newMatrix;
    }

    /// <summary>
    /// Acts as a toggle: while any cell is zoomed, each call unzooms that cell whatever the
    /// parameter is. A call whose parameter has no view does nothing, even when a cell is zoomed.
    /// </summary>
    private void ZoomIn(object sender, ExecutedRoutedEventArgs e) {
      CompositeCell cell = e.Parameter as CompositeCell;
      if (cell == null || !cell.HasView)
        return;

      if (zoomedCell != null)
        UnzoomCell(zoomedCell);
      else
        ZoomCell(cell);
    }

    /// <summary>
    /// Restores the saved row and column and a single span, shows every cell again and turns
    /// scaling back on.
    /// </summary>
    private void UnzoomCell(CompositeCell cell) {
      Grid.SetColumn(cell, zoomedColumn);
      Grid.SetColumnSpan(cell, 1);
      Grid.SetRow(cell, zoomedRow);
      Grid.SetRowSpan(cell, 1);
      foreach (CompositeCell c in ContentGrid.Children.OfType<CompositeCell>())
        c.Visibility = Visibility.Visible;
      zoomedCell.IsScaled = true;
      zoomedCell = null;
    }

    /// <summary>
    /// Saves the cell's position, turns its scaling off so content draws at full size, hides all
    /// other cells and spans it from (0,0) across every current row and column.
    /// </summary>
    private void ZoomCell(CompositeCell cell) {
      zoomedCell = cell;
      zoomedRow = Grid.GetRow(cell);
      zoomedColumn = Grid.GetColumn(cell);
      zoomedCell.IsScaled = false;
      foreach (CompositeCell c in ContentGrid.Children.OfType<CompositeCell>())
        c.Visibility = Visibility.Hidden;
      zoomedCell.Visibility = Visibility.Visible;
      Grid.SetColumn(zoomedCell, 0);
      Grid.SetColumnSpan(zoomedCell, ContentGrid.ColumnDefinitions.Count);
      Grid.SetRow(zoomedCell, 0);
      Grid.SetRowSpan(zoomedCell, ContentGrid.RowDefinitions.Count);
    }

    private void OpenExternal(object sender, ExecutedRoutedEventArgs e) {
      // Cells without a view are not opened.
      if (!(e.Parameter is CompositeCell cell) || !cell.HasView)
        return;
        OpenExternalWindowHelper.OpenExternal(cell);
    }
      }
}
