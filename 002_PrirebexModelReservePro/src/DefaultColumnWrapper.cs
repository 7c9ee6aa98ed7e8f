/*
 * Presents, as a read-only series, a per-row choice among the columns of a method model. Each row
 * keeps an index into the source's Columns list, with -1 meaning no choice, and GetValue reads the
 * chosen column at that row, optionally raised to the cumulative value of a floor input. Changes
 * to the choices or to the floor are pushed through the Updated subject: a Value update with a row
 * number for a single cell, or a None update at row 0 for the whole table. Period insert, append
 * and remove keep the index list in step with the target's exposure axis.
 */
using Prirebex.Model.Interface;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Linq;
using System;

namespace Prirebex.Model.ReservePro
{
	internal class DefaultColumnWrapper : ISeriesModel
	{
		private bool _useFloor;
		private IInputModel _floor;
		private IDisposable _floorUpdates;

		private IMethodModel _source;
		private List<int> _valueIndexes;
		private readonly IInputModel _target;
		Subject<TableUpdate> _updated = new Subject<TableUpdate>();

		public DefaultColumnWrapper(IMethodModel source, List<int> valueIndexes, IInputModel target)
		{
			_source = source;
			_valueIndexes = valueIndexes;
			_target = target;

			// The caller's list is stored, not copied, and is trimmed in place to the exposure
			// axis length; e.g. 12 indexes against 10 periods removes the 2 entries from index 10
			// on.
			int extra = _valueIndexes.Count - _target.ExposureAxis.Count;
			if (extra > 0)
			{
				_valueIndexes.RemoveRange(_target.ExposureAxis.Count, extra);
			}
		}

		/// <summary>
		/// Clear the value indexes.
		/// </summary>
		/// <remarks>
		/// This is intended to set the automation back to the "original".
		/// </remarks>
		public void ResetValueIndexes()
		{
			// Entries are set to -1 rather than removed, and no update is raised, so the caller
			// has to recompute afterwards.
			for (int i = 0; i < _valueIndexes.Count; i++)
			{
				_valueIndexes[i] = -1;
			}
		}

		private int GetSourceIndex(int row)
		{
			// Rows past the source axis or past the stored list read as -1, so rows that were
			// never chosen behave as having no choice.
			if (row >= _source.Axis.Count)
				return -1;
			if (row < 0 || row >= _valueIndexes.Count)
				return -1;
			return _valueIndexes[row];
		}

		private void SetSourceIndex(int row, int index)
		{
			// Pads with -1 up to the row, e.g. a list of 3 and row 5 adds entries 3, 4 and 5
			// before index 5 is set.
			while (row >= _valueIndexes.Count)
			{
				_valueIndexes.Add(-1);
			}
			_valueIndexes[row] = index;
			_updated.OnNext(new TableUpdate(RpUpdateType.Value, row));
		}

		internal IInputModel Floor
		{
			get { return _floor; }
			private set
			{
				// The old subscription is dropped first so that only the current floor drives
				// updates.
				DisposeHelper.DisposeAndClear(ref _floorUpdates);
				_floor = value;
				if (_floor != null)
				{
					_floorUpdates = _floor.Updated.Subscribe(OnFloorUpdated);
				}
			}
		}

		internal void SetFloor(IInputModel floor, bool enabled, bool isProjectClosing = false)
		{
			Floor = floor;
			UseFloor = enabled;
			// When the project is closing, the whole-table notification is suppressed.
			if (!isProjectClosing)
			{
				_updated.OnNext(new TableUpdate(RpUpdateType.None, 0));
			}
		}

		internal bool UseFloor
		{
			get { return _useFloor; }
			private set
			{
				_useFloor = value;
			}
		}

		private void OnFloorUpdated(TableUpdate tu)
		{
			// A COUNT update clears the floor and turns it off, so the _useFloor check below then
			// returns.
			if (tu.UpdateType == RpUpdateType.COUNT)
			{
				SetFloor(null, false, false);
			}
			if (!_useFloor)
				return;
			// Row-level changes to the floor are forwarded as single-cell updates; any other kind
			// becomes a whole-table update.
			if (tu.UpdateType == RpUpdateType.Indexes || tu.UpdateType == RpUpdateType.Value)
			{
				_updated.OnNext(new TableUpdate(RpUpdateType.Value, tu.Row));
			}
			else
			{
				_updated.OnNext(new TableUpdate(RpUpdateType.None, 0));
			}
		}


		#region ISeriesModel Members

		public void Compress(Compression compression)
		{
		}

		public bool IsReferenceSource
		{
			get { return false; }
		}

		public int GetCount()
		{
			return _source.Axis.Count;
		}

		public bool IsExcluded(int x, int y)
		{
			return false;
		}

		public void SetExcluded(int x, int y, bool val)
		{
		}

		public CellState GetCellState(int x)
		{
			return CellState.Editable;
		}

		public DoubleValue GetValue(int x)
		{
			// Get the value of the selected source
			var source = GetSelectedSource(x);
			// With no valid column chosen, the value is NaN.
			var val = source?.GetValue(x) ?? double.NaN;

			// If we use floor and values is below floor, use the floor
			if (_floor != null && _useFloor)
			{
				// The floor applies only when both numbers are real; e.g. a value of 80 against a
				// floor of 100 returns 100 with its flag set, while 120 is returned unchanged.
				var fv = _floor.Cumulative.GetValue(x, -1);
				if (!double.IsNaN(fv) && !double.IsNaN(val))
				{
					if (val < fv)
						return new DoubleValue(fv, true);
				}
			}
			return val;
		}

		public void SetValue(int x, double val)
		{
			// Values come only from the chosen columns, so direct writes are rejected.
			throw new System.InvalidOperationException();
		}

		#endregion

		#region ILockable Members

		public void BeginUpdate()
		{
		}

		public void EndUpdate()
		{
		}

		#endregion

		internal ISeriesModel GetSelectedSource(int index)
		{
			var columnIndex = GetSourceIndex(index);
			// An index that no longer fits Columns yields null, and GetValue then gives NaN for
			// that row.
			if (columnIndex < 0 || columnIndex >= _source.Columns.Count)
				return null;
			return _source.Columns[columnIndex];
		}

		internal IEnumerable<int> GetSelectedIndexes()
		{
			var count = GetCount();
			// Yields lazily one index per source axis row, and gives -1 past the stored list.
			for (int i = 0; i < count; i++)
			{
				yield return GetSourceIndex(i);
			}
		}

		private int GetColumnIndex(ISeriesModel model)
		{
			if (model == null)
				return -1;
			for (int i = 0; i < _source.Columns.Count; i++)
			{
				// Matches by reference; null or an unknown model gives -1, which clears the
				// choice.
				if (model == _source.Columns[i])
					return i;
			}
			return -1;
		}

		internal void SetSelectedSource(int index, ISeriesModel model)
		{
			var ci = GetColumnIndex(model);
			SetSourceIndex(index, ci);
		}

		internal void SetSelectedSource(ISeriesModel model)
		{
			var ci = GetColumnIndex(model);
			var count = GetCount();
			// Each row raises its own Value update, so listeners see one notification per row.
			for (int u = 0; u < count; u++)
			{
				SetSourceIndex(u, ci);
			}
		}

		public IObservable<TableUpdate> Updated { get { return _updated; } }

		#region IRCT Members

		public string Title
		{
			get
			{
				return "Default Selected";
			}
		}

		#endregion

		#region ICellNoteContainer Members

		public void InsertOrUpdateCellNote(int x, string note)
		{
		}

		public void DeleteCellNote(int x)
		{
		}

		public string GetCellNote(int x)
		{
			return string.Empty;
		}

		public bool HasCellNote(int x)
		{
			return false;
		}

		#endregion

		#region IFormatStringProvider Members

		public string NumberFormat
		{
			get
			{
				return _target.NumberFormat;
			}
		}

		#endregion

		#region ISeriesModel Members

		public IList<FormulaToken> Formula
		{
			get
			{
				return new FormulaToken[0];
			}
		}

		public IEnumerable<ITableReference> SourceTables
		{
			get
			{
				return Enumerable.Empty<ITableReference>();
			}
		}

		public bool IsHidden
		{
			get
			{
				return false;
			}
		}

		public SeriesType Type
		{
			get { return SeriesType.Actual; }
		}

		#endregion

		#region IAggregatable Members

		public double GetAggregate(AggregateFunctions agFunc, int subIndex)
		{
			// Only Sum is computed; every other function gives NaN.
			switch (agFunc)
			{
				case AggregateFunctions.Sum:
					return AggregateCalculator.Sum(this);
			}
			return double.NaN;
		}

		#endregion

		internal void InsertPeriod(int pos)
		{
			if (pos < _valueIndexes.Count)
			{
				// A row inserted at the front copies the first choice; rows inserted elsewhere
				// start with no choice.
				if (pos == 0)
				{
					_valueIndexes.Insert(pos, _valueIndexes.First());
				}
				else
				{
					_valueIndexes.Insert(pos, -1);
				}
				if (_source is IInputModel)
				{
					_updated.OnNext(new TableUpdate(RpUpdateType.Value, pos));
				}
			}
		}

		internal void AppendPeriod()
		{
			// Copies the last choice only when the list is exactly one short of the axis, e.g. 9
			// indexes against 10 periods after the axis has grown.
			if (_valueIndexes.Count > 0 && _valueIndexes.Count == _target.ExposureAxis.Count - 1)
			{
				_valueIndexes.Add(_valueIndexes.Last());
			}
			if (_source is IInputModel)
			{
				_updated.OnNext(new TableUpdate(RpUpdateType.Value, _target.ExposureAxis.Count - 1));
			}
		}

		/// <summary>
		/// Positions past the stored list change nothing and raise nothing.
		/// </summary>
		internal void RemovePeriod(int pos)
		{
			if (pos < _valueIndexes.Count)
			{
				_valueIndexes.RemoveAt(pos);
				if (_source is IInputModel)
				{
					_updated.OnNext(new TableUpdate(RpUpdateType.Value, pos));
				}
			}
		}

		public int GetCurrentCount()
		{
			throw new System.NotImplementedException();
		}
	}
}
