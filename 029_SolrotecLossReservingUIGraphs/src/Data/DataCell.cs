/*
 * Abstract base for one positioned data value, such as a chart point or table cell. Subclasses
 * supply the raw value, label and existence flags, and the constructor fixes the row, column and
 * axis index.
 */
using System;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data
{
	/// <summary>
	/// Represents a holder of single data item value.
	/// For example it is data point on chart or cell of the table of some data.
	/// </summary>
	public abstract class DataCell : NotifiableBase, ICellData
	{

		private readonly int _sourceDataIndex;

		#region Instance and properties
		#region Abstract and virtual

		/// <summary>
		///   Gets the formatted label.<br />
		/// </summary>
		public abstract string FormattedLabel {
			get;
		}

		public virtual double Value {
			// The cast unboxes, so GetValue must return a boxed double, and any other boxed type
			// throws InvalidCastException.
			get { return (double) GetValue(); }
			set { SetValue(value); }
		}
		public int SourceDataIndex
		{
			get { return _sourceDataIndex; }
		}
		public abstract bool IsNaN { get; }

		public abstract bool IsExists {get; }
	
		public virtual int Row { get;  }
	
		public virtual int Column { get;  }

		public virtual int Index { get;  }

		public abstract object GetValue();
		public abstract void SetValue(object val);

		public virtual IDataAdapter Adapter {
			get;
			protected set;
		}

		public virtual bool IsSelected {
			get { return false; }
			// Reads report false and every write throws, unless a subclass overrides this.
			set { throw new InvalidOperationException(Resources.CannotUseSeriesForDefaults); }
		}

		#endregion Abstract and virtual

		#endregion Instance and properties

		protected DataCell(int row, int col, int sourceDataIndex, int? axisIndex = null)
		{
			_sourceDataIndex = sourceDataIndex;
			if (row < 0)
				throw new ArgumentOutOfRangeException("row");
			if (col < 0)
				throw new ArgumentOutOfRangeException("col");
			Row = row;
			Column = col;
			// Without an axis index, Index follows the column, so col 3 gives Index 3; an explicit
			// axisIndex of 0 is kept, since only null falls back.
			Index = axisIndex ?? col;
		}

		#region Overrides of NotifiableBase

		protected override void OnPropertyChanged(string propertyName = null) {
			base.OnPropertyChanged(propertyName);
		}

		#endregion Overrides of NotifiableBase
	}
}
