/*
 * Exposes a two-dimensional double array as a read-only data table. Every cell reports ReadOnly,
 * and any write attempt throws.
 */
namespace Prirebex.Model.Interface {
	using System;

	public class TableArrayAdapter: IDataTable {
		readonly double[,] _data;

		public TableArrayAdapter(double[,] data) { _data = data; }

		#region ITable Members

		/// <summary>
		/// n selects the array dimension: 0 for the first index, 1 for the second.
		/// </summary>
		public int GetCount(int n) {
			return _data.GetLength(n);
		}

		public CellState GetCellState(int x, int y) {
			return CellState.ReadOnly;
		}

		#endregion

		#region IDataTable Members

		public bool IsReadOnly {
			get { return true; }
		}

		public double GetValue(int x, int y) {
			return _data[x, y];
		}

		/// <summary>
		/// Writes are rejected because the adapter only wraps the array for reading.
		/// </summary>
		public void SetValue(int x, int y, double val) {
			throw new InvalidOperationException();
		}

		public void CopyFrom(IDataTable src) {
			throw new InvalidOperationException();
		}
		#endregion
	}
}
