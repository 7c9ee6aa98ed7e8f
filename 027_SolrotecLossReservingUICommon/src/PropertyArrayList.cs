/*
 * Exposes row 0 of an ArrayAdapter as a fixed-size, read-only non-generic IList. Count follows the
 * adapter's LengthX, and the indexer reads and writes each cell's PropertyObject.Value. Every
 * method that would add, remove or copy throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.Common
{
	public class PropertyArrayList : IList
	{
		private ArrayAdapter _adapter;

		public PropertyArrayList(ArrayAdapter array)
		{
			_adapter = array;
		}

		public int Add(object value)
		{
			throw new NotSupportedException();
		}

		public void Clear()
		{
			throw new NotSupportedException();
		}

		public bool Contains(object value)
		{
			for (int i = 0; i < _adapter.LengthX; i++)
			{
				// This compares references against the cell PropertyObject, not its Value, so a
				// raw value such as 2.0 only matches if it is that same object.
				if (_adapter[i, 0] == value)
					return true;
			}
			return false;
		}

		public int IndexOf(object value)
		{
			for (int i = 0; i < _adapter.LengthX; i++)
			{
				if (_adapter[i, 0] == value)
					return i;
			}
			return -1;
		}

		public void Insert(int index, object value)
		{
			throw new NotSupportedException();
		}

		public bool IsFixedSize
		{
			get { return true; }
		}

		public bool IsReadOnly
		{
			get { return true; }
		}

		public void Remove(object value)
		{
			throw new NotSupportedException();
		}

		public void RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		public Object this[int index]
		{
			// The indexer works with cell values, while enumeration yields the cell
			// PropertyObjects themselves.
			get { return _adapter[index, 0].Value; }
			set { _adapter[index, 0].Value = value; }
		}

		public void CopyTo(Array array, int index)
		{
			throw new NotSupportedException();
		}

		public int Count
		{
			get { return _adapter.LengthX; }
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			// There is no lock object, so callers must synchronize externally if they need to.
			get { throw new NotSupportedException(); }
		}

		public IEnumerator GetEnumerator()
		{
			// Each item yielded is the cell's PropertyObject, not its Value.
			for (int i = 0; i < _adapter.LengthX; i++)
				yield return _adapter[i, 0];
		}
	}
}
