/*
 * Abstract base exposing a two-dimensional grid of PropertyObject cells, indexed by x and y up to
 * LengthX and LengthY, whose subclasses raise change events for properties or single cells.
 */
using System;
using System.ComponentModel;


namespace Solrotec.LossReserving.UI.Common
{
	public abstract class ArrayAdapter : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		public event EventHandler<ArrayValueChangedEventArgs> ArrayChanged;

		protected void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Sends the new value with its cell coordinates to ArrayChanged handlers, and does nothing
		/// when none are attached.
		/// </summary>
		protected void NotifyArrayChanged(object value, int x, int y)
		{
			if (ArrayChanged != null)
				ArrayChanged(this, new ArrayValueChangedEventArgs(this, value, x, y));
		}


		public abstract Int32 LengthX { get; }
		public abstract Int32 LengthY { get; }
		public abstract PropertyObject this[Int32 x, Int32 y] { get; }
	}
}
