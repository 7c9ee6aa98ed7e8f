/*
 * Wraps a one- or two-dimensional System.Array as an ArrayAdapter and hands out one cached
 * PropertyObject per (x, y) cell. Each cell reads, writes and bounds-checks through the Array
 * property, so it always sees whichever array is current. Replacing the array keeps the cached
 * cell objects and invalidates them instead of discarding them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Solrotec.LossReserving.UI.Common
{
	public class ArrayAdapterForArray : ArrayAdapter
	{
		private System.Array _array;

		public ArrayAdapterForArray(System.Array array)
		{
			Array = array;
		}

		Dictionary<Tuple<int, int>, PropertyObject> _cache = new Dictionary<Tuple<int, int>, PropertyObject>();

		public System.Array Array
		{
			get { return _array; }
			set {
				if (_array != value) {
					_array = value;
					// The cell objects are kept, so holders of them keep the same instances;
					// invalidating each one makes its getter read again through Array, which now
					// returns the new array.
					_cache.ToList().ForEach(kvp => kvp.Value.Invalidate(false));
				}
			}
		}

		public override int LengthX { get { return Array.GetUpperBound(0) + 1; } }

		/// <summary>
		/// A rank-1 array reports one row, and its getter ignores y.
		/// </summary>
		public override int LengthY { get { return Array.Rank > 1 ? Array.GetUpperBound(1) + 1 : 1; } }

		public override PropertyObject this[int x, int y]
		{
			get
			{
				return Cache(x, y, () => PropertyObject.Create(
					() => Array.Rank <= 1 ?
						Array.GetValue(x) :
						Array.GetValue(x, y),
					value =>
					{
						if (value != this[x, y])
						{
							if (Array.Rank > 1)
							{
								Array.SetValue(value, x, y);
							}
							else
							{
								Array.SetValue(value, x);
							}
							// An empty property name follows the INotifyPropertyChanged convention
							// for "all properties changed".
							NotifyPropertyChanged("");
							NotifyArrayChanged(value, x, y);
						}
					},
					() => Array.Rank <= 1 ?
						x <= Array.GetUpperBound(0) :
						x <= Array.GetUpperBound(0) && y <= Array.GetUpperBound(1)
				));
			}
		}

		protected PropertyObject Cache(int x, int y, Func<PropertyObject> func)
		{
			var tuple = Tuple.Create(x, y);
			if (_cache.ContainsKey(tuple))
				return _cache[tuple];
			var value = func();
			_cache[tuple] = value;
			return value;
		}
	}
}
