/*
 * Lays several adapters side by side as columns: column x is cell (0, y) of adapter x, and the
 * height comes from the first adapter.
 */
using System.Windows;

namespace Solrotec.LossReserving.UI.Common
{
	public class ArrayAdapterForJoinedColumns : ArrayAdapter
	{
		private static readonly PropertyObject defaultDouble = new PropertyObject(() => (double)0);

		private ArrayAdapter[] _column;

		public ArrayAdapterForJoinedColumns(ArrayAdapter[] adapters)
		{
			_column = adapters;
		}

		public override int LengthX { get { return _column.Length; } }

		public override int LengthY { get { return _column[0].LengthY; } }

		public override PropertyObject this[int x, int y]
		{
			get
			{
				// An x past the last column gets a shared PropertyObject reading 0.0.
				return x < _column.Length ?
					_column[x][0, y] :
					defaultDouble;
			}
		}
	}
}
