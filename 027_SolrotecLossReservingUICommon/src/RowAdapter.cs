/*
 * Views one row of another adapter as a one-high adapter, where cell (x, 0) maps to (x, row), and
 * exposes that row as a lazily created IList through Column. Selection is stored in a backing
 * PropertyObject as 1.0 or 0.0, and changes to that object are relayed as IsSelected
 * notifications.
 */
using System;
using Prirebex.Model;
using System.Windows;

namespace Solrotec.LossReserving.UI.Common
{
	public class RowAdapter : ArrayAdapter
	{
		private ArrayAdapter _adapter;
		private int _row;
		private Lazy<PropertyArrayList> _list;
		private PropertyObject _selectedBackingObject;

		public RowAdapter(ArrayAdapter array, int row)
		{
			_adapter = array;
			_row = row;
			_list = new Lazy<PropertyArrayList>(() => new PropertyArrayList(this));
		}

		public override int LengthX { get { return _adapter.LengthX; } }

		public override int LengthY { get { return 1; } }

		public override PropertyObject this[int x, int y]
		{
			get { if (y != 0) throw new IndexOutOfRangeException(); return _adapter[x, _row]; }
		}

		public PropertyArrayList Column { get { return _list.Value; } }

		public PropertyObject IsSelectedBackingObject
		{
			get { return _selectedBackingObject; }
			set
			{
				if (_selectedBackingObject != value)
				{
					_selectedBackingObject = value;

					// Attach runs for every new backing object, null included, and nothing here
					// detaches the earlier one.
					NotifyEventManager.Attach(_selectedBackingObject, this, (_) =>
					{
						NotifyPropertyChanged(nameof(IsSelected));
					}, true);
					NotifyPropertyChanged(nameof(IsSelected));
				}
			}
		}

		public bool IsSelected
		{
			get
			{
				// Only exactly 1.0 counts as selected; a value that is not a boxed double throws
				// on the cast.
				return IsSelectedBackingObject != null &&
					IsSelectedBackingObject.Value != null &&
					(Double)IsSelectedBackingObject.Value == 1.0;
			}
			set
			{
				// Without a backing object, writes are ignored.
				if (IsSelectedBackingObject != null && IsSelected != value)
				{
					IsSelectedBackingObject.Value = value ? 1.0 : 0.0;
					NotifyPropertyChanged(nameof(IsSelected));
				}
			}
		}

	}

}
