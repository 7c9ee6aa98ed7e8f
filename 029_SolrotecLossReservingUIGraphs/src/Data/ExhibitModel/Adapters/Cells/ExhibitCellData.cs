/*
 * A double cell over an exhibit adapter. Its IsSelected reports the adapter's default flag for the
 * cell's real data index. The flag is cached after the first read and refreshed from DataChanged
 * when the adapter supports defaults.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Solrotec.LossReserving.UI.Graphs.Data.Cells;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Cells
{
	[DebuggerDisplay("Value={Value}, Row={Row}, Column={Column}, Label={FormattedLabel}, IsSelected={IsSelected}")]
	public class ExhibitCellData : DataCell<double>
	{
		private readonly IExhibitDataModelAdapter _adapter;
		private readonly int _realDataIndex;
		/// <summary>
		/// Cached default flag; null until IsSelected is first read.
		/// </summary>
		private bool? _default;

		public ExhibitCellData(IExhibitDataModelAdapter adapter, int row, int col, int realDataIndex, int index)
			: base(adapter, row, col, index, realDataIndex)
		{
			if (adapter == null)
			{
				throw new ArgumentNullException("adapter");
			}

			_adapter = adapter;
			_realDataIndex = realDataIndex;

			// Without default support there is no subscription, so the cached flag is never
			// refreshed.
			if (_adapter.CanSetDefaults)
			{
				var observer = Observer.Create<TableUpdate>(OnTableUpdated);
				Anchors.Add(_adapter.DataChanged.Subscribe(observer));
			}
		}

		public override string FormattedLabel
		{
			get { return Adapter.GetFormattedLabel(RealIndex); }
		}

		public override bool IsNaN
		{
			get { return double.IsNaN((double)GetValue()); }
		}

		public override bool IsSelected
		{
			get
			{
				if (!_default.HasValue)
				{
					_default = _adapter.CheckIsDefault(RealIndex);
				}

				return _default.Value;
			}

			set
			{
				// Writes the flag by Column and raises a change notification; the cached flag is
				// not touched here.
				_adapter.SetIsDefault(Column, value);
				OnPropertyChanged(() => IsSelected);
			}
		}

		private int RealIndex
		{
			get { return _realDataIndex; }
		}

		private void OnTableUpdated(TableUpdate obj)
		{
			var newDefault = _adapter.CheckIsDefault(RealIndex);
			// Notifies only when the default flag actually changed.
			if (_default != newDefault)
			{
				_default = newDefault;
				OnPropertyChanged(() => IsSelected);
			}
		}
	}
}
