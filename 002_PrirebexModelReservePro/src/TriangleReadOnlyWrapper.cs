using Prirebex.Model.Interface;
using System;

namespace Prirebex.Model.ReservePro
{
	/// <summary>
	/// A data table wrapper that enforces read-only-ness of underlying IDataTable
	/// This variant was produced to make it possible to read run-off triangle data
	/// to be treated as a read-only triangle in the AdjustmentModel code.
	/// </summary>
	internal class TriangleReadOnlyWrapper : IDataTable
	{
		private readonly IDataTable _target;

		public TriangleReadOnlyWrapper(IDataTable target)
		{
			this._target = target;
		}

		public void CopyFrom(IDataTable src) => throw new InvalidOperationException();
		public CellState GetCellState(int x, int y)
		{
			var state = this._target.GetCellState(x, y);
			// Cells in the Normal state are reported as ReadOnly; every other state passes through
			// unchanged.
			return state != CellState.Normal ? state : CellState.ReadOnly;
		}
		public bool IsReadOnly
		{
			get
			{
				// Decided by cell (0,0) alone, which is treated as representative of the whole
				// table.
				var state = this._target.GetCellState(0, 0);
				state = state == CellState.Normal ? CellState.ReadOnly : state;
				return state == CellState.ReadOnly;
			}
		}
		public int GetCount(int n) => this._target.GetCount(n);
		public double GetValue(int x, int y) => this._target.GetValue(x, y);
		/// <summary>
		/// All writes are rejected, so callers have to write through the underlying table.
		/// </summary>
		public void SetValue(int x, int y, double val) => throw new InvalidOperationException();
	}
}
