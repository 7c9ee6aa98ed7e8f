/*
 * Presents an exhibit model as a spreadsheet-style grid in which grid row 0 and column 0 are
 * headers, the next rows hold the exposure-by-development triangle, and block rows (statistics,
 * selected and interpolated factors, tail factor, ratios) follow below, laid out by a row index
 * rebuilt on model updates and display changes. GetCellInfo turns grid coordinates into zero-based
 * model coordinates and fills CellData. Commands for overrides, default references, smoothing
 * ranges, exclusions, diagonal highlighting, tail factor analysis and factor limits act on the
 * passed cells or on the current selection. Model updates are observed on the view scheduler and
 * forwarded through DataChanged, and heat-map shading is recomputed per development column
 * whenever the view state turns it on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Prism.Interactivity.InteractionRequest;
using Prism.Commands;
using System.Windows.Input;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prism.Interactivity;
using Confirmation = Prism.Interactivity.InteractionRequest.Confirmation;
using Prirebex.Model.ReservePro;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.ComponentModel;
using Prirebex.ViewModel.Interactions;

namespace Prirebex.ViewModel
{
	public class ExhibitViewModel : TableViewModel<IExhibitModel>, ITableViewModel
	{
		public ExhibitType ExhibitType => _model.ExhibitType;

		/// <summary>
		/// Block display order used when the development axis adjusts by full periods;
		/// BuildBlockRowIndex walks it top to bottom, so changing the order here changes the
		/// on-screen order of the block rows.
		/// </summary>
		private static ExhibitBlockType[] blockOrderFull =
		{
			ExhibitBlockType.Development1,
			ExhibitBlockType.Development2,
			ExhibitBlockType.Additional,
			ExhibitBlockType.TailFactor,
			ExhibitBlockType.Selected,
			ExhibitBlockType.Interpolated,
			ExhibitBlockType.RatioToUltimate,
			ExhibitBlockType.InterpolatedRatioToUltimate,
		};

		/// <summary>
		/// Order used for any other axis adjustment; it is the full order without the two
		/// development statistics blocks.
		/// </summary>
		private static ExhibitBlockType[] blockOrderPartial =
		{
			ExhibitBlockType.Additional,
			ExhibitBlockType.TailFactor,
			ExhibitBlockType.Selected,
			ExhibitBlockType.Interpolated,
			ExhibitBlockType.RatioToUltimate,
			ExhibitBlockType.InterpolatedRatioToUltimate,
		};

		/// <summary>
		/// One display row below the triangle: the block it belongs to and the row within that
		/// block. A RelativeIndex of -1 marks the block's title row, which has no data and maps to
		/// no model reference.
		/// </summary>
		private struct BlockRowDescriptor
		{
			public ExhibitBlockType Block { get; set; }
			public int RelativeIndex { get; set; }
		}

		private readonly IExhibitModel _model;
		/// <summary>
		/// Rows shown below the triangle, indexed by grid row minus one minus the exposure count.
		/// It is replaced wholesale (never edited in place) on non-rename model updates and when
		/// DisplayDefaultAndManualSdf changes.
		/// </summary>
		List<BlockRowDescriptor> _blockRows;
		/// <summary>
		/// Backs DataChanged; a default CellRegion is pushed after each row-index rebuild or
		/// heat-map change, and the subject completes when the model's update stream completes.
		/// </summary>
		readonly Subject<CellRegion> _localSubject = new Subject<CellRegion>();
		readonly InteractionRequest<TailFactorAnalysisConfirmation> _openTailFactorAnalysisRequest =
			new InteractionRequest<TailFactorAnalysisConfirmation>();
		readonly InteractionRequest<Confirmation> _adjustLimitsRequest =
			new InteractionRequest<Confirmation>();
		private readonly DelegateCommand<IEnumerable<CellPosition>> _setOverrideCommand;
		private readonly DelegateCommand<IEnumerable<CellPosition>> _setDefaultCommand;
		private readonly DelegateCommand<IEnumerable<CellPosition>> _clearDefaultCommand;

		private readonly DelegateCommand<IEnumerable<CellPosition>> _setSmoothingLinearCommand;
		private readonly DelegateCommand<IEnumerable<CellPosition>> _setSmoothingExponentialCommand;
		private readonly DelegateCommand<IEnumerable<CellPosition>> _clearSmoothingCommand;

		private readonly DelegateCommand _setLimitsCommand;

		private readonly DelegateCommand _newTailAnalysis;
		private readonly DelegateCommand _editTailAnalysis;
		private readonly DelegateCommand _clearTailAnalysis;
		private readonly DelegateCommand _refreshTailAnalysis;
		private readonly DelegateCommand<object> _highlightDiagonalsCommand;
		private readonly DelegateCommand<object> _excludeElementsCommand;
		private readonly DelegateCommand<object> _includeElementsCommand;
		public delegate void SelectionChangeEventHandler(IEnumerable<CellPosition> cells);
		public event SelectionChangeEventHandler SelectionChangeEvent;
		private bool _displayDefaultAndManualSdf = true;
		private bool _isReadOnly;
		ExhibitViewState _state;
		/// <summary>
		/// One provider per development column, empty until RecalculateRanges runs;
		/// GetNonHeaderCell checks the column against this length, so an empty array means no
		/// shading.
		/// </summary>
		private HeatMapProvider[] _columnHeatMapProviders = new HeatMapProvider[0];

		public ExhibitViewModel(IExhibitModel model, ExhibitViewState state = null)
			: base(model.Segment)
		{
			// Commands are created before _model is set and before the row index is built, because
			// BuildBlockRowIndex ends by raising CanExecuteChanged on the tail-analysis commands.
			_setOverrideCommand = new DelegateCommand<IEnumerable<CellPosition>>(SetOverride, CanSetOverride);
			_setDefaultCommand = new DelegateCommand<IEnumerable<CellPosition>>(SetDefault, CanSetDefault);
			_clearDefaultCommand = new DelegateCommand<IEnumerable<CellPosition>>(ClearDefault, CanClearDefault);
			_setSmoothingLinearCommand = new DelegateCommand<IEnumerable<CellPosition>>(SetSmoothingLinear, CanSetSmoothingLinear);
			_setSmoothingExponentialCommand = new DelegateCommand<IEnumerable<CellPosition>>(SetSmoothingExponential, CanSetSmoothingExponential);
			_clearSmoothingCommand = new DelegateCommand<IEnumerable<CellPosition>>(ClearSmoothing, CanClearSmoothing);
			_highlightDiagonalsCommand = new DelegateCommand<object>(HighlightDiagonals, CanHighlightDiagonals);
			_excludeElementsCommand = new DelegateCommand<object>(ExcludeElements, CanExcludeElements);
			_includeElementsCommand = new DelegateCommand<object>(IncludeElements, CanIncludeElements);
			_newTailAnalysis = new DelegateCommand(CreateTailFactorAnalysis, CanCreateTailFactorAnalysis);
			_editTailAnalysis = new DelegateCommand(EditTailFactorAnalysis, HasTailFactorAnalysis);
			_clearTailAnalysis = new DelegateCommand(ClearTailFactorAnalysis, HasTailFactorAnalysis);
			_refreshTailAnalysis = new DelegateCommand(RefreshTailFactorAnalysis, CanRefreshTailFactorAnalysis);
			_setLimitsCommand = new DelegateCommand(SetFactorLimits, CanSetFactorLimits);
			_model = model;
			// ToList forces the iterator to run to its end, which is what triggers the
			// tail-analysis command refresh at the end of BuildBlockRowIndex.
			_blockRows = BuildBlockRowIndex().ToList();

			CompositeDisposable.Add(
				_model.Updated.ObserveOn(GetScheduler()).Subscribe(tu =>
				{
					// Renames and deletes return early, so only other update types rebuild the row
					// layout; once IsDeleted is set every later update is ignored.
					switch (tu.UpdateType)
					{
						case RpUpdateType.Rename:
							OnPropertyChanged("Title");
							OnPropertyChanged("Name");
							OnPropertyChanged("ShortName");
							OnPropertyChanged(nameof(HasFactorSeries));
							OnPropertyChanged(nameof(TfaButtonEnabled));
							return;
						case RpUpdateType.Delete:
							IsDeleted = true;
							return;
					}
					if (IsDeleted)
					{
						return;
					}
					// The block lengths may have changed, so the row index is rebuilt before
					// subscribers are told to redraw through the empty region pushed below.
					_blockRows = BuildBlockRowIndex().ToList();
					OnPropertyChanged(nameof(Footnote));
					openSource.RaiseCanExecuteChanged();
					_localSubject.OnNext(new CellRegion());
				},
				() =>
				{
					_localSubject.OnCompleted();
				}));
				CompositeDisposable.Add(model.SegmentFormulaChanged.Subscribe(SelectedSegmentFormulaUpdated));
			// A state object passed in may be shared with other view models, so its ShowHeatMap
			// changes are observed rather than read only once.
			_state = state ?? new ExhibitViewState();
			CompositeDisposable.Add(Observable.FromEventPattern<PropertyChangedEventArgs>(_state, "PropertyChanged")
				.Select(c => c.EventArgs.PropertyName).Subscribe(OnStateChanged));
			// Ranges must be computed after _state is assigned, since ShowHeatMap reads it.
			if (ShowHeatMap)
			{
				RecalculateRanges();
			}
		}

		public IInteractionRequest OpenTailFactorAnalysisRequest => _openTailFactorAnalysisRequest;
		public IInteractionRequest AdjustLimitsRequest => _adjustLimitsRequest;

		public override string Footnote => _model.Footnote;

		public bool ShowHeatMap
		{
			get => _state.ShowHeatMap;
			set => _state.ShowHeatMap = value;
		}

		/// <summary>
		/// NaN in DefaultFactor means no default; checking the box stores 1 and unchecking stores
		/// NaN, which also clears any other default value chosen through SetFactorLimits.
		/// </summary>
		public bool ForceDefault
		{
			get => !double.IsNaN(_model.DefaultFactor);
			set
			{
				_model.DefaultFactor = value ? 1 : double.NaN;
				OnPropertyChanged("ForceDefaultTip");
			}
		}

		public string ForceDefaultTip => ForceDefault
			? "Remove automatic 1.0 value from the default row" : "Set empty default cells to 1.0";

		public bool DisplayDefaultAndManualSdf
		{
			get => _displayDefaultAndManualSdf;
			set
			{
				// Changing this option changes how many Selected rows are listed (see
				// GetStartRow), so the row index is rebuilt and a redraw is requested only when
				// the value actually changes.
				if (SetProperty(ref _displayDefaultAndManualSdf, value, nameof(DisplayDefaultAndManualSdf)))
				{
					_blockRows = BuildBlockRowIndex().ToList();
					_localSubject.OnNext(new CellRegion());
				}
			}
		}

		public bool IsReadOnly
		{
			get => _isReadOnly;
			// Set only from SelectedSegmentFormulaUpdated, which makes the exhibit read-only
			// whenever a source segment is assigned.
			private set
			{
				if (SetProperty(ref _isReadOnly, value, nameof(IsReadOnly)))
				{
					_setOverrideCommand.RaiseCanExecuteChanged();
					_setDefaultCommand.RaiseCanExecuteChanged();
					_clearDefaultCommand.RaiseCanExecuteChanged();
					// On entering read-only mode the Selected and Interpolated factor series drop
					// their cell references.
					if (value)
					{
						_model.Interpolated?.ClearReferences();
						_model.Selected?.ClearReferences();
					}
				}
			}
		}

		/// <summary>
		/// Only ShowHeatMap changes are handled; ranges are recomputed just when shading turns on,
		/// and the redraw request goes out in both directions.
		/// </summary>
		private void OnStateChanged(string propertyName)
		{
			if (propertyName == nameof(ExhibitViewState.ShowHeatMap))
			{
				if (_state.ShowHeatMap)
				{
					RecalculateRanges();
				}
				OnPropertyChanged(nameof(ShowHeatMap));
				_localSubject.OnNext(new CellRegion());
			}
		}

		protected override IEnumerable<ITableReference> GetFootnoteReferences() => _model.SourceTables;

		protected override int TableId => _model.CatalogRef.RPID;

		public override string Title => _model.CatalogRef.Name;

		public override string ShortName => _model.CatalogRef.ShortName;

		public bool HasBlock(ExhibitBlockType blockType) =>
			_model.GetBlockLength(blockType) > 0;

		/// <summary>
		/// Triangle rows plus block rows plus one for the column header row; a null index counts as
		/// zero rows.
		/// </summary>
		public override int RowCount => _model.Segment.ExposureAxis.Count + (_blockRows?.Count ?? 0) + 1;

		/// <summary>
		/// Development columns plus one for the row header column.
		/// </summary>
		public override int ColumnCount => _model.Segment.DevelopmentAxis.Count + 1;

		public bool IsDevelopmentExhibit => _model.ExhibitType == ExhibitType.DevelopmentFactors;

		public int TriangleHeight => _model.ExposureAxis.Count;

		public int TriangleWidth => _model.DevelopmentAxis.Count;

		/// <summary>
		/// Receives zero-based coordinates (GetCellInfo has already removed the header row and
		/// column). Rows below the exposure count are handed to GetBlockRowCell with the triangle
		/// height subtracted.
		/// </summary>
		protected override void GetNonHeaderCell(int row, int column, ref CellData cell)
		{
			if (row < 0)
			{
				Disabled(ref cell);
				return;
			}
			IAbsoluteAxis rowAxis = _model.ExposureAxis;
			if (row < rowAxis.Count)
			{
				cell.IsReadOnly = true;
				double val = _model.GetValue(row, column);
				DoubleValue cellValue = new DoubleValue(val, false);
				// An existing highlight set by the caller is kept; the smoothing highlight is
				// applied only to a cell with no highlight yet.
				cell.SmoothedPosition = this._model.GetSmoothingRangePosition(ExhibitBlockType.Development1, row, column);
				if((cell.SmoothedPosition != SmoothingRangePosition.NoSmootingRange) && cell.Highlight == CellHighlight.None)
				{
					switch(cell.SmoothedPosition)
					{
						case SmoothingRangePosition.BeginningOfSmoothingRange:
							cell.Highlight = CellHighlight.SmoothedFirstCell;
							break;
						case SmoothingRangePosition.MiddleOfSmoothingRange:
							cell.Highlight = CellHighlight.SmoothedMiddleCell;
							break;
						case SmoothingRangePosition.EndOfSmoothingRange:
							cell.Highlight = CellHighlight.SmoothedLastCell;
							break;
					}
				}

				cell.SetValue(cellValue, _model.NumberFormat);
				cell.IsExcluded = _model.GetExcluded(row, column);
				// Shading skips NaN and values about equal to zero. The provider's index for the
				// value (limit 127) is shifted up by 127 before being stored as the background
				// index.
				if (_state.ShowHeatMap && !double.IsNaN(val) && !DoubleUtils.AboutEqual(val, 0)
					&& column < _columnHeatMapProviders.Length)
				{
					cell.BackgroundIndex = _columnHeatMapProviders[column].GetIndexInRange(val, 127) + 127;
				}
				ICellNoteContainer noteContainer = _model.GetCellNotes(ExhibitBlockType.Development1);
				cell.Comment = noteContainer.GetCellNote(row, column);
			}
			else
			{
				GetBlockRowCell(row - rowAxis.Count, column, ref cell);
			}
		}

		/// <summary>
		/// Iterator: emits a title row (RelativeIndex -1) and then the visible data rows for each
		/// non-empty block in display order, leaving out Development2 when the model suppresses
		/// statistics. For example, an Additional block of length 4 gives one title row and rows 0
		/// to 3; with 10 exposures they land at grid rows 11 to 15.
		/// </summary>
		private IEnumerable<BlockRowDescriptor> BuildBlockRowIndex()
		{
			// Get list of elements in correct order
			var blockOrder = _model.DevelopmentAxis.Adjustment == DateAdjustmentModeConstants.FullPeriods
				? blockOrderFull : blockOrderPartial;
			// Create descriptors for all other blocks
			foreach (ExhibitBlockType block in blockOrder.Where(c =>
				c != ExhibitBlockType.Development2 || !_model.SuppressStatistics))
			{
				int blockLength = _model.GetBlockLength(block);
				if (blockLength > 0)
				{
					yield return new BlockRowDescriptor
					{
						Block = block,
						RelativeIndex = -1
					};
					// GetStartRow may skip leading rows of the block, so relative indexes in the
					// index need not start at 0.
					for (int i = GetStartRow(block); i < blockLength; i++)
					{
						yield return new BlockRowDescriptor
						{
							Block = block,
							RelativeIndex = i
						};
					}
				}
			}
			// Runs only when the sequence is enumerated to its end, which the ToList calls at
			// every call site ensure.
			UpdateTailFactorAnalysisCommands();
		}

		/// <summary>
		/// When the default and manual rows are hidden, Selected and InterpolatedSelected blocks
		/// start at row 3, hiding their first three rows; every other block always starts at 0.
		/// </summary>
		private int GetStartRow(ExhibitBlockType block) =>
			DisplayDefaultAndManualSdf || (block != ExhibitBlockType.Selected && block != ExhibitBlockType.InterpolatedSelected)
				? 0 : 3;

		/// <summary>
		/// Takes grid coordinates: column 0 is the row header and row 0 the column header, so both
		/// are shifted by one before the helpers run. Any InvalidOperationException raised while
		/// reading the model renders the cell disabled instead of failing the grid.
		/// </summary>
		public void GetCellInfo(int row, int column, ref CellData cell)
		{
			try
			{
				if (column == 0)
					GetRowHeaderCell(row - 1, ref cell);
				else if (row == 0)
					GetColumnHeaderCell(column - 1, ref cell);
				else
					GetNonHeaderCell(row - 1, column - 1, ref cell);
			}
			catch (InvalidOperationException)
			{
				Disabled(ref cell);
			}
		}
		/// <summary>
		/// Row -1 is the corner cell and shows the exposure axis name. Row 0 reads "Prior" when the
		/// axis has an all-prior row; a single-exposure axis shows its label; other triangle rows
		/// show the period end date with the "d" format.
		/// </summary>
		private void GetRowHeaderCell(int row, ref CellData cell)
		{
			cell.IsReadOnly = true;
			IAbsoluteAxis exAxis = _model.ExposureAxis;
			if (row < 0)
			{
				cell.SetValue(exAxis.Name);
			}
			else if (exAxis.HasAllPrior && row == 0)
			{
				cell.SetValue("Prior");
			}
			else if (row < exAxis.Count)
			{
				if (exAxis.Count == 1)
				{
					cell.SetValue(exAxis.GetLabel(row));
				}
				else
				{
					cell.SetValue(exAxis.GetPeriodEnd(row), "d");
				}
			}
			else
			{
				GetBlockRowHeaderCell(row - exAxis.Count, ref cell);
			}
		}

		/// <summary>
		/// Title rows and out-of-range rows get an empty header; data rows show the model's title
		/// for that block row.
		/// </summary>
		private void GetBlockRowHeaderCell(int row, ref CellData cell)
		{
			if (row >= 0 && row < _blockRows.Count)
			{
				BlockRowDescriptor desc = _blockRows[row];
				if (desc.RelativeIndex >= 0)
				{
					cell.SetValue(_model.GetTitle(desc.Block, desc.RelativeIndex));
					return;
				}
			}
			cell.SetValue(string.Empty);
		}

		/// <summary>
		/// A block cell is editable only when the model reports its state as Editable. The
		/// InterpolatedRatioToUltimate block shows column labels instead of values, and title or
		/// out-of-range rows show NaN with the "N" format.
		/// </summary>
		private void GetBlockRowCell(int row, int column, ref CellData cell)
		{
			cell.IsReadOnly = true;
			if (row >= 0 && row < _blockRows.Count)
			{
				BlockRowDescriptor desc = _blockRows[row];
				if (desc.RelativeIndex >= 0)
				{
					cell.IsReadOnly = _model.GetCellState(desc.Block, desc.RelativeIndex, column) != CellState.Editable;
					if (desc.Block == ExhibitBlockType.InterpolatedRatioToUltimate)
					{
						cell.SetValue(_model.GetInterpolatedColumnLabel(column));
					}
					else
					{
						DoubleValue value = _model.GetValue(desc.Block, desc.RelativeIndex, column);
						cell.SetValue(value, _model.GetNumberFormat(desc.Block, desc.RelativeIndex, column));
						if (value.IsAdjusted)
						{
							cell.Highlight = CellHighlight.Adjusted;
						}
						// Smoothing ranges on the Selected block are stored with row RelativeIndex
						// - 1, so the first Selected row (relative 0) matches the row -1 used by
						// CreateSmoothingRange.
						if(desc.Block == ExhibitBlockType.Selected)
						{
							SmoothingRangePosition smoothingRangePosition = this._model.GetSmoothingRangePosition(ExhibitBlockType.Selected, desc.RelativeIndex - 1, column);
							cell.SmoothedPosition = smoothingRangePosition;
							if ((smoothingRangePosition != SmoothingRangePosition.NoSmootingRange) && cell.Highlight == CellHighlight.None)
							{
								switch (smoothingRangePosition)
								{
									case SmoothingRangePosition.BeginningOfSmoothingRange:
										cell.Highlight = CellHighlight.SmoothedFirstCell;
										break;
									case SmoothingRangePosition.MiddleOfSmoothingRange:
										cell.Highlight = CellHighlight.SmoothedMiddleCell;
										break;
									case SmoothingRangePosition.EndOfSmoothingRange:
										cell.Highlight = CellHighlight.SmoothedLastCell;
										break;
								}
							}
						}
						// The Reference highlight is assigned last, so a row that is the current
						// source of a selected or interpolated factor in this column overrides any
						// adjusted or smoothing highlight.
						ExhibitReference thisRef = _model.GetBlockReference(desc.Block, desc.RelativeIndex);
						if (IsFactorReference(_model.Selected, column, thisRef) ||
							IsFactorReference(_model.Interpolated, column, thisRef))
						{
							cell.Highlight = CellHighlight.Reference;
						}
					}
					ICellNoteContainer noteContainer = _model.GetCellNotes(desc.Block);
					cell.Comment = noteContainer != null ? noteContainer.GetCellNote(desc.RelativeIndex, column) : string.Empty;
					return;
				}
			}
			cell.SetValue((DoubleValue)double.NaN, "N");
		}

		/// <summary>
		/// A cell counts as a factor's source when the factor series' reference for that column
		/// equals the cell's row reference; a null series or null reference is never a match.
		/// </summary>
		private bool IsFactorReference(IFactorSeries factors, int column, ExhibitReference thisRef)
		{
			if (factors == null || thisRef == null)
				return false;
			return thisRef.Equals(factors.GetReference(column));
		}

		private void GetColumnHeaderCell(int column, ref CellData cell)
		{
			cell.IsReadOnly = true;
			cell.SetValue(_model.GetColumnLabel(column));
		}

		public void BeginUpdate()
		{
			_model.BeginUpdate();
		}

		public void EndUpdate()
		{
			_model.EndUpdate();
		}

		public void UpdateValue(int row, int column, bool val)
		{
		}

		public void UpdateValue(int row, int column, string val)
		{
		}

		/// <summary>
		/// Only block rows are writable: grid rows inside the header or triangle, rows past the
		/// index and the header column throw InvalidOperationException. Title rows are still passed
		/// to the model with RelativeIndex -1.
		/// </summary>
		public void UpdateValue(int row, int column, double val)
		{
			int rowBlock = row - 1 - _model.ExposureAxis.Count;
			if (rowBlock < 0 || rowBlock >= _blockRows.Count || column < 1)
				throw new InvalidOperationException();
			BlockRowDescriptor desc = _blockRows[rowBlock];
			_model.SetValue(desc.Block, desc.RelativeIndex, column - 1, val);
		}

		public IObservable<CellRegion> DataChanged => _localSubject;

		public override string TableName => _model.CatalogRef.Name;

		public string SegmentName => _model.Segment.Name;

		public ICommand SetOverrideCommand => _setOverrideCommand;

		public ICommand SetDefaultCommand => _setDefaultCommand;

		public ICommand ClearDefaultCommand => _clearDefaultCommand;

		public ICommand SetSmoothingLinearCommand => _setSmoothingLinearCommand;

		public ICommand SetSmoothingExponentialCommand => _setSmoothingExponentialCommand;

		public ICommand ClearSmoothingCommand => _clearSmoothingCommand;

		public ICommand HighlightDiagonalsCommand => _highlightDiagonalsCommand;

		public ICommand ExcludeElementsCommand => _excludeElementsCommand;

		public ICommand IncludeElementsCommand => _includeElementsCommand;

		public ICommand NewTailFactorAnalysisCommand => _newTailAnalysis;

		public ICommand EditTailFactorAnalysisCommand => _editTailAnalysis;

		public ICommand ClearTailFactorAnalysisCommand => _clearTailAnalysis;

		public ICommand RefreshTailFactorAnalysisCommand => _refreshTailAnalysis;

		public ICommand SetLimitsCommand => _setLimitsCommand;

		/// <summary>
		/// The base search gets preferDown only when the current cell is read-only; from an
		/// editable cell it is passed false.
		/// </summary>
		public override bool GetNextWritable(ref CellPosition cellPos, bool preferDown)
		{
			CellData cell = new CellData();
			GetCellInfo(cellPos.Row, cellPos.Column, ref cell);
			return base.GetNextWritable(ref cellPos, cell.IsReadOnly && preferDown);
		}

		protected override bool HasDependencies()
		{
			// Stores the source tables in the inherited sources field as a side effect, so this
			// call also refreshes that list.
			sources = _model.SourceTables.ToList();
			return sources.Any();
		}

		/// <summary>
		/// Every cell reports the same formula, the whole exhibit's formula as a string, whatever
		/// the row and column.
		/// </summary>
		public bool HasFormula(int row, int column) => true;

		public string GetFormula(int rowIndex, int columnIndex) =>
			FormulaHelper.ToFormulaString(_model.Formula);

		public void SetCurveData(TFACurveType curveType, int numPoints, double initialAge, double ageInc, bool fitNegative,
			List<double> actualPoints, List<double> modifiedPoints, List<bool> exclude, double cutoff, double constant, bool enabled)
		{

		}
		/// <summary>
		/// Copies each chosen cell's displayed value into the Selected factor at that column, or
		/// into Interpolated when Selected cannot take it. Cells passed by the command take
		/// precedence over the base class's current selection.
		/// </summary>
		private void SetOverride(IEnumerable<CellPosition> cells)
		{
			IEnumerable<CellPosition> selected = cells ?? _selection;
			if (selected != null)
			{
				ProcessOverrides(from cellPos in selected
								 select GetReference(cellPos) into eRef
								 where eRef != null
								 select eRef);
			}
		}

		/// <summary>
		/// Each tuple is a row reference and a zero-based column. Triangle values are read as plain
		/// doubles, block values through DoubleValue. The model is put into update mode for the
		/// whole batch, and EndUpdate runs in finally even if a write throws.
		/// </summary>
		private void ProcessOverrides(IEnumerable<Tuple<ExhibitReference, int>> eRefs)
		{
			_model.BeginUpdate();
			try
			{
				foreach (var eRef in eRefs)
				{
					double newValue = eRef.Item1.Block == ExhibitBlockType.Development1 ?
						_model.GetValue(eRef.Item1.Index, eRef.Item2) : _model.GetValue(eRef.Item1.Block, eRef.Item1.Index, eRef.Item2).Value;
					// Passing true lets triangle cells override Selected even when Selected does
					// not validate the reference; Interpolated gets no such allowance.
					if (CanApplyToFactors(_model.Selected, eRef.Item1, true))
					{
						_model.Selected.SetValue(eRef.Item2, newValue);
					}
					else if (CanApplyToFactors(_model.Interpolated, eRef.Item1, false))
					{
						_model.Interpolated.SetValue(eRef.Item2, newValue);
					}
				}
			}
			finally
			{
				_model.EndUpdate();
			}
		}

		/// <summary>
		/// Enabled when at least one chosen cell maps to a reference that Selected (including
		/// triangle cells) or Interpolated accepts.
		/// </summary>
		private bool CanSetOverride(IEnumerable<CellPosition> cells)
		{
			if (IsReadOnly)
			{
				return false;
			}
			IEnumerable<CellPosition> selected = cells ?? _selection;
			if (selected == null)
			{
				return false;
			}
			return (from cellPos in selected
				   select GetReference(cellPos) into eRef
				   where eRef != null
				   select eRef).Any(eRef => CanApplyToFactors(_model.Selected, eRef.Item1, true) ||
										   CanApplyToFactors(_model.Interpolated, eRef.Item1, false));
		}

		/// <summary>
		/// Same test as CanSetOverride except that triangle cells only qualify if a factor series
		/// validates their reference.
		/// </summary>
		private bool CanSetDefault(IEnumerable<CellPosition> cells)
		{
			if (IsReadOnly)
			{
				return false;
			}
			IEnumerable<CellPosition> selected = cells ?? _selection;
			if (selected == null)
			{
				return false;
			}
			return (from cellPos in selected
				   select GetReference(cellPos) into eRef
				   where eRef != null
				   select eRef).Any(eRef => CanApplyToFactors(_model.Selected, eRef.Item1, false) ||
										   CanApplyToFactors(_model.Interpolated, eRef.Item1, false));
		}

		/// <summary>
		/// Links a factor column to a cell's row instead of copying its value: Selected gets the
		/// reference when it validates it, otherwise Interpolated.
		/// </summary>
		private void SetDefault(IEnumerable<CellPosition> cells)
		{
			IEnumerable<CellPosition> selected = cells ?? _selection;
			if (selected == null)
			{
				return;
			}
			_model.BeginUpdate();
			try
			{
				foreach (var eRef in from cellPos in selected
							   select GetReference(cellPos) into eRef
							   where eRef != null
							   select eRef)
				{
					if (CanApplyToFactors(_model.Selected, eRef.Item1, false))
					{
						_model.Selected.SetReference(eRef.Item2, eRef.Item1);
					}
					else if (CanApplyToFactors(_model.Interpolated, eRef.Item1, false))
					{
						_model.Interpolated.SetReference(eRef.Item2, eRef.Item1);
					}
				}
			}
			finally
			{
				_model.EndUpdate();
			}
		}

		/// <summary>
		/// Enabled only when a chosen cell is already the source of the Selected or Interpolated
		/// factor in its column.
		/// </summary>
		private bool CanClearDefault(IEnumerable<CellPosition> cells)
		{
			if (IsReadOnly)
			{
				return false;
			}
			IEnumerable<CellPosition> selected = cells ?? _selection;
			if (selected == null)
			{
				return false;
			}
			return (from cellPos in selected
					select GetReference(cellPos) into eRef
					where eRef != null
					select eRef).Any(eRef =>
						IsFactorReference(_model.Selected, eRef.Item2, eRef.Item1) ||
						IsFactorReference(_model.Interpolated, eRef.Item2, eRef.Item1));
		}

		/// <summary>
		/// Clears a column's factor reference only when it points at the chosen cell's row,
		/// checking Selected before Interpolated.
		/// </summary>
		private void ClearDefault(IEnumerable<CellPosition> cells)
		{
			IEnumerable<CellPosition> selected = cells ?? _selection;
			if (selected == null)
			{
				return;
			}
			_model.BeginUpdate();
			try
			{
				foreach (var eRef in from cellPos in selected
									 select GetReference(cellPos) into eRef
									 where eRef != null
									 select eRef)
				{
					if (IsFactorReference(_model.Selected, eRef.Item2, eRef.Item1))
					{
						_model.Selected.SetReference(eRef.Item2, null);
					}
					else if (IsFactorReference(_model.Interpolated, eRef.Item2, eRef.Item1))
					{
						_model.Interpolated.SetReference(eRef.Item2, null);
					}
				}
			}
			finally
			{
				_model.EndUpdate();
			}
		}

		/// <summary>
		/// Builds a range from the first selected cell's row and the selection's column span in
		/// zero-based columns. Triangle rows map to their exposure index; of the Selected rows only
		/// relative row 0 is allowed and is stored as row -1. Any other row, or a span that ends up
		/// shorter than two columns, gives null.
		/// </summary>
		private ExhibitSmoothingRange CreateSmoothingRange(ExhibitSmoothingType smoothingtype, IEnumerable<CellPosition> selected)
		{
			 var row = selected.First().Row;
			var rowReference = GetRowReference(row);
			if (rowReference == null)
			{
				return null;
			}
			var blockType = rowReference.Block;
			int? modelRowIndex = null;
			switch(blockType)
			{
				case ExhibitBlockType.Development1:
					modelRowIndex= row - 1;
					break;
				case ExhibitBlockType.Selected:
					if(rowReference.Index==0) modelRowIndex = -1;
					break;
				default:
					return null;
			}
			if (!modelRowIndex.HasValue)
			{
				return null;
			}

			var startingColumn = Math.Max(0, selected.Min(cp => cp.Column - 1));
			var endingColumn = selected.Max(cp => cp.Column - 1);

			// Finds the last usable column: starting at the row's cell count it steps back while
			// the state is NotApplicable, then steps back once more. If indexes 10 down to 7 are
			// NotApplicable and 6 is not, the cap is 5, and 4 for a triangle row in a
			// partial-period segment.
			var blockLength = DataTableHelper.GetRow(_model, rowReference.Block, modelRowIndex.Value).Count();
			var cellstate = _model.GetCellState(rowReference.Block, modelRowIndex.Value, blockLength);
			while (cellstate == CellState.NotApplicable)
			{
				blockLength--;
				cellstate = _model.GetCellState(rowReference.Block, modelRowIndex.Value, blockLength);
			}
			blockLength--;

			if (rowReference.Block == ExhibitBlockType.Development1 && SegmentModel.IsPartialPeriod())
			{
				blockLength--;
			}

			if (endingColumn > blockLength)
			{
				endingColumn = blockLength;
			}
			// A range must cover at least two columns after clamping; one column or an empty span
			// yields null.
			if (endingColumn <= startingColumn)
			{
				return null;
			}

			if(blockType == ExhibitBlockType.Selected && startingColumn == 0 && endingColumn == _model.DevelopmentAxis.Count - 1) // id its 'Selected Table Factor' [before LDF Averages and LDF Selected], you can not snoth last row (LDF Selected)
			{
				endingColumn--;
			}

			return new ExhibitSmoothingRange()
			{
				SmoothingType = smoothingtype,
				BlockType = blockType,
				Row = (int)modelRowIndex,
				StartingColumn = startingColumn,
				EndingColumn = endingColumn,
			};
		}

		/// <summary>
		/// A range is allowed only if it can be built and CanApplySmoothing accepts it against the
		/// model's existing ranges.
		/// </summary>
		private bool CanSetSmoothing(ExhibitSmoothingType smoothingtype, IEnumerable<CellPosition> cells)
		{
			var newSmoothingRanges = this.CreateSmoothingRange(smoothingtype, cells);
			return newSmoothingRanges!=null && CanApplySmoothing(_model.SmoothingRanges, newSmoothingRanges);
		}

		/// <summary>
		/// Checks run cheapest first. Any non-triangle cell rejects the request, so only triangle
		/// selections reach CreateSmoothingRange from here. The same-row check fails for an empty
		/// selection, which keeps the contiguity check's First and Last from seeing an empty
		/// sequence.
		/// </summary>
		private bool CanSetSmoothingLinear(IEnumerable<CellPosition> cells)
		{
			if (this.IsReadOnly)
			{
				return false;
			}
			var selected = cells ?? this._selection;
			if (selected == null)
			{
				return false;
			}
			selected = selected.Distinct();
			if(selected.Select(this.GetReference).Any(eRef => eRef != null && eRef.Item1 != null && eRef.Item1.Block != ExhibitBlockType.Development1))
			{
				return false;
			}
			if (!this.AreAllSelectedInTheSameRow(selected))
			{
				return false;
			}
			if (!this.AreAllSelectedContinouos(selected))
			{
				return false;
			}
			if (this.AreAllPriorWithSuppressedStatisticsCells(selected))
			{
				return false;
			}
			return this.CanSetSmoothing(ExhibitSmoothingType.Linear, selected);
		}

		/// <summary>
		/// Same checks as the linear variant, differing only in the smoothing type passed on.
		/// </summary>
		private bool CanSetSmoothingExponential(IEnumerable<CellPosition> cells)
		{
			if (this.IsReadOnly)
			{
				return false;
			}
			var selected = cells ?? this._selection;
			if (selected == null)
			{
				return false;
			}
			selected = selected.Distinct();
			if (selected.Select(this.GetReference).Any(eRef => eRef != null && eRef.Item1 != null && eRef.Item1.Block != ExhibitBlockType.Development1))
			{
				return false;
			}
			if (!this.AreAllSelectedInTheSameRow(selected))
			{
				return false;
			}
			if (!this.AreAllSelectedContinouos(selected))
			{
				return false;
			}
			if (this.AreAllPriorWithSuppressedStatisticsCells(selected))
			{
				return false;
			}
			return this.CanSetSmoothing(ExhibitSmoothingType.Exponential, selected);
		}

		/// <summary>
		/// The selection is de-duplicated before the range is built. Because smoothing changes the
		/// displayed values, shading is recomputed afterwards when the heat map is on.
		/// </summary>
		private void SetSmoothing(ExhibitSmoothingType smoothingType, IEnumerable<CellPosition> cells)
		{
			IEnumerable<CellPosition> selected = cells ?? this._selection;
			if (selected == null)
			{
				return;
			}
			selected = selected.Distinct();
			this._model.BeginUpdate();
			try
			{
				ExhibitSmoothingRange smoothingRange = this.CreateSmoothingRange(smoothingType, selected);
				if(smoothingRange!=null)
				{
					this._model.AddSmoothingRanges(smoothingRange);
				}
			}
			finally
			{
				this._model.EndUpdate();
			}
			if (ShowHeatMap)
			{
				RecalculateRangesForAllOpenExhibits();
			}
		}


		/// <summary>
		/// Resolves the selection (command argument first, then the current selection) and hands it
		/// to SetSmoothing with the linear type.
		/// </summary>
		private void SetSmoothingLinear(IEnumerable<CellPosition> cells)
		{
			IEnumerable<CellPosition> selected = cells ?? this._selection;
			if (selected == null)
			{
				return;
			}
			selected = selected.Distinct();
			this.SetSmoothing(ExhibitSmoothingType.Linear ,selected);
		}

		/// <summary>
		/// Resolves the selection the same way as the linear variant and hands it to SetSmoothing
		/// with the exponential type.
		/// </summary>
		private void SetSmoothingExponential(IEnumerable<CellPosition> cells)
		{
			IEnumerable<CellPosition> selected = cells ?? this._selection;
			if (selected == null)
			{
				return;
			}
			selected = selected.Distinct();
			this.SetSmoothing(ExhibitSmoothingType.Exponential, selected);
		}

		/// <summary>
		/// Uses the same single-row, contiguous, triangle-only checks as setting smoothing, then
		/// requires the selection to overlap an existing range.
		/// </summary>
		private bool CanClearSmoothing(IEnumerable<CellPosition> cells)
		{
			if (IsReadOnly)
			{
				return false;
			}
			IEnumerable<CellPosition> selected = cells ?? _selection;
			if (selected == null)
			{
				return false;
			}
			selected = selected.Distinct();
			if (selected.Select(this.GetReference).Any(eRef => eRef != null && eRef.Item1 != null && eRef.Item1.Block != ExhibitBlockType.Development1))
			{
				return false;
			}
			if (!this.AreAllSelectedInTheSameRow(selected))
			{
				return false;
			}
			if (!this.AreAllSelectedContinouos(selected))
			{
				return false;
			}
			if(this.AreAllPriorWithSuppressedStatisticsCells(selected))
			{
				return false;
			}
			if (this.CanRemoveSmoothing(this._model.SmoothingRanges, selected))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Each selected cell is looked up in zero-based coordinates, the distinct ranges
		/// containing them are collected, and all of them are removed in one call. A range is
		/// removed whole even if the selection covers only part of it.
		/// </summary>
		private void ClearSmoothing(IEnumerable<CellPosition> cells)
		{
			IEnumerable<CellPosition> selected = cells ?? this._selection;
			if (selected == null)
			{
				return;
			}
			selected = selected.Distinct();
			var blockType = GetRowReference(selected.First().Row).Block;
			this._model.BeginUpdate();
			try
			{
				var rangesToRemove = new List<ExhibitSmoothingRange>();
				foreach (var cell in selected)
				{
					var smoothingRange = _model.GetSmoothingRange(cell.Row - 1, cell.Column - 1, blockType);
					if(smoothingRange != null && !rangesToRemove.Contains(smoothingRange))
					{
						rangesToRemove.Add(smoothingRange);
					}
				}
				_model.RemoveSmoothingRanges(rangesToRemove);
			}
			finally
			{
				this._model.EndUpdate();
			}
			if(ShowHeatMap)
			{
				RecalculateRangesForAllOpenExhibits();
			}
		}

		/// <summary>
		/// Rejects spans the range reports as fewer than two columns. On the same row, it rejects a
		/// new range that contains an existing one or has either end inside one. Example: an
		/// existing range 2–5 blocks 4–7 and 0–9, while 6–8 is allowed.
		/// </summary>
		private bool CanApplySmoothing(IList<ExhibitSmoothingRange> target, ExhibitSmoothingRange newSmoothingRanges)
		{
			if(newSmoothingRanges.NumberOfColumns() < 2)
			{
				return false;
			}
			foreach (var smoothingRange in target)
			{
				if (smoothingRange.Row == newSmoothingRanges.Row)
				{
					if ((newSmoothingRanges.StartingColumn <= smoothingRange.StartingColumn && newSmoothingRanges.EndingColumn >= smoothingRange.EndingColumn) ||
						(
							(newSmoothingRanges.StartingColumn >= smoothingRange.StartingColumn && newSmoothingRanges.StartingColumn <= smoothingRange.EndingColumn) ||
							(newSmoothingRanges.EndingColumn >= smoothingRange.StartingColumn && newSmoothingRanges.EndingColumn <= smoothingRange.EndingColumn)))
					{
						return false;
					}
				}
			}
			// Ranges ending at the last development column are never allowed.
			if(newSmoothingRanges.EndingColumn == this._model.DevelopmentAxis.Count - 1) // id its 'Selected Table Factor' [before LDF Averages and LDF Selected], you can not snoth last row (LDF Selected)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Converts the selection to a zero-based row and column span and returns true when it
		/// overlaps an existing range, using the same overlap test as CanApplySmoothing. All
		/// Selected-block ranges are compared regardless of row, and Selected rows other than
		/// relative 0 are rejected.
		/// </summary>
		private bool CanRemoveSmoothing(IList<ExhibitSmoothingRange> target, IEnumerable<CellPosition> cells)
		{
			var selectedRow = cells.Min(c => c.Row) - 1;
			var selectedStartingColumn = cells.Min(c => c.Column) - 1;
			var selectedEndingColumn = cells.Max(c => c.Column) - 1;
			var blockType = GetRowReference(cells.First().Row);
			if(blockType == null)
			{
				return false;
			}
			if (blockType.Block== ExhibitBlockType.Selected && blockType.Index != 0)
			{
				return false;
			}
			foreach (var smoothingRange in target)
			{
				if (smoothingRange.Row == selectedRow || 
					((smoothingRange.BlockType == ExhibitBlockType.Selected) && blockType.Block == ExhibitBlockType.Selected))
				{
					if ((selectedStartingColumn <= smoothingRange.StartingColumn && selectedEndingColumn >= smoothingRange.EndingColumn) ||
							(
							(selectedStartingColumn >= smoothingRange.StartingColumn && selectedStartingColumn <= smoothingRange.EndingColumn) ||
							(selectedEndingColumn >= smoothingRange.StartingColumn && selectedEndingColumn <= smoothingRange.EndingColumn)))
					{
						return true;
					}
				}
			}
			return false;
		}

		private bool AreAllSelectedInTheSameRow(IEnumerable<CellPosition> selected)
		{
			return selected.Select(cp => cp.Row).Distinct().Count() == 1;
		}

		/// <summary>
		/// Counts the de-duplicated columns against the span: columns 3, 4, 5 give span 3 and count
		/// 3 (contiguous), while 3 and 5 give span 3 and count 2. Duplicate columns would inflate
		/// the count, which is why callers apply Distinct first.
		/// </summary>
		private bool AreAllSelectedContinouos(IEnumerable<CellPosition> selected)
		{
			var columns = selected.Select(cp => cp.Column).OrderBy(cp => cp);
			var range = columns.Last() - columns.First() + 1;
			return columns.Count() == range;
		}

		/// <summary>
		/// True only when the selection touches row 0 of the triangle and the axis has an all-prior
		/// row, and either the model excludes that row from statistics or every referenced cell is
		/// already excluded.
		/// </summary>
		private bool AreAllPriorWithSuppressedStatisticsCells(IEnumerable<CellPosition> selected)
		{
			if (selected.Select(this.GetReference).FirstOrDefault(eRef => eRef != null && eRef.Item1 != null && eRef.Item1.Index == 0) == null)
			{
				return false;
			}
			if (this._model.ExposureAxis.HasAllPrior)
			{
				if (this._model.ExcludesPriorRowFromStatistics())
				{
					return true;
				}
				if (selected.Select(this.GetReference).Where(eRef => eRef != null && eRef.Item1 != null).All(c => this._model.GetExcluded(c.Item1.Index, c.Item2)))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// False when either side is null. Otherwise the target must validate the reference, unless
		/// includeTriangle is set and the reference is a triangle row, in which case it is accepted
		/// without validation.
		/// </summary>
		private bool CanApplyToFactors(IFactorSeries target, ExhibitReference eRef, bool includeTriangle)
		{
			if (eRef == null || target == null)
			{
				return false;
			}
			if (target.ValidateReference(eRef) == null &&
				(!includeTriangle || eRef.Block != ExhibitBlockType.Development1))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the row reference and zero-based column, or null for the header column, header
		/// row, title rows and rows past the end. Block rows are replaced by the model's own block
		/// reference so that equality checks against factor references compare like with like.
		/// </summary>
		private Tuple<ExhibitReference, int> GetReference(CellPosition cellPos)
		{
			ExhibitReference rowRef = GetRowReference(cellPos.Row);
			if (cellPos.Column == 0 || rowRef == null)
			{
				return null;
			}
			int colIndex = cellPos.Column - 1;
			if (rowRef.Block != ExhibitBlockType.Development1)
			{
				rowRef = _model.GetBlockReference(rowRef.Block, rowRef.Index);
			}
			return Tuple.Create(rowRef, colIndex);
		}

		/// <summary>
		/// Takes a grid row: rows 1 to the exposure count are triangle rows with a zero-based
		/// index, and later rows go through the block index, where title rows return null.
		/// </summary>
		private ExhibitReference GetRowReference(int row)
		{
			if (row <= 0)
			{
				return null;
			}
			row -= 1;
			int numExRows = _model.ExposureAxis.Count;
			if (row < numExRows)
			{
				return new ExhibitReference(ExhibitBlockType.Development1, row, true);
			}
			row -= numExRows;
			if (row >= _blockRows.Count)
			{
				return null;
			}
			BlockRowDescriptor rowDesc = _blockRows[row];
			if (rowDesc.RelativeIndex < 0)
			{
				return null;
			}
			return new ExhibitReference(rowDesc.Block, rowDesc.RelativeIndex, true);
		}

		/// <summary>
		/// Only selection-dependent commands are re-queried here, including the smoothing and
		/// diagonal commands.
		/// </summary>
		public override void NotifySelectionChanged(IEnumerable<CellPosition> selection)
		{
			base.NotifySelectionChanged(selection);
			_setDefaultCommand.RaiseCanExecuteChanged();
			_highlightDiagonalsCommand.RaiseCanExecuteChanged();
			_setSmoothingLinearCommand.RaiseCanExecuteChanged();
			_setSmoothingExponentialCommand.RaiseCanExecuteChanged();
			_clearSmoothingCommand.RaiseCanExecuteChanged();
			_excludeElementsCommand.RaiseCanExecuteChanged();
			_includeElementsCommand.RaiseCanExecuteChanged();
			_setOverrideCommand.RaiseCanExecuteChanged();
			_clearDefaultCommand.RaiseCanExecuteChanged();
			_newTailAnalysis.RaiseCanExecuteChanged();
			// TfaButtonEnabled depends on the selected row, so its binding is refreshed along with
			// the commands.
			OnPropertyChanged(nameof(TfaButtonEnabled));
		}

		/// <summary>
		/// Only triangle cells are affected; header cells and block rows in the selection are
		/// skipped, and the command argument is ignored in favor of the current selection.
		/// </summary>
		private void IncludeElements(object ctx)
		{
			if (_selection == null)
			{
				return;
			}
			int rows = _model.ExposureAxis.Count;
			foreach (CellPosition cellPos in _selection)
			{
				int colIndex = cellPos.Column - 1, rowIndex = cellPos.Row - 1;
				if (colIndex >= 0 && 
					rowIndex >= 0 && rowIndex < rows)
				{
					_model.SetExcluded(rowIndex, colIndex, false);
				}
			}
		}

		/// <summary>
		/// Enabled when any selected triangle cell is currently excluded.
		/// </summary>
		private bool CanIncludeElements(object ctx)
		{
			if (_selection == null)
			{
				return false;
			}
			int rows = _model.ExposureAxis.Count;
			foreach (CellPosition cellPos in _selection)
			{
				int colIndex = cellPos.Column - 1, rowIndex = cellPos.Row - 1;
				if (colIndex >= 0 &&
					rowIndex >= 0 && rowIndex < rows &&
					_model.GetExcluded(rowIndex, colIndex))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Replaces the selection with every triangle cell on the same diagonals as the selected
		/// triangle cells. Step size is the exposure period length over the development period
		/// length, e.g. 12 over 3 gives 4 columns per row.
		/// </summary>
		private void HighlightDiagonals(object ctx)
		{
			if (_selection == null)
			{
				return;
			}
			var exposurePeriodLength = _model.ExposureAxis.PeriodLength ;
			var devPeriodLength = _model.DevelopmentAxis.PeriodLength;
			var totalLength = _model.DevelopmentAxis.LastPeriod;
			var interval = exposurePeriodLength / devPeriodLength;
			var triangleHeight = _model.ExposureAxis.Count;
			// For development exhibits or formulas the triangle is one column narrower than the
			// axis, or two narrower when the axis's last period differs from its period length;
			// otherwise it uses the full axis width.
			var triangleWidth = IsDevelopmentExhibitOrDevelopmentFormula() ?
				totalLength != devPeriodLength ? _model.DevelopmentAxis.Count - 2 :
				_model.DevelopmentAxis.Count - 1 : _model.DevelopmentAxis.Count;

			List<CellPosition> diagonals = new List<CellPosition>();
			foreach (CellPosition currentCell in _selection)
			{
				if (IsCellPartOfTriangle(currentCell, triangleHeight, triangleWidth, interval))
				{
					var tempCurRow = currentCell.Row;
					var tempCurCol = currentCell.Column;
					// Walks up and right from the cell, then down and left from the row below it.
					// With interval 1, width 10 and height 5, cell (3,2) yields (3,2), (2,3),
					// (1,4) and then (4,1), stopping when the column reaches 0.
					while (tempCurRow > 0 && tempCurCol <= triangleWidth)
					{
						diagonals.Add(new CellPosition { Row = tempCurRow, Column = tempCurCol });
						tempCurRow--;
						tempCurCol += interval;
					}
					var tempCurRow2 = currentCell.Row + 1;
					var tempCurCol2 = currentCell.Column - interval;
					while (tempCurRow2 <= triangleHeight && tempCurCol2 > 0)
					{
						diagonals.Add(new CellPosition { Row = tempCurRow2, Column = tempCurCol2 });
						tempCurRow2++;
						tempCurCol2 -= interval;
					}
				}
			}
			// Duplicates from overlapping diagonals are removed, then the selection is updated
			// locally and reported through SelectionChangeEvent.
			IEnumerable<CellPosition> tempRes = diagonals.Distinct();
			NotifySelectionChanged(tempRes);
			SelectionChangeEvent?.Invoke(tempRes);
		}

		/// <summary>
		/// Computes the triangle the same way as HighlightDiagonals and enables the command when
		/// any selected cell lies inside it.
		/// </summary>
		private bool CanHighlightDiagonals(object ctx)
		{
			if (_selection == null)
			{
				return false;
			}
			var exposurePeriodLength = _model.ExposureAxis.PeriodLength;
			var devPeriodLength = _model.DevelopmentAxis.PeriodLength;
			var totalLength = _model.DevelopmentAxis.LastPeriod;
			var interval = exposurePeriodLength / devPeriodLength;
			var triangleHeight = _model.ExposureAxis.Count;
			var triangleWidth = IsDevelopmentExhibitOrDevelopmentFormula() ?
				totalLength != devPeriodLength ? _model.DevelopmentAxis.Count - 2 :
				_model.DevelopmentAxis.Count - 1 : _model.DevelopmentAxis.Count;
			
			foreach (CellPosition currentCell in _selection)
			{
				if (IsCellPartOfTriangle(currentCell, triangleHeight, triangleWidth, interval))
				{
					return true;
				}
			}
			return false;
		}

		private int GetNumberOfEmtyCells()
		{
			int c = 0;
			int len = _model.DevelopmentAxis.Count - 1;

			while (len > 0)
			{
				if (double.IsNaN(_model.GetValue(0, len)))
				{
					c++;
					len--;
				}
				else
				{
					return c;
				}
			}
			return c;
		}

		/// <summary>
		/// A formula counts as development-based when any token's internal text contains "Develop",
		/// matched case-sensitively.
		/// </summary>
		private bool IsDevelopmentExhibitOrDevelopmentFormula()
		{
			if (_model.ExhibitType == ExhibitType.DevelopmentFactors) { return true; }
			foreach (FormulaToken item in _model.Formula)
			{
				if (item.Internal.Contains("Develop"))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Grid coordinates: each lower row loses interval columns from the right, so with width 10
		/// and interval 1, row 1 reaches column 10 and row 3 reaches column 8.
		/// </summary>
		private bool IsCellPartOfTriangle(CellPosition cp, int triangleHeight, int triangleWidth, int interval)
		{
			if(cp.Row > 0 && cp.Column > 0
				&& cp.Row <= triangleHeight
				&& cp.Column <= (triangleWidth - (cp.Row - 1) * interval))
			{
				return true;
			}
			return false;
		}

		private void ExcludeElements(object ctx)
		{
			if (_selection == null)
			{
				return;
			}
			int rows = _model.ExposureAxis.Count;
			foreach (CellPosition cellPos in _selection)
			{
				int colIndex = cellPos.Column - 1, rowIndex = cellPos.Row - 1;
				if (colIndex >= 0 &&
					rowIndex >= 0 && rowIndex < rows)
				{
					_model.SetExcluded(rowIndex, colIndex, true);
				}
			}
		}

		/// <summary>
		/// Enabled when at least one selected triangle cell is still included and none of the
		/// selected triangle cells lie in a smoothing range.
		/// </summary>
		private bool CanExcludeElements(object ctx)
		{
			if (_selection == null)
			{
				return false;
			}
			
			bool canIncludeRatios = false;
			bool hasSmoothedRanges = false;
			int numRows = _model.ExposureAxis.Count;
			foreach (CellPosition cellPos in _selection)
			{
				int colIndex = cellPos.Column - 1, rowIndex = cellPos.Row - 1;
				if (colIndex >= 0 &&
					rowIndex >= 0 && rowIndex < numRows)
				{
					if (!_model.GetExcluded(rowIndex, colIndex))
					{
						canIncludeRatios = true;
					}
					if (_model.IsInASmoothingRange(ExhibitBlockType.Development1, rowIndex, colIndex))
					{
						hasSmoothedRanges = true;
					}
				}
			}
			return canIncludeRatios && !hasSmoothedRanges;
		}

		private bool HasTailFactorAnalysis() =>
			HasBlock(ExhibitBlockType.TailFactor);

		/// <summary>
		/// Needs a Selected factor series and a selected row that maps to a data row outside the
		/// tail factor block; headers and title rows disable it.
		/// </summary>
		private bool CanCreateTailFactorAnalysis()
		{
			if (!HasFactorSeries)
			{
				return false;
			}
			ExhibitReference rowRef = GetRowReference(_selectedRow);
			if (rowRef == null)
			{
				return false;
			}
			if (rowRef.Block == ExhibitBlockType.TailFactor)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Manual refresh is offered only for an existing analysis that does not refresh
		/// automatically.
		/// </summary>
		private bool CanRefreshTailFactorAnalysis()
		{
			var ttf = _model.GetTailFactorReference();
			return ttf != null && !ttf.AutoRefresh;
		}

		/// <summary>
		/// Block rows use the model's title and the all-prior triangle row reads "Prior". Other
		/// triangle rows show their period end date in the display settings' format, falling back
		/// to "d".
		/// </summary>
		private string GetRowLabel(ExhibitReference rowRef)
		{
			if (rowRef == null)
			{
				return null;
			}
			if (rowRef.Block != ExhibitBlockType.Development1)
			{
				return _model.GetTitle(rowRef.Block, rowRef.Index);
			}
			IAbsoluteAxis axis = _model.ExposureAxis;
			if (rowRef.Index == 0 && axis.HasAllPrior)
			{
				return "Prior";
			}
			string format = DisplaySettings?.DateFormatString ?? "d";
			return axis.GetPeriodEnd(rowRef.Index).ToString(format);
		}

		/// <summary>
		/// Opens the analysis dialog for the selected row with auto-refresh on and ages starting at
		/// the first development period's end month, stepping by the period length.
		/// </summary>
		private async void CreateTailFactorAnalysis()
		{
			ExhibitReference rowRef = GetRowReference(_selectedRow);
			TailFactorAnalysisConfirmation confirmation = new TailFactorAnalysisConfirmation
			{
				SourceRef = rowRef,
				AutoRefresh = true,
				SourceLabel = GetRowLabel(rowRef),
				Values = _model.GetPointsForTfa(rowRef),
				InitialAge = _model.DevelopmentAxis.GetEndMonth(0),
				AgeIncrement = _model.DevelopmentAxis.PeriodLength,
			};
			_openTailFactorAnalysisRequest.Raise(confirmation);
			// Confirmed is read right after Raise returns, so only a result the handler set before
			// returning is applied.
			CompleteTailFactorAnalysisTask(confirmation);
		}

		/// <summary>
		/// Like creation, but seeded from the model's existing tail factor source, its auto-refresh
		/// flag and the stored analysis.
		/// </summary>
		private async void EditTailFactorAnalysis()
		{
			ExhibitReference rowRef = _model.GetTailFactorReference();
			TailFactorAnalysisConfirmation confirmation = new TailFactorAnalysisConfirmation
			{
				SourceRef = rowRef,
				AutoRefresh = rowRef?.AutoRefresh ?? false,
				SourceLabel = GetRowLabel(rowRef),
				Values = _model.GetPointsForTfa(rowRef),
				Analysis = _model.GetTailFactorAnalysis(),
				InitialAge = _model.DevelopmentAxis.GetEndMonth(0),
				AgeIncrement = _model.DevelopmentAxis.PeriodLength,
			};
			_openTailFactorAnalysisRequest.Raise(confirmation);
			CompleteTailFactorAnalysisTask(confirmation);
		}

		private void RefreshTailFactorAnalysis()
		{
			_model.RefreshTailFactorAnalysis();
		}

		/// <summary>
		/// On confirmation the model stores the analysis with its source reference, and the tail
		/// commands are re-queried because the tail block may now exist.
		/// </summary>
		private void CompleteTailFactorAnalysisTask(TailFactorAnalysisConfirmation result)
		{
			if (result.Confirmed)
			{
				_model.SetTailFactorAnalysis(result.Analysis, result.SourceRef);
				UpdateTailFactorAnalysisCommands();
			}
		}

		private void UpdateTailFactorAnalysisCommands()
		{
			_newTailAnalysis.RaiseCanExecuteChanged();
			_editTailAnalysis.RaiseCanExecuteChanged();
			_clearTailAnalysis.RaiseCanExecuteChanged();
			_refreshTailAnalysis.RaiseCanExecuteChanged();
		}

		private void ClearTailFactorAnalysis()
		{ 
			_model.DeleteTailFactorAnalysys();
			UpdateTailFactorAnalysisCommands();
		}

		/// <summary>
		/// Turning the shared state off and on fires two property changes; the second triggers
		/// RecalculateRanges through OnStateChanged, here and in any other view model observing the
		/// same state object.
		/// </summary>
		private void RecalculateRangesForAllOpenExhibits()
		{
			ShowHeatMap = false;
			ShowHeatMap = true;
		}

		/// <summary>
		/// Each development column gets its own provider, fed only triangle values whose cell state
		/// is Normal, so shading scales per column rather than across the whole triangle.
		/// </summary>
		private void RecalculateRanges()
		{
			int cols = _model.DevelopmentAxis.Count;
			_columnHeatMapProviders = new HeatMapProvider[cols];
			for (int i = 0; i < cols; i++)
			{
				_columnHeatMapProviders[i].Initialize(GetColumnValues(i));
			}
		}

		private IEnumerable<double> GetColumnValues(int c)
		{
			int rowCount = _model.ExposureAxis.Count;
			for (int r = 0; r < rowCount; r++)
			{
				if (_model.GetCellState(ExhibitBlockType.Development1, r, c) == CellState.Normal)
				{
					yield return _model.GetValue(r, c);
				}
			}
		}

		public bool HasFactorSeries => _model.Selected != null;

		/// <summary>
		/// A blank graph type is allowed, Rows and Columns always, RatioToUltimate only for
		/// development exhibits, and anything else is refused.
		/// </summary>
		protected override bool CanOpenGraph(string graphType)
		{
			if (string.IsNullOrWhiteSpace(graphType))
			{
				return true;
			}
			switch (graphType.Trim())
			{
				case "Rows":
				case "Columns":
					return true;
				case "RatioToUltimate":
					return IsDevelopmentExhibit;
			}
			return false;
		}

		/// <summary>
		/// Takes grid coordinates. Triangle cells can take a note unless their state is
		/// NotApplicable; block cells defer to their block's note container, and blocks without one
		/// never can.
		/// </summary>
		public override bool CanEditCellNote(int row, int col)
		{
			row = row - 1;
			col = col - 1;
			if (row < 0 || col < 0)
			{
				return false;
			}
			else if (row < _model.ExposureAxis.Count)
			{
				return _model.GetCellState(ExhibitBlockType.Development1, row, col) != CellState.NotApplicable;
			}
			else
			{
				row -= _model.ExposureAxis.Count;
				if (row < 0 || row >= _blockRows.Count)
				{
					return false;
				}
				BlockRowDescriptor desc = _blockRows[row];
				var noteContainer = _model.GetCellNotes(desc.Block);
				return noteContainer != null && noteContainer.CanHaveCellNote(desc.RelativeIndex, col);
			}
		}

		/// <summary>
		/// Notes can be deleted from triangle cells that are applicable and have one, and only from
		/// Selected or InterpolatedSelected block rows.
		/// </summary>
		public override bool CanDeleteCellNote(int row, int col)
        {
            row = row - 1;
            col = col - 1;
            ICellNoteContainer noteContainer;
            if (row < 0 || col < 0)
            {
                return false;
            }
            else if (row < _model.ExposureAxis.Count)
            {
                noteContainer = _model.GetCellNotes(ExhibitBlockType.Development1);
                return _model.GetCellState(ExhibitBlockType.Development1, row, col) != CellState.NotApplicable
                    && noteContainer.HasCellNote(row, col);
            }
            else
            {
                row -= _model.ExposureAxis.Count;
                if (row < 0 || row >= _blockRows.Count)
                {
                    return false;
                }
                BlockRowDescriptor desc = _blockRows[row];
				if(desc.Block != ExhibitBlockType.Selected && desc.Block != ExhibitBlockType.InterpolatedSelected) // only there editing is allowed
				{
					return false;
				}
                noteContainer = _model.GetCellNotes(desc.Block);
				return noteContainer != null && noteContainer.HasCellNote(desc.RelativeIndex, col);
            }
        }

		public override CatalogItemReference GetCatalogRef() => _model.CatalogRef;

        public bool CanDisplayEditCellMenuItem(int row, int col) => CanEditCellNote(row, col);

        public bool CanDisplayDeleteCellMenuItem(int row, int col) => CanDeleteCellNote(row, col);


		/// <summary>
		/// Only the row is shifted and checked here; the column is shifted inside each call, so a
		/// header-column request asks the container about column -1.
		/// </summary>
		public override bool HasCellNote(int row, int col)
		{
			row = row - 1;
			if (row < 0)
			{
				return false;
			}
			else if (row < _model.ExposureAxis.Count)
			{
				return _model.GetCellNotes(ExhibitBlockType.Development1).HasCellNote(row, col -1);
			}
			else
			{
				row -= _model.ExposureAxis.Count;
				if (row < 0 || row >= _blockRows.Count)
				{
					return false;
				}
				BlockRowDescriptor desc = _blockRows[row];
				ICellNoteContainer noteContainer = _model.GetCellNotes(desc.Block);
				return noteContainer?.HasCellNote(desc.RelativeIndex, col -1) ?? false;
			}
		}

		/// <summary>
		/// Expects a grid row of at least 1 within the table; unlike HasCellNote there is no range
		/// check before indexing the block rows.
		/// </summary>
		public override string GetCellNote(int row, int col)
		{
			row = row - 1;
			if (row < _model.ExposureAxis.Count)
			{
				return _model.GetCellNotes(ExhibitBlockType.Development1).GetCellNote(row, col - 1);
			}
			else
			{
				row -= _model.ExposureAxis.Count;
				BlockRowDescriptor desc = _blockRows[row];
				ICellNoteContainer noteContainer = _model.GetCellNotes(desc.Block);
				return noteContainer != null ? noteContainer.GetCellNote(desc.RelativeIndex, col - 1) : String.Empty;
			}
		}

		/// <summary>
		/// Same row mapping as GetCellNote; writes to blocks without a note container are dropped.
		/// </summary>
		public override void InsertOrUpdateCellNote(int row, int col, string note)
		{
			row = row - 1;
			if (row < _model.ExposureAxis.Count)
			{
				_model.GetCellNotes(ExhibitBlockType.Development1).InsertOrUpdateCellNote(row, col - 1, note);
			}
			else
			{
				row -= _model.ExposureAxis.Count;
				BlockRowDescriptor desc = _blockRows[row];
				ICellNoteContainer noteContainer = _model.GetCellNotes(desc.Block);
				noteContainer?.InsertOrUpdateCellNote(desc.RelativeIndex, col - 1, note);
			}
		}

		/// <summary>
		/// Same row mapping as GetCellNote; deletions on blocks without a note container do
		/// nothing.
		/// </summary>
		public override void DeleteCellNote(int row, int col)
		{
			row = row - 1;
			if (row < _model.ExposureAxis.Count)
			{
				_model.GetCellNotes(ExhibitBlockType.Development1).DeleteCellNote(row, col - 1);
			}
			else
			{
				row -= _model.ExposureAxis.Count;
				BlockRowDescriptor desc = _blockRows[row];
				ICellNoteContainer noteContainer = _model.GetCellNotes(desc.Block);
				noteContainer?.DeleteCellNote(desc.RelativeIndex, col - 1);
			}
		}

        /// <summary>
        /// Builds one text listing the notes of the triangle, the Selected block and the
        /// InterpolatedSelected block, in that order, each headed by its row label and column
        /// label.
        /// </summary>
        public string GetCellNote()
        {
            StringBuilder sb = new StringBuilder();

            PrintCellNotes(sb, _model.GetCellNotes(ExhibitBlockType.Development1),
                           i => FormatCellNoteHeader(i.Row, i.Col));
            PrintCellNotes(sb, _model.GetCellNotes(ExhibitBlockType.Selected),
                           i => FormatCellNoteHeader("Selected", i.Col));
            PrintCellNotes(sb, _model.GetCellNotes(ExhibitBlockType.InterpolatedSelected),
                           i => FormatCellNoteHeader("Interpolated Selected", i.Col));
            return sb.ToString();
        }

        protected string FormatCellNoteHeader(string rowLabel, int col) =>
            $"{rowLabel}, {_model.GetColumnLabel(col)}";

        /// <summary>
        /// Triangle row 0 is labelled "Prior" when the exposure axis has an all-prior row; other
        /// rows use the formatted period end date.
        /// </summary>
        protected string FormatCellNoteHeader(int row, int col)
        {
            if (_model.ExposureAxis.HasAllPrior && row == 0)
                return $"{"Prior"}, {_model.GetColumnLabel(col)}";
            else
                return $"{FormatDate(_model.ExposureAxis.GetPeriodEnd(row))}, {_model.GetColumnLabel(col)}";
        }

        protected override bool CanChangeSegmentFormula() =>
            _model.Segment.CalculatedSegmentDefinition != null;

        /// <summary>
        /// Only calculated segments have a formula to change; the model's source segment and the
        /// definition's sources are passed to the base implementation.
        /// </summary>
        protected override void ChangeSegmentFormula()
        {
            CalculatedSegmentDefinition calc = _model?.Segment?.CalculatedSegmentDefinition;
            if (calc == null)
            {
                return;
            }
            ChangeSegmentFormula(_model.SourceSegment, calc.Sources);
        }

		protected override void SelectedSegmentFormulaUpdated(string newFormula)
		{
			base.SelectedSegmentFormulaUpdated(newFormula);
			// Assigning a source segment makes the exhibit read-only, and clearing it makes it
			// editable again.
			IsReadOnly = _model.SourceSegment != null;
		}

		protected override void UpdateSourceSegmentReference(SourceSegmentReference segRef)
		{
			_model.SourceSegment = segRef;
		}

		/// <summary>
		/// Pre-fills the limits dialog from the model, where NaN means a limit is not set, and
		/// shows 1.0 as the default value when none exists. On confirmation the three values are
		/// written under a table update lock, and unchecked options are stored back as NaN.
		/// </summary>
		public async void SetFactorLimits()
		{
			ExhibitLimitsViewModel limits = new ExhibitLimitsViewModel
			{
				FillBlanks = !double.IsNaN(_model.DefaultFactor),
				Value = _model.DefaultFactor
			};
			if (!double.IsNaN(_model.Floor))
			{
				limits.HasFloor = true;
				limits.Floor = _model.Floor;
			}
			if (!double.IsNaN(_model.Ceiling))
			{
				limits.HasCeiling = true;
				limits.Ceiling = _model.Ceiling;
			}
			if (double.IsNaN(limits.Value))
			{
				limits.Value = 1.0;
			}

			Confirmation newTaskNotification = new Confirmation
			{
				Content = limits
			};
			_adjustLimitsRequest.Raise(newTaskNotification);

			if (newTaskNotification.Confirmed)
			{
				using (TableUpdateLock.Lock(_model))
				{
					_model.Floor = limits.HasFloor ? limits.Floor : double.NaN;
					_model.Ceiling = limits.HasCeiling ? limits.Ceiling : double.NaN;
					_model.DefaultFactor = limits.FillBlanks ? limits.Value : double.NaN;
				}
			}
		}

		public bool CanSetFactorLimits()
		{
			return HasFactorSeries;
		}

		/// <summary>
		/// Number of exposures
		/// </summary>
		public int GetNumberOfExposures()
		{
			return _model.ExposureAxis.Count;
		}
		/// <summary>
		/// Takes a grid row. Triangle rows, rows past the index and the header row give false; any
		/// row of the InterpolatedSelected, RatioToUltimate or InterpolatedRatioToUltimate blocks,
		/// title rows included, gives true.
		/// </summary>
		public bool IsBellowRatioToUltimateRow(int rowId)
		{
			int rowIndex = rowId - 1;
			IAbsoluteAxis rowAxis = _model.ExposureAxis;
			if (rowIndex < rowAxis.Count)
			{
				return false;
			}

			rowIndex -= rowAxis.Count;
			if (rowIndex < 0 || rowIndex >= _blockRows.Count)
			{
				return false;
			}
			BlockRowDescriptor desc = _blockRows[rowIndex];
			switch(desc.Block)
			{
				case ExhibitBlockType.InterpolatedSelected:
				case ExhibitBlockType.RatioToUltimate:
				case ExhibitBlockType.InterpolatedRatioToUltimate:
					return true;
			}
			return false;
		}

		/// <summary>
		/// The tail factor button is disabled on those lower block rows and whenever there is no
		/// Selected factor series.
		/// </summary>
		public bool TfaButtonEnabled => !IsBellowRatioToUltimateRow(_selectedRow) && HasFactorSeries;
	}
}
