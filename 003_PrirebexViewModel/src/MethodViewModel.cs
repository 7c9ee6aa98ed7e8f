/*
 * Presents a method or report model as a grid for a table control, with one header row, one header
 * column, data rows from the model's axis, and optional aggregate rows below them. The columns
 * come from the model's columns after filtering, and may be followed by auto-selector columns.
 * Model and auto-selector updates are observed on the view model's scheduler. They rebuild the
 * column map and push a CellRegion through DataChanged so views re-read cells. Grid coordinates
 * passed in from outside include the header row and column, and are shifted down by one before
 * reaching the model.
 */
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Prirebex.ViewModel.Interactions;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Windows.Input;

namespace Prirebex.ViewModel
{
	public class MethodViewModel : TableViewModel<IMethodModel>, ITableViewModel
	{
		/// <summary>
		/// Separator line placed under titles in column headers and the corner cell.
		/// </summary>
		private static readonly string underline = new string('–', 5);

		private bool _isReadOnly;
		private bool _hasHiddenColumns;
		private bool _hasWeightColumns;
		/// <summary>
		/// Map from displayed column positions to model columns; null until the constructor's
		/// UpdateColumnList runs, and every column lookup depends on it.
		/// </summary>
		private VisibleColumn[] visibleColumns;
		private readonly IMethodModel model;
		private IAutoSelector _autoSelector;
		private ISeriesModel currentColumn;
		private ExtraRow[] _extraRows;
		private DelegateCommand _openSettingsCommand;
		private DelegateCommand<IEnumerable<CellPosition>> _removeAutoSelectCommand;
		private DelegateCommand<IEnumerable<CellPosition>> _setAutoSelectCommand;
		private DelegateCommand<IEnumerable<CellPosition>> _setOverrideCommand;
		private bool _showHiddenColumns = true;
		private bool _showWeightColumns = true;
		private bool _showExtendedSelection = true;
		private bool _showNonWeightColumns = true;
		private Subject<CellRegion> _dataChanged = new Subject<CellRegion>();
		/// <summary>
		/// Grid column index, including the header column; -1 until a cell is reported current.
		/// </summary>
		private int currentColumnIndex = -1;
		private readonly InteractionRequest<TableNotification> _openSettingsRequest = new InteractionRequest<TableNotification>();

		public MethodViewModel(IMethodModel model) : base(model.Segment)
		{
			_openSettingsCommand = new DelegateCommand(OpenSettings, CanOpenSettings);
			_removeAutoSelectCommand = new DelegateCommand<IEnumerable<CellPosition>>(RemoveAutoSelect, CanRemoveAutoSelect);
			_setAutoSelectCommand = new DelegateCommand<IEnumerable<CellPosition>>(SetAutoSelect, CanSetAutoSelect);
			_setOverrideCommand = new DelegateCommand<IEnumerable<CellPosition>>(SetOverride, CanSetOverride);
			this.model = model;
			_autoSelector = model.AutoSelector;

			// Auto-selector updates are merged in so that they take the same refresh path;
			// VerifyColumnCount runs before the subscriber, so the column map can be rebuilt
			// first.
			var updates = model.Updated.ObserveOn(GetScheduler());
			if (_autoSelector != null)
				updates = updates.Merge(_autoSelector.Updated.Do(tu => VerifyColumnCount()));

			UpdateColumnTypeAvailability();
			CompositeDisposable.Add(_dataChanged);
			CompositeDisposable.Add(updates.Subscribe(
				tableUpdate =>
					{
						switch (tableUpdate.UpdateType)
						{
							// Unknown is handled as a full refresh of titles, aggregate rows and
							// columns before the common notifications below.
							case RpUpdateType.Unknown:
								OnPropertyChanged("Title");
								OnPropertyChanged("Name");
								OnPropertyChanged("ShortName");
								UpdateColumnTypeAvailability();
								UpdateColumnList();
								break;
							case RpUpdateType.Deleted:
								// Deleted returns early, so the footnote and data-change
								// notifications are skipped.
								IsDeleted = true;
								return;
						}
						OnPropertyChanged("Footnote");
						openSource.RaiseCanExecuteChanged();

						_dataChanged.OnNext(new CellRegion());
					},
				() => _dataChanged.OnCompleted()));
			// Builds visibleColumns; this must happen before anything reads ColumnCount or
			// resolves a column.
			UpdateColumnList();

			if (_autoSelector != null)
				CompositeDisposable.Add(_autoSelector.SegmentFormulaChanged.Subscribe(SelectedSegmentFormulaUpdated));
		}

		protected override void Dispose(bool disposing)
		{
			// Marks the instance disposed at most once; the base cleanup, including the
			// subscriptions, runs only on an explicit dispose.
			if (!IsDisposed)
			{
				if (disposing)
				{
					base.Dispose(disposing);
				}
				IsDisposed = true;
			}
		}

		/// <summary>
		/// Builds the aggregate rows in a fixed order: Total, Average, then the Linear and
		/// Exponential groups, each with a label row of function None and three component rows. Ten
		/// is the most that can be produced. Example: DisplayTotals with Sum and Linear available
		/// gives Total plus four Linear rows, five in all.
		/// </summary>
		private IEnumerable<ExtraRow> GenerateEntraRows(IMethodModel model)
		{
			var extraRows = new List<ExtraRow>(10);

			// Total needs both DisplayTotals and the Sum flag; the other groups depend only on
			// their flag.
			if (model.DisplayTotals && (model.AvailableAggregates & AggregateFunctions.Sum) != 0)
				extraRows.Add(new ExtraRow {Function = AggregateFunctions.Sum, Header = "Total"});
			if ((model.AvailableAggregates & AggregateFunctions.Mean) != 0)
				extraRows.Add(new ExtraRow {Function = AggregateFunctions.Mean, Header = "Average"});
			if ((model.AvailableAggregates & AggregateFunctions.Linear) != 0)
			{
				extraRows.Add(new ExtraRow {Function = AggregateFunctions.None, Header = "Linear Fit:"});
				extraRows.Add(new ExtraRow {Function = AggregateFunctions.Linear, Header = "Slope", SubIndex = 0, FormatOverride = "N", SuppressSymbols = true});
				extraRows.Add(new ExtraRow {Function = AggregateFunctions.Linear, Header = "Intercept", SubIndex = 1});
				extraRows.Add(new ExtraRow {Function = AggregateFunctions.Linear, Header = "R Squared", SubIndex = 2, FormatOverride = "N", SuppressSymbols = true});
			}
			if ((model.AvailableAggregates & AggregateFunctions.Exponential) != 0)
			{
				extraRows.Add(new ExtraRow {Function = AggregateFunctions.None, Header = "Exponential Fit:"});
				extraRows.Add(new ExtraRow {Function = AggregateFunctions.Exponential, Header = "Trend (%)", SubIndex = 0, FormatOverride = "P", SuppressSymbols = true});
				extraRows.Add(new ExtraRow {Function = AggregateFunctions.Exponential, Header = "Intercept", SubIndex = 1});
				extraRows.Add(new ExtraRow {Function = AggregateFunctions.Exponential, Header = "R Squared", SubIndex = 2, FormatOverride = "N", SuppressSymbols = true});
			}

			return extraRows;
		}

		public int NumberOfExtraRows()
		{
			// Zero before UpdateColumnTypeAvailability has generated the rows.
			if (_extraRows == null)
				return 0;

			return _extraRows.Count();
		}

		public bool ShowHiddenColumns
		{
			get { return _showHiddenColumns; }
			set
			{
				// Each filter toggle rebuilds the column map only on a real change, then signals
				// the grid to re-read.
				if (SetProperty(ref _showHiddenColumns, value))
				{
					UpdateColumnList();
					_dataChanged.OnNext(new CellRegion());
				}
			}
		}

		public bool ShowWeightColumns
		{
			get { return _showWeightColumns; }
			set
			{
				if (SetProperty(ref _showWeightColumns, value))
				{
					UpdateColumnList();
					_dataChanged.OnNext(new CellRegion());
				}
			}
		}

		public bool ShowNonWeightColumns
		{
			get { return _showNonWeightColumns; }
			set
			{
				// Without an auto-selector the setter does nothing, and the value keeps its prior
				// state.
				if (_autoSelector == null || !SetProperty(ref _showNonWeightColumns, value)) return;

				UpdateColumnList();
				_dataChanged.OnNext(new CellRegion());
			}
		}

		public bool ShowExtendedSelection
		{
			get { return _showExtendedSelection; }
			set
			{
				if (SetProperty(ref _showExtendedSelection, value))
				{
					UpdateColumnList();
					_dataChanged.OnNext(new CellRegion());
				}
			}
		}

		public bool IsReadOnly
		{
			get { return _isReadOnly; }
			set
			{
				// The three cell commands check IsReadOnly in their Can methods, so they must be
				// re-queried when it changes.
				if (SetProperty(ref _isReadOnly, value))
				{
					_setOverrideCommand.RaiseCanExecuteChanged();
					_setAutoSelectCommand.RaiseCanExecuteChanged();
					_removeAutoSelectCommand.RaiseCanExecuteChanged();
					// Entering read-only mode resets the auto-selector to its defaults.
					if(value)
					{
						model?.AutoSelector?.ResetDefaults();
					}
				}
			}
		}

		public bool HasHiddenColumns
		{
			get { return _hasHiddenColumns; }
			private set { SetProperty(ref _hasHiddenColumns, value); }
		}

		public bool HasWeightColumns
		{
			get { return _hasWeightColumns; }
			private set { SetProperty(ref _hasWeightColumns, value); }
		}

		public IInteractionRequest OpenSettingsRequest => _openSettingsRequest;
		public ICommand OpenSettingsCommand => _openSettingsCommand;
		public ICommand RemoveAutoSelectCommand => _removeAutoSelectCommand;
		public ICommand SetAutoSelectCommand => _setAutoSelectCommand;
		public ICommand SetOverrideCommand => _setOverrideCommand;

		private void OpenSettings()
		{
			// Settings can only be opened for summary reports, matching CanOpenSettings.
			if (model.IsSummaryReport)
				_openSettingsRequest.Raise(new TableNotification(model.Segment, model.Segment.GetReference(model.CatalogRef.RPID)));
		}

		private bool CanOpenSettings()
		{
			return model.IsSummaryReport;
		}

		/// <summary>
		/// Clears the selection only for rows whose current selected source is the column the user
		/// pointed at.
		/// </summary>
		private void RemoveAutoSelect(IEnumerable<CellPosition> cells)
		{
			foreach (var cell in GetReferencedSources(cells))
			{
				if (_autoSelector.GetSelectedSource(cell.Key) == cell.Value)
					_autoSelector.SetSelectedSource(cell.Key, null);
			}
		}

		/// <summary>
		/// Enabled when at least one referenced row already selects its column, which is the
		/// reverse of CanSetAutoSelect.
		/// </summary>
		private bool CanRemoveAutoSelect(IEnumerable<CellPosition> cells)
		{
			return
				_autoSelector != null &&
				!IsReadOnly &&
				GetReferencedSources(cells).Any(kvp => _autoSelector.GetSelectedSource(kvp.Key) == kvp.Value);
		}

		private void SetAutoSelect(IEnumerable<CellPosition> cells)
		{
			foreach (var cell in GetReferencedSources(cells))
				_autoSelector.SetSelectedSource(cell.Key, cell.Value);
		}

		private bool CanSetAutoSelect(IEnumerable<CellPosition> cells)
		{
			return
				_autoSelector != null &&
				!IsReadOnly &&
				GetReferencedSources(cells).Any(kvp => _autoSelector.GetSelectedSource(kvp.Key) != kvp.Value);
		}

		/// <summary>
		/// Copies each referenced column's value for that row into the auto-selector's Override
		/// series.
		/// </summary>
		private void SetOverride(IEnumerable<CellPosition> cells)
		{
			foreach (var cell in GetReferencedSources(cells))
				_autoSelector.Override.SetValue(cell.Key, cell.Value.GetValue(cell.Key));
		}

		private bool CanSetOverride(IEnumerable<CellPosition> cells)
		{
			return
				_autoSelector != null &&
				!IsReadOnly &&
				GetReferencedSources(cells).Any();
		}

		/// <summary>
		/// Requires a calculated segment definition and an auto-selector; ChangeSegmentFormula
		/// checks the same two conditions again.
		/// </summary>
		protected override bool CanChangeSegmentFormula()
		{
			return model.Segment.CalculatedSegmentDefinition != null && _autoSelector != null;
		}

		protected override void ChangeSegmentFormula()
		{
			var calculatedSegmentDefinition = model?.Segment?.CalculatedSegmentDefinition;
			if (calculatedSegmentDefinition == null || _autoSelector == null)
				return;

			ChangeSegmentFormula(_autoSelector.SourceSegment, calculatedSegmentDefinition.Sources);
		}

		protected override void SelectedSegmentFormulaUpdated(string newFormula)
		{
			base.SelectedSegmentFormulaUpdated(newFormula);
			// Once a source segment is chosen the grid becomes read-only, which also resets the
			// auto-selector defaults through IsReadOnly.
			IsReadOnly = _autoSelector.SourceSegment != null;
		}

		protected override void UpdateSourceSegmentReference(SourceSegmentReference segRef)
		{
			if (_autoSelector != null)
				_autoSelector.SourceSegment = segRef;
		}

		/// <summary>
		/// Returns the list of columns referenced by the given cells, with the key corresponding
		/// to the zero-based row index of the referenced cell and the value being the referenced column
		/// </summary>
		private Dictionary<int, ISeriesModel> GetReferencedSources(IEnumerable<CellPosition> cells)
		{
			// Cells are in grid coordinates, so row and column are shifted down by one and header
			// cells become negative and are skipped.
			var numberOfCols = ColumnCount;
			var colsByRow = new Dictionary<int, ISeriesModel>();
			foreach (var cell in cells)
			{
				var row = cell.Row - 1;
				var col = cell.Column - 1;
				// Only the first usable cell in each row is kept. Example: cells at grid row 2,
				// columns 3 and 5, both on reference-source columns, yield key 1 mapped to the
				// column at index 2.
				if (row < 0 || col < 0 || col >= numberOfCols || colsByRow.ContainsKey(row))
					continue;

				var colModel = GetVisibleColumn(col)?.Item1;
				// Columns that are not reference sources are skipped without claiming the row, so
				// a later cell in the same row can still supply it.
				if (colModel != null && colModel.IsReferenceSource)
					colsByRow[row] = colModel;
			}
			return colsByRow;
		}

		public override void NotifyCurrentCellChanged(int rowIndex, int columnIndex)
		{
			// Changing the current column only for data columns leaves currentColumn as it was for
			// the header column or for -1.
			currentColumnIndex = columnIndex;
			if (columnIndex > 0)
				SetProperty(ref currentColumn, columnIndex > 0 ? GetVisibleColumn(columnIndex - 1).Item1 : null);

			// The open-source command's availability depends on the current column, so it is
			// re-queried.
			openSource.RaiseCanExecuteChanged();
		}

		private void UpdateColumnTypeAvailability()
		{
			_extraRows = GenerateEntraRows(model).ToArray();

			// These flags are taken from all model columns, regardless of the current filters.
			HasHiddenColumns = model.Columns.Any(c => c.IsHidden);
			HasWeightColumns = model.Columns.Any(c => c.Type == SeriesType.Weight);
		}

		private void VerifyColumnCount()
		{
			// Compares the column map with the model's unfiltered column count, and rebuilds the
			// map whenever the two differ.
			if (visibleColumns.Length != model.Columns.Count)
			{
				UpdateColumnTypeAvailability();
				UpdateColumnList();
			}
		}

		private void UpdateColumnList()
		{
			var columns = model.Columns;
			var nCols = columns.Count;
			var visibleColumnList = new List<VisibleColumn>(nCols);
			var visibleIndex = 0;
			// Columns that pass the filter get a 1-based display number, counted over non-hidden
			// columns only; hidden ones get -1. Example: shown, hidden, shown gives (0,1), (1,-1),
			// (2,2).
			for (var i = 0; i < nCols; ++i)
			{
				var c = columns[i];
				if (!ColumnFilter(c)) continue;

				var isHidden = c.IsHidden;
				if (!isHidden) visibleIndex++;
				visibleColumnList.Add(new VisibleColumn { Index = i, VisibleIndex = isHidden ? -1 : visibleIndex});
			}
			visibleColumns = visibleColumnList.ToArray();

			OnPropertyChanged("ColumnCount");
			// Clamps the current column to the new map. Example: current index 5 with 3 columns
			// becomes 2; with no columns it becomes -1, and the current column is left unchanged.
			NotifyCurrentCellChanged(0, Math.Min(currentColumnIndex, visibleColumns.Length - 1));
		}

		private bool ColumnFilter(ISeriesModel column)
		{
			switch (column.Type)
			{
				case SeriesType.Hidden:
					// Columns of type Hidden need both the hidden toggle and the non-weight
					// toggle; weight columns depend only on their own toggle.
					return _showHiddenColumns && IncludeNormalColumns();
				case SeriesType.Weight:
					return _showWeightColumns;
				default:
					return IncludeNormalColumns();
			}
		}

		private bool IncludeNormalColumns()
		{
			return ShowNonWeightColumns;
		}

		public ISeriesModel CurrentColumn => !model.IsDisposed() ? currentColumn : null;

		protected override bool HasDependencies()
		{
			// Fills the inherited sources from the current column, and uses NoSources when there
			// is none.
			sources = currentColumn?.SourceTables.ToList() ?? NoSources;
			return sources.Any();
		}

		/// <summary>
		/// Axis rows plus one header row plus any aggregate rows.
		/// </summary>
		public override int RowCount => model.Axis.Count + 1 + (_extraRows != null ? _extraRows.Length : 0);

		/// <summary>
		/// Filtered columns plus the header column, plus the selection columns when an
		/// auto-selector exists and non-weight columns are shown.
		/// </summary>
		public override int ColumnCount => visibleColumns.Length + 1 +
			(_autoSelector != null && IncludeNormalColumns() ? SelectionColumnCount : 0);

		/// <summary>
		/// Three columns (AutoSelected, Override, Target) with extended selection, otherwise only
		/// Target.
		/// </summary>
		private int SelectionColumnCount => (ShowExtendedSelection ? 3 : 1);

		public void GetCellInfo(int row, int column, ref CellData cell)
		{
			// Coordinates beyond the grid produce a disabled cell instead of an exception.
			if (row >= RowCount || column >= ColumnCount)
			{
				Disabled(ref cell);
				return;
			}

			// Shifts out the header row and column. Example: grid (3, 2) reads data row 2, column
			// 1, and grid (0, 0) is the corner, passed as row -1.
			if (column == 0)
				GetRowHeaderCell(row - 1, ref cell);
			else if (row == 0)
				GetColumnHeaderCell(column - 1, ref cell);
			else
				GetDataCell(row - 1, column - 1, ref cell);
		}

		/// <summary>
		/// Returns the column model together with its display number; indexes past the filtered
		/// columns map to the auto-selector series.
		/// </summary>
		private Tuple<ISeriesModel, int> GetVisibleColumn(int idx)
		{
			if (idx < visibleColumns.Length)
				return Tuple.Create(model.Columns[visibleColumns[idx].Index], visibleColumns[idx].VisibleIndex);

			idx -= visibleColumns.Length;
			// Numbering continues after the last entry's display number. Example: last number 4
			// gives AutoSelected 5, Override 6, Target 7. If the last entry is hidden (-1),
			// numbering starts at 0.
			var firstValue = (visibleColumns.Length == 0 ? 1 : visibleColumns.Last().VisibleIndex + 1);
			if (ShowNonWeightColumns)
			{
				if (!ShowExtendedSelection)
				{
					// Without extended selection, the single extra index 0 is moved to case 2
					// (Target), and the numbering offset is moved back so that Target still gets
					// firstValue.
					idx += 2;
					firstValue -= 2;
				}
				switch (idx)
				{
					case 0: return Tuple.Create<ISeriesModel, int>(_autoSelector.AutoSelected, firstValue + idx);
					case 1: return Tuple.Create<ISeriesModel, int>(_autoSelector.Override, firstValue + idx);
					case 2: return Tuple.Create<ISeriesModel, int>(_autoSelector.Target, firstValue + idx);
				}
			}
			// Also reached when non-weight columns are hidden, since no selection columns exist
			// then.
			throw new IndexOutOfRangeException();
		}

		protected override void GetNonHeaderCell(int row, int column, ref CellData cell)
		{
			GetDataCell(row, column, ref cell);
		}

		private void GetDataCell(int row, int column, ref CellData cell)
		{
			if (row < 0)
				throw new IndexOutOfRangeException();

			var c = GetVisibleColumn(column).Item1;
			var state = CellState.HasValue;
			DoubleValue val = Double.NaN;
			var isChangeable = false;

			// Rows past the axis belong to the aggregate rows.
			if (row >= model.Axis.Count)
			{
				GetExtraRowCell(c, row - model.Axis.Count, ref cell);
				return;
			}

			state = c.GetCellState(row);
			val = c.GetValue(row);
			
			// Values in the first data row are passed to SetValue as not changeable.
			isChangeable = row > 0;
			
			cell.Comment = c.GetCellNote(row);

			// A cell in the HasValue state is shown disabled; any other state shows its value,
			// read-only when the value is calculated.
			if (state == CellState.HasValue)
				Disabled(ref cell);
			else
			{
				cell.IsReadOnly = (state == CellState.IsCalculated);
				cell.SetValue(val, c.NumberFormat, isChangeable);
			}
			// Marks the cell that the auto-selector currently selects for its row.
			if (_autoSelector?.GetSelectedSource(row) == c)
				cell.Highlight = CellHighlight.Reference;
		}

		private void GetExtraRowCell(ISeriesModel column, int row, ref CellData cell)
		{
			if (_extraRows == null || row >= _extraRows.Length)
			{
				Disabled(ref cell);
				return;
			}
			cell.IsReadOnly = true;
			cell.IsHeader = true; // prevent selection
			var r = _extraRows[row];

			// The row's format replaces the column format only when one is set; SuppressSymbols is
			// passed through.
			cell.SetValue(column.GetAggregate(r.Function, r.SubIndex), r.FormatOverride ?? column.NumberFormat, r.SuppressSymbols);
		}

		private void GetColumnHeaderCell(int column, ref CellData cell)
		{
			cell.IsReadOnly = true;
			var sourceCol = GetVisibleColumn(column);
			// Cuts the title at the first run of five hyphens so that only the part above it
			// shows.
			var columnTitle = sourceCol.Item1.Title.Replace("\r", "");
			var underlinePosition = columnTitle.IndexOf("-----", StringComparison.Ordinal);
			if (underlinePosition >= 0)
				columnTitle = columnTitle.Substring(0, underlinePosition).Trim();

			// For cash-flow reports, titles other than totals are replaced by a month-end date:
			// the valuation date plus increment × (column + 1) months, moved to that month's last
			// day. Example: increment 3 at column index 1 gives 6 months later.
			if (IsCashFlowReport() && !columnTitle.StartsWith("Total"))
			{
				var paymentPatternIncrement = (int)model.Segment.PaymentPatternAgeIncrement;
				var valDate = model.Segment.ValuationDate.AddMonths(paymentPatternIncrement * (1 + column));
				valDate = new DateTime(valDate.Year, valDate.Month, DateTime.DaysInMonth(valDate.Year, valDate.Month));
				columnTitle = valDate.ToString(DisplaySettings.RowFormatDateFormatted);
			}

			// Three lines: the title, the separator, and the display number in parentheses, or
			// "(hidden)".
			var formattedTitle = String.Join("\n", new[] { columnTitle, underline, String.Format("({0})", sourceCol.Item2 < 0 ? "hidden" : sourceCol.Item2.ToString()) });
			cell.SetValue(formattedTitle);
		}


		private bool? _isCashFlowReport;

		private bool IsCashFlowReport()
		{
			// Computed once on first use and kept for the life of the view model.
			if (!_isCashFlowReport.HasValue)
			{
				var cols = model.Columns;

				// a report is treated as a CashFlow if it has Payout columns and no MatrixTotal columns
				_isCashFlowReport = cols != null &&
									cols.Any(c => c.Formula.Any(f => f.Internal.StartsWith("Payout")))
									&& !cols.Any(c => c.Formula.Any(f => f.Internal.StartsWith("MatrixTotal")));
			}

			return _isCashFlowReport.Value;
		}

		private void GetRowHeaderCell(int row, ref CellData cell)
		{
			cell.IsReadOnly = true;
			var axis = model.Axis;
			// Row -1 is the corner cell; the trailing non-breaking space line gives it the same
			// three lines as the column headers.
			if (row < 0)
			{
				cell.SetValue(axis.Name + "\n" + underline + "\n\u00A0");
				return;
			}
			
			if (axis.HasAllPrior && row == 0)
				cell.SetValue("Prior");
			else if (row < axis.Count)
			{
				// Absolute axes show period-end dates; other axes show their labels.
				var abs = axis as IAbsoluteAxis;
				if (abs != null)
					cell.SetValue(abs.GetPeriodEnd(row), "d");
				else
					cell.SetValue(axis.GetLabel(row));
			}
			else
			{
				var extraRow = row - axis.Count;
				// Reads _extraRows without a null check, so it relies on
				// UpdateColumnTypeAvailability having run in the constructor.
				if (extraRow >= _extraRows.Length)
					Disabled(ref cell);
				else
					cell.SetValue(_extraRows[extraRow].Header);
			}
		}

		public void BeginUpdate()
		{
			model.BeginUpdate();
		}

		public void EndUpdate()
		{
			model.EndUpdate();
		}

		protected override bool CanOpenGraph(string graphType)
		{
			return String.IsNullOrEmpty(graphType);
		}

		/// <summary>
		/// Cannot update a bool value in a method view model.
		/// </summary>
		public void UpdateValue(int row, int column, bool val)
		{
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Cannot update a string value in a method view model.
		/// </summary>
		public void UpdateValue(int row, int column, string val)
		{
			throw new InvalidOperationException();
		}

		public void UpdateValue(int row, int column, double val)
		{
			// Writes to the header row or header column are ignored.
			if (row > 0 && column > 0)
				UpdateDataCell(row - 1, column - 1, val);
		}

		private void UpdateDataCell(int row, int column, double val)
		{
			var c = GetVisibleColumn(column).Item1;
			//Performance: Only attempt to set the value if it is not calculated
			if (c.GetCellState(row) == CellState.Normal)
				c.SetValue(row, val);
		}

		public IObservable<CellRegion> DataChanged => _dataChanged;

		/// <summary>
		/// Return true if we have a formula to show for the given cell.
		/// </summary>
		public bool HasFormula(int row, int column)
		{
			return true;
		}

		public string GetFormula(int rowIndex, int columnIndex)
		{
			// The column index is in grid coordinates, so one is subtracted for the header column.
			return FormulaHelper.ToFormulaString(GetVisibleColumn(columnIndex - 1).Item1.Formula);
		}

		public override string Footnote => model.Footnote;

		protected override IEnumerable<ITableReference> GetFootnoteReferences()
		{
			return model.Columns.SelectMany(c => c.SourceTables).Distinct(TableReferenceComparer.Instance);
		}

		protected override int TableId => model.CatalogRef.RPID;

		public override string TableName => model.CatalogRef.Name;

		public override string Title => model.CatalogRef.Name;

		public override void InsertOrUpdateCellNote(int row, int col, string note)
		{
			// Like the other cell-note members, this takes grid coordinates and subtracts one for
			// the headers.
			GetVisibleColumn(col - 1).Item1.InsertOrUpdateCellNote(row - 1, note);// row -1 for header
		}

		public override void DeleteCellNote(int row, int col)
		{
			GetVisibleColumn(col - 1).Item1.DeleteCellNote(row - 1);
		}

		public override string GetCellNote(int row, int col)
		{
			return GetVisibleColumn(col - 1).Item1.GetCellNote(row - 1);
		}

		public override string ShortName => model.CatalogRef.ShortName;

		public string SegmentName => model.Segment.Name;

		public string LogicalFolder
		{
			get
			{
				switch (model.CatalogRef.ObjectType)
				{
					case DataObjectType.Method:
						return "Methods";

					case DataObjectType.Report:
						return "Reports";

					case DataObjectType.Table:
						return "Data";

					default:
						return model.CatalogRef.ObjectType.ToString();
				}
			}
		}

		/// <summary>
		/// Allows editing only on cells that are not read-only and lie in the last two grid
		/// columns. Example: ColumnCount 8 allows columns 6 and 7, which are Override and Target
		/// when extended selection is shown.
		/// </summary>
		public override bool CanEditCellNote(int row, int col)
		{
			var cellData = new CellData();
			GetCellInfo(row, col, ref cellData);
			if (cellData.IsReadOnly)
				return false;
			if (col < this.ColumnCount - 2)
				return false;

			return true;
		}

		public override bool CanDeleteCellNote(int row, int col)
		{
			return col != 0 && GetVisibleColumn(col - 1).Item1.HasCellNote(row - 1);
		}

		public override CatalogItemReference GetCatalogRef()
		{
			return model.CatalogRef;
		}

		public override bool HasCellNote(int row, int col)
		{
			return col != 0 && GetVisibleColumn(col - 1).Item1.HasCellNote(row - 1);
		}

		public string GetCellNote()
		{
			// Without an auto-selector there are no notes, so an empty string is returned.
			if (model.AutoSelector == null)
				return string.Empty;
			var sb = new StringBuilder();
			PrintCellNotes(sb, model.AutoSelector, i => FormatCellNoteHeader(i.Row, i.Col));
			return sb.ToString();
		}

		/// <summary>
		/// Produces the same labels as the row headers, except that dates go through FormatDate.
		/// </summary>
		protected string FormatCellNoteHeader(int row, int col)
		{
			var absAxis = model.Axis as IAbsoluteAxis;
			if (absAxis != null)
			{
				if (absAxis.HasAllPrior && row == 0)
					return "Prior";

				return FormatDate(absAxis.GetPeriodEnd(row));
			}


			if (model.Axis.HasAllPrior && row == 0)
				return "Prior";
			return model.Axis.GetLabel(row);
		}


		public void UpdateModel()
		{
			// Refreshes only comparison models: totals are recomputed first, then the aggregate
			// rows and the column map are rebuilt from them.
			var model = this.model as IComparisonModel;

			if (model != null)
			{
				this.model.UpdateDisplayTotals();
				UpdateColumnTypeAvailability();
				UpdateColumnList();
				OnPropertyChanged(nameof(UpdateModel));
			}
		}

		/// <summary>
		/// Dependent tracing is turned off for reports.
		/// </summary>
		public bool EnableTraceDependents => GetCatalogRef().ObjectType != DataObjectType.Report;

		/// <summary>
		/// Index points into model.Columns; VisibleIndex is the 1-based display number, or -1 for
		/// hidden columns.
		/// </summary>
		private struct VisibleColumn
		{
			public int Index;
			public int VisibleIndex;
		}

		/// <summary>
		/// Describes one aggregate row. Function None marks a group label row, and SubIndex picks a
		/// component of the aggregate.
		/// </summary>
		private struct ExtraRow
		{
			public AggregateFunctions Function { get; set; }
			public string Header { get; set; }
			public int SubIndex { get; set; }
			public string FormatOverride { get; set; }
			public bool SuppressSymbols { get; set; }
		}
	}
}
