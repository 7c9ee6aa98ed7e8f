/*
 * Exposes one PropertyObject as a 1×1 array and returns it for every index. Its whole-object
 * change notifications are re-raised as a change at cell (0, 0).
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Solrotec.LossReserving.UI.Common
{
	public class ArrayAdapterForScalar : ArrayAdapter
	{
		private PropertyObject _scalar;

		public ArrayAdapterForScalar(PropertyObject scalar)
		{
			_scalar = scalar;
			if (_scalar != null)
			{
				_scalar.PropertyChanged += DataChanged;
			}
		}

		private void DataChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only empty or whitespace names, which mean all properties changed, are relayed.
			if (string.IsNullOrWhiteSpace(e.PropertyName))
			{
				NotifyArrayChanged(_scalar.Value, 0, 0);
			}
		}

		public override int LengthX { get { return 1; } }

		public override int LengthY { get { return 1; } }

		public override PropertyObject this[int x,int y]
		{
			get { return _scalar; }
		}
	}
}
