/*
 * Binds one cell at a row and column to a typed IDataAdapter<T>, reading and writing its value
 * through the adapter and taking labels from a source data index.
 */
using System.Diagnostics;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.Cells
{
	[DebuggerDisplay("Value={Value}, Row={Row}, Column={Column}, Label={FormattedLabel}, IsSelected={IsSelected}")]
	public class DataCell<T> : Data.DataCell
	{
		private readonly int _sourceDataIndex;
		/// <summary>
		/// When true, the adapter's exclusion flags are ignored for this cell.
		/// </summary>
		private readonly bool _forceInclude;
		private readonly Data.Interfaces.ISupportsExclude _excluder;

		public DataCell(
			Data.Interfaces.IDataAdapter<T> adapter, 
			int row, int col, int axisIndex, int sourceDataIndex,
			bool forceInclude = false
			) : base(row, col, sourceDataIndex, axisIndex)
		{
			Adapter = adapter;
			_forceInclude = forceInclude;
			_sourceDataIndex = sourceDataIndex;

			_excluder = Adapter as Data.Interfaces.ISupportsExclude;
			// Held in Anchors so the date-format subscription ends with the cell; a format change
			// re-notifies FormattedValue.
			Anchors.Add(Adapter.DisplaySettings.WhenPropertyChanged(@_ => @_.DateFormat, _ => OnPropertyChanged(() => FormattedValue)));
		}

		public override string FormattedLabel
		{
			get { return Adapter.GetFormattedLabel(_sourceDataIndex); }
		}

		public override bool IsNaN
		{
			get { return typeof(T) == typeof(double) && double.IsNaN(Value); }
		}

		public override bool IsExists
		{
			get
			{
				// A cell exists unless it is excluded and not forced in, or unless the adapter
				// reports NotExist for it.
				var excluded = _excluder != null && (!_forceInclude && _excluder.GetExcluded(Row, Column));
				var notExist = Adapter.GetCellState(Row, Column) == CellState.NotExist;
				return !excluded && !notExist;
			}
		}

		public override object GetValue()
		{
			return Adapter.GetValue(Row, Column);
		}

		public override void SetValue(object value)
		{
			Adapter.SetValue(Row, Column, (T)value);
			OnPropertyChanged(() => Value);
		}

		/// <summary>
		/// Hides the base Adapter with a typed view over the same stored object.
		/// </summary>
		protected new IDataAdapter<T> Adapter
		{
			get { return (IDataAdapter<T>)base.Adapter; }
			private set { base.Adapter = value; }
		}

		private string FormattedValue
		{
			get { return string.Format(Adapter.DisplaySettings.NumberFormat, Value); }
		}
	}
}
