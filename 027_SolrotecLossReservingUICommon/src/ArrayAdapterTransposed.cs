/*
 * Shows another adapter with its axes swapped: the two lengths trade places, cell (x, y) reads
 * wrapped cell (y, x), and change events from the wrapped adapter are re-raised with their
 * coordinates swapped.
 */
using System.Windows;

namespace Solrotec.LossReserving.UI.Common
{
	public class ArrayAdapterTransposed : ArrayAdapter
	{
		private ArrayAdapter _array;

		public ArrayAdapterTransposed(ArrayAdapter array)
		{
			_array = array;
			if (_array != null)
			{
				_array.ArrayChanged += WrappedArrayChanged;
			}
		}

		private void WrappedArrayChanged(object sender, ArrayValueChangedEventArgs e)
		{
			NotifyArrayChanged(e.Value, e.Y, e.X);
		}

		public override int LengthX { get { return _array.LengthY; } }

		public override int LengthY { get { return _array.LengthX; } }

		public override PropertyObject this[int x, int y]
		{
			get
			{ return _array[y, x]; }
		}

	}
}
