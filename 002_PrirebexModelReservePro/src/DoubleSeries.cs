using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using Prirebex.Model.Interface;

namespace Prirebex.Model.ReservePro
{
	/// <summary>
	/// Holds a one-dimensional value series over an ISeriesBase, with an optional note container.
	/// </summary>
	internal class DoubleSeries : ISeriesModel, ISupportRPID
	{
		#region Data Members

		// backing ISeriesBase
		private readonly ISeriesBase _target;

		// backing list of values. Avoid allocations of backing list by delayed instantiation
		private List<double> _data;

		// subject to implement notifications
		private Subject<TableUpdate> _updated;

		// cell note container
		readonly ICellNoteContainer _cellNotes;

		#endregion

		#region (de)construction

		public DoubleSeries(ISeriesBase target, ICellNoteContainer cellNoteContainer)
		{
			this._target = target ?? throw new ArgumentNullException(nameof(target));
			this._cellNotes = cellNoteContainer;
			this._updated = new Subject<TableUpdate>();
			this.TitleTemplate = "Double series";
		}

		#endregion

		public ISeriesBase Target => this._target;

		public string TitleTemplate { get; set; }

		/// <summary>
		/// The list is created on first access from InitialValues, so a series that is never
		/// touched allocates nothing.
		/// </summary>
		private List<double> Data => this._data ?? (this._data = this._target.InitialValues.ToList());

		#region ISeriesModel - other implementations

		public bool IsReferenceSource => false;


		/* interesting hack to get parent table RPID down to the Series. 
		 * If other tables need parents, we'll need to do something a bit 
		 * more encapsulated. I could not find a nice way to avoid this hack.*/
		public int ParentTableRPID { get; set; }

		public int GetCount() => this._target.GetCount();

		public CellState GetCellState(int x)
		{
			if (x < 0)
			{
				// Negative indexes denote formula cells.
				return CellState.Formula;
			}

			return this._target.IsReadOnly ? CellState.ReadOnly : CellState.Normal;
		}

		/// <summary>
		/// Out-of-range reads return NaN instead of throwing.
		/// </summary>
		public DoubleValue GetValue(int x) => x >= 0 && x < this.Data.Count ? this.Data[x] : double.NaN;

		public void SetValue(int x, double val)
		{
			// do a bounds check against the target series, and bail if set is out of the series
			var targetCount = this.GetCount();
			// Writes outside the target count are silently ignored.
			if (x < 0 || x >= targetCount)
			{
				return;
			}

			// The backing list is padded with NaN when it is shorter than the target, for example
			// after the axis has grown.
			while (x >= this.Data.Count)
			{
				this.Data.Add(double.NaN);
			}

			this.Data[x] = val;

			// Raised on every set; AdjustmentModel reacts by running Recalc once per value
			// written.
			this._updated.OnNext(new TableUpdate(RpUpdateType.SeriesValueUpdate, x, 0));

			// Only manual weights are pushed to a target that supports live weights.
			if (this.Type == SeriesType.ManualWeight)
			{
				(this._target as ISupportLiveWeights)?.UpdateWeight(this.ParentTableRPID, this.RPID, x, val);
			}
		}

		public IObservable<TableUpdate> Updated => this._updated;

		/// <summary>
		/// TitleTemplate is a format string, and {0} is replaced by the target title.
		/// </summary>
		public string Title => string.Format(this.TitleTemplate, this._target.Title);

		// set the cell note.
		public void InsertOrUpdateCellNote(int x, string note)
		{
			if (this._cellNotes != null)
			{
				this._cellNotes.InsertOrUpdateCellNote(x, 0, note);
				this._updated.OnNext(new TableUpdate(RpUpdateType.Reset, 0));
			}
		}

		// remove the cell note
		public void DeleteCellNote(int x)
		{
			if (this._cellNotes != null)
			{
				this._cellNotes.DeleteCellNote(x, 0);
				this._updated.OnNext(new TableUpdate(RpUpdateType.Reset, 0));
			}
		}

		// get the cell note for the x value
		public string GetCellNote(int x) => this._cellNotes?.GetCellNote(x, 0);

		// indicates if a cell has a cell note
		public bool HasCellNote(int x) => this._cellNotes != null && this._cellNotes.HasCellNote(x, 0);

		public string NumberFormat => this._target.NumberFormat;

		public IList<FormulaToken> Formula => new FormulaToken[0];

		public IEnumerable<ITableReference> SourceTables => Enumerable.Empty<ITableReference>();

		public bool IsHidden => false;

		public SeriesType Type { get; set; }

		public int RPID => (this._target as ISupportRPID)?.RPID ?? 0;

		public double GetAggregate(AggregateFunctions agFunc, int subIndex)
		{
			// there is only one aggregate function supported "recorded total", and only in non-user-entry columns            
			return (agFunc != AggregateFunctions.SingleSeriesRecordedTotal || this.Type == SeriesType.ManualWeight) ? double.NaN : this.Sum();
		}

		#endregion

		#region internals - backdoor manipulation

		/// <summary>
		/// Inserts new element at position.
		/// </summary>
		/// <param name="pos"></param>
		internal void InsertPeriod(int pos)
		{
			// Positions at or beyond the current length are ignored, since reads there already
			// return NaN.
			if (pos >= this.Data.Count)
			{
				return;
			}

			this.Data.Insert(pos, double.NaN);
		}

		/// <summary>
		/// Removes the element at position
		/// </summary>
		/// <param name="pos"></param>
		internal void RemovePeriod(int pos)
		{
			if (pos >= this.Data.Count)
			{
				return;
			}

			this.Data.RemoveAt(pos);
		}

		/// <summary>
		/// Reset the backing array so it will index into the new base series
		/// </summary>
		/// <param name="clearManual"></param>
		internal void Reset(bool clearManual) => this._data = clearManual ? Enumerable.Range(0, this.GetCount()).Select(_ => double.NaN).ToList() : null;

		internal void ClearAllNotes() => this._cellNotes?.ClearAll();

		internal IEnumerable<KeyValuePair<int, string>> GetCellNotes() => this._cellNotes?.GetCellNotes().Select(i => new KeyValuePair<int, string>(i.Key.Row, i.Value))
				   ?? Enumerable.Empty<KeyValuePair<int, string>>();

		#endregion

		public void Compress(Compression compression)
		{
			var count = this.GetCount();

			// clear notes in any case since they can't be propagated with any certainty
			this._cellNotes?.ClearAll();

			// A series that was never materialised has nothing to compress.
			if (this._data == null)
			{
				return;
			}

			// Weights, factors and additive values are each merged by a different rule.
			switch (this.Type)
			{
				case SeriesType.ManualWeight:
					this._data = compression.Weights(this._data).ToList();
					break;

				case SeriesType.ManualFactor:
					this._data = compression.Factors(this._data).ToList();
					break;

				default:
					this._data = compression.Additive(this._data).ToList();
					break;
			}
		}

		// Used to determine the exact count of elements in the backing array (if it exists)
		public int GetCurrentCount() => this.Data.Count;
	}
}
