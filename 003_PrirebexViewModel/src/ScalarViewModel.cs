/*
 * Presents one scalar model value as a two-row, one-column table for the grid. Row 0 is a
 * read-only "(Fixed Number)" caption and row 1 holds the value. Edits pass straight through to the
 * model, and cell notes are delegated to it. Model updates, renames and changes to the segment's
 * calculated definition are turned into an empty CellRegion pushed through localSource, which grid
 * consumers observe as DataChanged.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using Prism.Events;
using System.Reactive.Disposables;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Solrotec.LossReserving.UI.Common;

namespace Prirebex.ViewModel
{
	public class ScalarViewModel : TableViewModel<IScalarModel>, ITableViewModel
	{
		private IScalarModel _model;

		public IInputCell Value { get; set; }

		/// <summary>
		/// The base receives the model's segment. Value wraps the same model, so reads and writes
		/// through it hit the model directly.
		/// </summary>
		public ScalarViewModel(IScalarModel model) : base(model.Segment)
		{
			_model = model;

			Value = new ScalarCell(model);

			// localSource is null before this assignment and after Dispose, so every push checks
			// for null first.
			this.localSource = new Subject<CellRegion>();
			this.CompositeDisposable.Add(localSource);

			this.CompositeDisposable.Add(
				_model.Updated.ObserveOn(GetScheduler()).Subscribe(tu =>
				{
					// Table invalidation only flags the view model as deleted and returns without
					// a refresh push. A rename raises Title and Name and then falls through to the
					// refresh below.
					if (tu.UpdateType == RpUpdateType.InvalidateTable)
					{
						this.IsDeleted = true;
						return;
					}
					else if (tu.UpdateType == RpUpdateType.RenameTable)
					{
						this.OnPropertyChanged(nameof(Title));
						OnPropertyChanged("Name");
					}
					
					this.localSource?.OnNext(new CellRegion());
				})
			);

			// A change to the segment's calculated definition can switch the cell's read-only
			// state, so the grid is told to redraw.
			_model.Segment.PropertyChanged
				.Where(c => c == nameof(model.Segment.CalculatedSegmentDefinition))
				.Subscribe(_ =>
				{
					this.localSource?.OnNext(new CellRegion());
				});
		}

		/// <summary>
		/// Every property change also pushes a refresh, so bound grids redraw on any change the
		/// base class reports.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			if (localSource != null)
			{
				localSource.OnNext(new CellRegion());
			}
		}

		private double updateStarted;

		public string TopLeftCorner => "(Fixed Number)";

		#region Table Properties

		public override string Title => _model.CatalogRef.Name;
		public override string ShortName => _model.CatalogRef.ShortName;

		public override string TableName => _model.CatalogRef.Name;
		public string SegmentName => _model.Segment.Name;
		public string ObjectType => string.Empty;
		/// <summary>
		/// Row 0 holds the caption and row 1 holds the number.
		/// </summary>
		public override int RowCount => 2;

		public override int ColumnCount => 1;

		public IObservable<CellRegion> DataChanged => localSource;
		private bool isDeleted;

		public override string Footnote => string.Empty;

		#endregion

		#region Protected methods for tables

		protected override int TableId
		{
			get
			{
				return _model.CatalogRef.RPID;
			}
		}

		#endregion

		#region IDisposable implementation

		private Subject<CellRegion> localSource;

        private bool disposedValue = false;

		/// <summary>
		/// Releasing localSource ends DataChanged for subscribers. Nulling it makes later pushes
		/// no-ops.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
            if (!disposedValue)
            {
                if (disposing)
                {
					// Dispose managed state (managed objects).
					localSource.Dispose();
					localSource = null;
				}

                disposedValue = true;
            }
		}

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }

		#endregion

		public string GetStateTitle(string stateName) => Title;

		/// <summary>
		/// Row 0 returns the caption as read-only. Any other row shows the value in the model's
		/// NumberFormat, or an empty string when there is none. It becomes read-only when the
		/// calculated segment definition has a rule for this table. An InvalidOperationException
		/// during lookup leaves the cell cleared and read-only.
		/// </summary>
		public void GetCellInfo(int row, int column, ref CellData cell)
		{
            try
            {
                if (row == 0)
                {
                    cell.IsReadOnly = true;
                    cell.SetValue(TopLeftCorner);
                    return;
                }
                
                if (Value.HasValue)
                    cell.SetValue(Value.Value, _model.NumberFormat, false);
                else
                    cell.SetValue(string.Empty);

                cell.Comment = GetCellNote(row, column);
                cell.IsReadOnly = this._model.Segment.CalculatedSegmentDefinition?.GetTableRule(GetCatalogRef()) != null;
            }
            catch (InvalidOperationException)
            {
                Disabled(ref cell);
            }
		}

		/// <summary>
		/// Only position (0,0) gets the value here, formatted with "N", or NaN when there is no
		/// value. Every other position is cleared and locked.
		/// </summary>
		protected override void GetNonHeaderCell(int row, int column, ref CellData cell)
		{
			if (row == 0 && column == 0)
			{
				if (Value.HasValue)
				{
					cell.SetValue(Value.Value, "N", false);
				}
				else
				{
					cell.SetValue(Double.NaN, "N", false);
				}
			}
			else
			{
				Disabled(ref cell);
			}
		}

		private void Disabled(ref CellData cell)
		{
			cell.ClearValue();
			cell.IsReadOnly = true;
		}

		public void BeginUpdate()
		{
		}

		public void EndUpdate()
		{
			
		}

		public void UpdateValue(int row, int column, bool val)
		{
		}

		public void UpdateValue(int row, int column, string val)
		{
		}

		/// <summary>
		/// Only the value cell (row 1, column 0) accepts numbers. For example, UpdateValue(1, 0,
		/// 3.5) calls SetValue(3.5) on the model, and any other position throws.
		/// </summary>
		public void UpdateValue(int row, int column, double val)
		{
			if (row != 1 || column != 0)
			{
				throw new InvalidOperationException();
			}

			this._model.SetValue(val);
		}

		public override bool GetNextWritable(ref CellPosition cellPos, bool preferDown) => false;

		public bool HasFormula(int row, int column) => false;
		
		public string GetFormula(int rowIndex, int columnIndex) => throw new InvalidOperationException();

		
		/// <summary>
		/// Reuses GetCellInfo, so the caption row and cells locked by a table rule cannot take
		/// notes.
		/// </summary>
		public override bool CanEditCellNote(int row, int col)
		{
			CellData cell = new CellData();
			GetCellInfo(row, col, ref cell);
			if(cell.IsReadOnly)
			{
				return false;
			}
			return true;
		}

		public override bool CanDeleteCellNote(int row, int col)
		{
			if (_model.HasCellNote(row, col))
			{
				return true;
			}
			return false;
		}

		public override CatalogItemReference GetCatalogRef()
		{
			return _model.CatalogRef;
		}

		public override bool HasCellNote(int row, int column)
		{
			return _model.HasCellNote(row, column);
		}

		public override string GetCellNote(int row, int col)
		{
			return _model.GetCellNote(row, col);
		}

		public override void InsertOrUpdateCellNote(int row, int col, string note)
		{
			_model.InsertOrUpdateCellNote(row, col, note);
		}

		public override void DeleteCellNote(int row, int col)
		{
			_model.DeleteCellNote(row, col);
		}

		/// <summary>
		/// Reads the note of the value cell at row 1, column 0.
		/// </summary>
		public string GetCellNote() => _model.GetCellNote(1, 0);

		class ScalarCell : IInputCell, IFormattable
		{
			IScalarModel _model;
			public ScalarCell(IScalarModel model)
			{
				_model = model;
			}
			/// <summary>
			/// Always reports a value, so the model is treated as never empty here.
			/// </summary>
			public bool HasValue => true;

			public double Value => _model.Value;

			public void ClearValue() => _model.ClearValue();

			public void SetValue(double value) => _model.SetValue(value);

			public string ToString(string format, IFormatProvider formatProvider) => Value.ToString(format, formatProvider);
		}
	}
}
