/*
 * Presents one input table of a segment as a grid, with row 0 and column 0 as headers, one row per
 * exposure period followed by total rows, and one column per development period. Cell reads, value
 * edits and cell-note calls arrive in grid coordinates and are shifted down by one. In calendar
 * mode the column is remapped through the development axis before reaching the cumulative or
 * incremental data table chosen by ShowCumulative. Model updates are observed on the view-model
 * scheduler, refresh titles or lock state, and are republished through DataChanged. The
 * constructor creates the subject before setting the toggles, because their setters publish
 * through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Text;
using System.Windows.Input;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prirebex.ViewModel.Interactions;
using Prirebex.Model.Interface;
using Prirebex.Model;
using Prirebex.Model.ReservePro;

namespace Prirebex.ViewModel
{
	public class InputViewModel : TableViewModel<IInputModel>, ITableViewModel
	{
		private readonly IInputModel input;

		private bool showCumulative;

		private bool showCalendar;

		/// <summary>
		/// Feeds DataChanged; toggles and model updates push the given CellRegion or a new default
		/// one.
		/// </summary>
		private  Subject<CellRegion> localSource;

		private readonly DelegateCommand toggleCumulative;

		private readonly DelegateCommand toggleCalendar;

		private readonly DelegateCommand extendRow;

		/// <summary>
		/// Final answer of CanToggleCalendar once the table has more than one entry along both
		/// dimensions.
		/// </summary>
		private readonly bool canToggleCalendar = true;

		private readonly InteractionRequest<Notification> extendRowRequest = new InteractionRequest<Notification>();

		private bool _showLocked;

		/// <summary>
		/// Looked up in the constructor with the table's RPID modulo 1000, and a hit sets the
		/// initial ShowCalendar. For example, RPID 2035 gives key 35, which maps to true.
		/// </summary>
		private static Dictionary<int, bool> calendarModePolicy = new Dictionary<int, bool>
														{
															{33,true},
															{34,true},
															{35,true},
															{36,true},
															{37,true},
															{38,true},
															{39,true}
														};

		public ICommand ToggleCumulative => toggleCumulative;

		public ICommand ToggleCalendar => toggleCalendar;

		public ICommand ExtendRowCommand => extendRow;

		public IInteractionRequest ExtendRowRequest => extendRowRequest;

		public bool ShowCumulative
		{
			get => showCumulative;
			set
			{
				// SetProperty returns true only on a real change, so the suffixed titles and the
				// grid refresh only when the value actually flips.
				if (SetProperty(ref showCumulative, value))
				{
					OnPropertyChanged("Title");
					OnPropertyChanged("TitleWithId");
					PublishUpdate();
				}
			}
		}

		public bool ShowCalendar
		{
			get => showCalendar;
			set
			{
				if (SetProperty(ref showCalendar, value))
				{
					// Calendar mode changes RowCount, so the view must re-read the row count
					// before it redraws.
					OnPropertyChanged("RowCount");
					PublishUpdate();
				}
			}
		}

		protected void PublishUpdate(CellRegion cellRegion = null)
		{
			localSource.OnNext(cellRegion ?? new CellRegion());
		}

		public IObservable<CellRegion> DataChanged => localSource;

        /// <summary>
        /// One header row, one row per exposure period, one total row, and one more in calendar
        /// mode. With 10 exposure periods this gives 12 rows, or 13 in calendar mode.
        /// </summary>
        public override int RowCount => input.ExposureAxis.Count + 1 + (ShowCalendar ? 1 : 0);

        public override int ColumnCount => input.DevelopmentAxis.Count + 1;

        /// <summary>
        /// Column 0 is tested first, so the top-left corner goes to GetRowHeaderCell with row -1.
        /// An InvalidOperationException from any lookup shows the cell as disabled instead of
        /// propagating.
        /// </summary>
        public void GetCellInfo(int row, int column, ref CellData cell)
		{
			try
			{
				if (column == 0)
				{
					GetRowHeaderCell(row - 1, ref cell);
				}
				else if (row == 0)
				{
					GetColumnHeaderCell(column - 1, ref cell);
				}
				else
				{
					GetNonHeaderCell(row - 1, column - 1, ref cell);
				}
			}
			catch (InvalidOperationException)
			{
				this.Disabled(ref cell);
			}
		}

		protected override void GetNonHeaderCell(int row, int column, ref CellData cell)
		{
			if (row < input.ExposureAxis.Count)
			{
				GetDataCell(row, column, ref cell);
			}
			else
			{
				GetColumnTotal(column, ref cell);
			}
		}

		/// <summary>
		/// Sums only numeric, non-NaN values of the data rows, read through GetDataCell so the
		/// calendar mapping applies. The total stays null until some value counts, so an empty
		/// column shows NaN rather than 0. For example, 5, NaN and 3 give 8.
		/// </summary>
		private void GetColumnTotal(int column, ref CellData cell)
		{
			var dataCell = new CellData();
			double? total = null;
			for (int row = 0; row < input.ExposureAxis.Count; row++)
			{
				GetDataCell(row, column, ref dataCell);
				if (dataCell.ValueType == CellValueType.Numeric && !double.IsNaN(dataCell.GetNumericValue()))
				{
					total = (total ?? 0) + dataCell.GetNumericValue();
				}
			}

			cell.IsReadOnly = true;
			cell.SetValue((DoubleValue)(total ?? double.NaN), input.NumberFormat);
		}

		protected virtual void GetDataCell(int row, int column, ref CellData cell)
		{
			if (ShowCalendar)
			{
				// In calendar mode the grid column is a calendar offset. The row's start offset
				// turns it into a development column, and a negative result means the cell has no
				// development counterpart.
				column = input.DevelopmentAxis.GetAbsoluteIndex(input.ExposureAxis.GetStartOffset(row), column);
				if (column < 0)
				{
					this.Disabled(ref cell);
					return;
				}
			}

			// The table's own state decides whether the cell is disabled, read-only or editable.
			CellState state = Triangle.GetCellState(row, column);
			if (state == CellState.Disabled)
			{
				this.Disabled(ref cell);
				return;
			}

			cell.SetValue(Triangle.GetValue(row, column), input.NumberFormat);
			cell.IsReadOnly = (state == CellState.Readonly);
			cell.Comment = input.GetCellNote(row, column);
		}

		public bool HasFormula(int row, int column)
		{
			return input.Formula != null;
		}

		public string GetFormula(int rowIndex, int columnIndex)
		{
			return input.Formula.ToFormulaString();
		}


		public string SegmentName => input.Segment.Name;
		/// <summary>
		/// Every data read and every UpdateValue write goes through this, so flipping
		/// ShowCumulative changes both what is shown and which table edits land in.
		/// </summary>
		private IDataTable Triangle => ShowCumulative ? input.Cumulative : input.Incremental;

		public override string CompositeTitle
		{
			get
			{
				string title = ShortName;
				return CanToggleCumulative()
						? title + " - " + (ShowCumulative ? "Cumulative" : "Incremental")
						: title;
			}
		}

		public override string Title
		{
			get
			{
				string title = input.CatalogRef.Name;
				return CanToggleCumulative()
						? title + " - " + (ShowCumulative ? "Cumulative" : "Incremental")
						: title;
			}
		}

		public override string TitleWithId
		{
			get
			{
				// Uses the table id modulo 1000, so id 2035 with table name "Paid" gives "35 -
				// Paid".
				string title = $"{TableId % 1000 } - {TableName}";
				return CanToggleCumulative()
                    ? title + " - " + (ShowCumulative ? "Cumulative" : "Incremental")
                    : title;
			}
		}

		public override string ShortName => input.CatalogRef.ShortName;


		public string GetStateTitle(string stateName)
		{
			return Title;
		}

		public string ObjectType => "Data";

		private void GetColumnHeaderCell(int column, ref CellData cell)
		{
			cell.IsReadOnly = true;

			// Calendar headers are dates taken from the first exposure period's start date plus
			// the column offset. Otherwise the development labels are shown.
			if (ShowCalendar)
				cell.SetValue(input.DevelopmentAxis.GetAbsoluteDate(input.ExposureAxis.GetStartDate(0), column), "d");
			else
				cell.SetValue(input.DevelopmentAxis.GetLabel(column));
		}

        /// <summary>
        /// Takes an already shifted row: -1 is the corner and shows the axis name, and with
        /// HasAllPrior row 0 is "Prior". A one-period axis shows its label instead of a date, and
        /// rows past the axis are totals.
        /// </summary>
        protected virtual void GetRowHeaderCell(int row, ref CellData cell)
		{
			cell.IsReadOnly = true;

			IAbsoluteAxis axis = input.ExposureAxis;
			if (row < 0)
			{
				cell.SetValue(axis.Name);
				return;
			}

			if (axis.HasAllPrior && row == 0)
			{
				cell.SetValue("Prior");
				return;
			}

			if (row < axis.Count)
			{
				if (axis.Count == 1)
					cell.SetValue(axis.GetLabel(row));
				else
					cell.SetValue(axis.GetPeriodEnd(row), "d");

				return;
			}

			cell.SetValue("Total");
		}

		public override string Footnote => input.Footnote;


		protected override IEnumerable<ITableReference> GetFootnoteReferences()
		{
			return input.SourceTables;
		}

		protected override int TableId => input.CatalogRef.RPID;

		public override string TableName => input.CatalogRef.Name;

		public int RPID => TableId;

        public bool IsColumn => input.DevelopmentAxis.Count == 1;

        public bool ShowLocked
		{
			get { return _showLocked; }
			set
			{
				if (SetProperty(ref _showLocked, value))
				{
				    OnPropertyChanged("ShowLocked");
				    PublishUpdate();
				}
			}
		}

		public InputViewModel(IInputModel input) : base(input.Segment)
		{
			this.input = input;

			//publish update to this view
			localSource = new Subject<CellRegion>();
			CompositeDisposable.Add(localSource);

			// The first Do runs for every update, including TableClosed, which sets IsDeleted. The
			// Where then drops header changes and everything after deletion. Other updates refresh
			// the footnote and command availability, then republish the grid.
			CompositeDisposable.Add(input.Updated.ObserveOn(GetScheduler())
				.Do(tu =>
				 {
					// Update Title:
					// if the update comes from a table in the same hence property changed then the title will be updated automatically
					switch (tu.UpdateType)
					{
						case RpUpdateType.HeaderChanged:
						{
							OnPropertyChanged("Title");
							OnPropertyChanged("Name");
							OnPropertyChanged("ShortName");
							OnPropertyChanged("TitleWithId");
							break;
						}
						case RpUpdateType.DataChanged:
						{
							ShowLocked = input.Segment.IsLocked(input.CatalogRef);
							break;
						}
						case RpUpdateType.TableClosed:
						{
							IsDeleted = true;
							break;
						}
					}
				 })
				.Where(tu => !IsDeleted && tu.UpdateType != RpUpdateType.HeaderChanged)
				.Do(tu =>
				 {
					OnPropertyChanged("Footnote");
					openSource.RaiseCanExecuteChanged();
					_changeSegmentFormulaCommand.RaiseCanExecuteChanged();
				 })
				.Subscribe(tu => localSource.OnNext(new CellRegion()))
			);

			//toggle settings
			ShowCumulative = input.Cumulative != null;

			// Same modulo-1000 key as TitleWithId.
			if (calendarModePolicy.TryGetValue(input.CatalogRef.RPID % 1000, out var calendarMode))
			{
				ShowCalendar = calendarMode;
			}

			// Comes after the policy lookup, so a historical array always starts in calendar mode
			// whatever the policy says.
			if (input is ISupportHistoricalArray hat && hat.IsHistoricalArray)
			{
				ShowCalendar = true;
			}

			ShowLocked = input.Segment.IsLocked(input.CatalogRef);

			// extend row interaction
			extendRow = new DelegateCommand(InvokeExtendRow, CanExtendRow);
			toggleCalendar = new DelegateCommand(() => ShowCalendar = !ShowCalendar, CanToggleCalendar);
			toggleCumulative = new DelegateCommand(() => ShowCumulative = !ShowCumulative, CanToggleCumulative);

			CompositeDisposable.Add(input.SegmentFormulaChanged.Subscribe(SelectedSegmentFormulaUpdated));

		}
		protected override bool CanOpenGraph(string graphType)
		{
			// An empty graph type needs more than one entry along dimension 0, and "Rows" needs
			// more than one along dimension 1. Any other type is refused.
			if(string.IsNullOrWhiteSpace(graphType))
				return Triangle.GetCount(0) > 1;

			return "Rows" == graphType.Trim()
				? Triangle.GetCount(1) > 1
				: false;
		}

		protected override bool HasDependencies()
		{
			// Fills the sources field as a side effect. When the input has no source tables, it
			// falls back to FD_InputSourceDictionary, keyed by RPID, and uses that entry's single
			// source table.
			sources = input.SourceTables.ToList();
			if(sources.Any())
				return true;
			else
			{
				var catalog = GetCatalogRef();
				if(SegmentModel.FD_InputSourceDictionary.ContainsKey(catalog.RPID))
				{
					var sourceTableId = SegmentModel.FD_InputSourceDictionary[catalog.RPID].SourceTableId;
					var sourceTable = SegmentModel.GetReference(sourceTableId);
					sources = new List<ITableReference> { sourceTable };
					return true;
				}
			}
			return false;
		}

		private void InvokeExtendRow()
		{
			extendRowRequest.Raise(new SegmentNotification(input.Segment));
		}

		private bool CanToggleCalendar()
		{
			// Checks the cumulative table first and the incremental one only if cumulative is
			// missing. Either way, the table needs more than one entry along both dimensions.
			var tri = input.Cumulative ?? input.Incremental;

			if (tri == null || tri.GetCount(0) <= 1 || tri.GetCount(1) <= 1)
				return false;

			return canToggleCalendar;
		}

		private bool CanToggleCumulative() { return input.Cumulative != null && input.Incremental != null; }

		private bool CanExtendRow()
		{
			return input.IsResizable;
		}

		public void BeginUpdate()
		{
			input.BeginUpdate();
		}

		public void EndUpdate()
		{
			input.EndUpdate();
		}

		public void UpdateValue(int row, int column, bool val)
		{
		}

		public void UpdateValue(int row, int column, string val)
		{
		}

		/// <summary>
		/// Takes grid coordinates, so any header row or column throws. A calendar cell with no
		/// development counterpart is ignored without writing anything.
		/// </summary>
		public virtual void UpdateValue(int row, int column, double val)
		{
			if (row <= 0 || column <= 0)
				throw new InvalidOperationException();

			row--;
			column--;

			if (ShowCalendar)
			{
				column = input.DevelopmentAxis.GetAbsoluteIndex(input.ExposureAxis.GetStartOffset(row), column);
				if (column < 0)
					return;
			}
			Triangle.SetValue(row, column, val);
		}

		/// <summary>
		/// A note may be edited only where GetCellInfo reports the cell as writable, which reuses
		/// every header, disabled and calendar rule.
		/// </summary>
		public override bool CanEditCellNote(int row, int col)
		{
			CellData cell = new CellData();
			GetCellInfo(row, col, ref cell);

			return !cell.IsReadOnly;
		}

		public override bool CanDeleteCellNote(int row, int col)
		{
			// Uses the same shift and calendar mapping as the other note methods.
			return HasCellNote(row, col);
		}

		public override CatalogItemReference GetCatalogRef()
		{
			return input.CatalogRef;
		}

		/// <summary>
		/// Same shift and calendar mapping as UpdateValue; an unmapped calendar cell reports no
		/// note.
		/// </summary>
		public override bool HasCellNote(int row, int col)
		{
			row--;
			col--;

			if (ShowCalendar)
			{
				col = input.DevelopmentAxis.GetAbsoluteIndex(input.ExposureAxis.GetStartOffset(row), col);
				if (col < 0)
					return false;
			}
			return input.HasCellNote(row, col);
		}

		/// <summary>
		/// An unmapped calendar cell yields an empty string rather than a lookup.
		/// </summary>
		public override string GetCellNote(int row, int col)
		{
			row--;
			col--;

			if (ShowCalendar)
			{
				col = input.DevelopmentAxis.GetAbsoluteIndex(input.ExposureAxis.GetStartOffset(row), col);
				if (col < 0)
					return string.Empty;
			}

			return input.GetCellNote(row, col);
		}

		/// <summary>
		/// Writes to an unmapped calendar cell are dropped.
		/// </summary>
		public override void InsertOrUpdateCellNote(int row, int col, string note)
		{
			row--;
			col--;

			if (ShowCalendar)
			{
				col = input.DevelopmentAxis.GetAbsoluteIndex(input.ExposureAxis.GetStartOffset(row), col);
				if (col < 0)
					return;
			}

			input.InsertOrUpdateCellNote(row, col, note);
		}

		/// <summary>
		/// Deletes on an unmapped calendar cell are dropped.
		/// </summary>
		public override void DeleteCellNote(int row, int col)
		{
			row--;
			col--;

			if (ShowCalendar)
			{
				col = input.DevelopmentAxis.GetAbsoluteIndex(input.ExposureAxis.GetStartOffset(row), col);
				if (col < 0)
					return;
			}

			input.DeleteCellNote(row, col);
		}

		/// <summary>
		/// Builds one string holding every note of the input, each headed by FormatCellNoteHeader
		/// for its stored row and column.
		/// </summary>
		public string GetCellNote()
		{
			StringBuilder sb = new StringBuilder();
			PrintCellNotes(sb, input, i => FormatCellNoteHeader(i.Row, i.Col));
			return sb.ToString();
		}

		/// <summary>
		/// Receives stored table coordinates, not grid ones. A two-dimensional cell gives "period
		/// end, development label", or "period end, calendar date" in calendar mode, with "Prior"
		/// replacing the period end for an all-prior row 0.
		/// </summary>
		protected string FormatCellNoteHeader(int row, int col)
		{
			// single column triangle
			if (input.ExposureAxis.Count == 1)
				return input.DevelopmentAxis.GetLabel(col);

			// single row triangle
			if (input.DevelopmentAxis.Count == 1)
			{
				if (input.ExposureAxis.HasAllPrior && row == 0)
					return "Prior";
				else
					return FormatDate(input.ExposureAxis.GetPeriodEnd(row));
			}

			if (input.ExposureAxis.HasAllPrior && row == 0)
			{
				if (ShowCalendar)
					return $"{"Prior"}, {FormatDate(input.DevelopmentAxis.GetAbsoluteDate(input.ExposureAxis.GetStartDate(0), col))}";
				return $"{"Prior"}, {input.DevelopmentAxis.GetLabel(col)}";
			}

			if (ShowCalendar)
				return $"{FormatDate(input.ExposureAxis.GetPeriodEnd(row))}, {FormatDate(input.DevelopmentAxis.GetAbsoluteDate(input.ExposureAxis.GetStartDate(row), col))}";
			else
				return $"{FormatDate(input.ExposureAxis.GetPeriodEnd(row))}, {input.DevelopmentAxis.GetLabel(col)}";
		}

		/// <summary>
		/// A locked table never allows the change. Otherwise it needs a calculated segment
		/// definition and an input that is not read-only.
		/// </summary>
		protected override bool CanChangeSegmentFormula()
		{
			if (ShowLocked)
			{
				return false;
			}
			return input.Segment.CalculatedSegmentDefinition != null && !input.IsReadOnly;
		}

		protected override void ChangeSegmentFormula()
		{
			var calcDef = input?.Segment?.CalculatedSegmentDefinition;
			if (calcDef == null)
				return;

			var sortedSourceSegments = new List<KeyValuePair<int, SourceSegmentReference>>();

			// Pairs each formula source with its segment's DisplayOrder, so the query below passes
			// the sources in display order; ties keep their original order.
			foreach (var sourceSegment in calcDef.Sources)
			{
				var source = input.Segment.Owner.GetSegment(sourceSegment.SegmentGuid);
				sortedSourceSegments.Add(new KeyValuePair<int, SourceSegmentReference>(source.DisplayOrder, sourceSegment));
			}

			ChangeSegmentFormula(input.SourceSegment,
				from kvp in sortedSourceSegments orderby kvp.Key select kvp.Value)
				.ConfigureAwait(false);
		}

		/// <summary>
		/// Called back with the source segment that was chosen, and stores it on the input.
		/// </summary>
		protected override void UpdateSourceSegmentReference(SourceSegmentReference segRef)
		{
			input.SourceSegment = segRef;
		}
	}
}
