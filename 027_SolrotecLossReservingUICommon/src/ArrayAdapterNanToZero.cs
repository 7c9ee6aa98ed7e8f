/*
 * Passes another adapter through unchanged, except that any cell whose value is a NaN double is
 * replaced by one shared PropertyObject reading 0.0.
 */
using System;

namespace Solrotec.LossReserving.UI.Common
{
	public class ArrayAdapterNanToZero : ArrayAdapter
	{
		private ArrayAdapter _array;
		private static PropertyObject Zero = new PropertyObject(() => 0.0);

		public ArrayAdapterNanToZero(ArrayAdapter array)
		{
			_array = array;
		}

		public override int LengthX { get { return _array.LengthX; } }

		public override int LengthY { get { return _array.LengthY; } }

		public override PropertyObject this[int x, int y]
		{
			get
			{
				var value = _array[x, y];
				if (value.Value is Double && Double.IsNaN((Double)value.Value))
					return Zero;
				return value;
			}
		}

	}
}
