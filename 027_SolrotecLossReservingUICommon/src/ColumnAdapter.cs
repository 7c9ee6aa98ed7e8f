/*
 * Views one column of another adapter as a one-column adapter: only x = 0 is valid, and cell (0,
 * y) maps to cell (column, y) of the wrapped adapter.
 */
using System;
using System.Windows;

namespace Solrotec.LossReserving.UI.Common
{
	public class ColumnAdapter : ArrayAdapter
	{
		private ArrayAdapter _adapter;
		private int _column;

		public ColumnAdapter(ArrayAdapter adapter, int column)
		{
			_adapter = adapter;
			_column = column;
		}

		public override int LengthX { get { return 1; } }

		public override int LengthY { get { return _adapter.LengthY; } }

		public override PropertyObject this[int x, int y]
		{
			get { if (x != 0) throw new IndexOutOfRangeException(); return _adapter[_column, y]; }
		}
	}
}
