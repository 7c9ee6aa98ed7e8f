/*
 * A read-only cell that exposes the selected factor series value at one column of a factor-series
 * block and tracks which block and row that selection links to. The constructor records the
 * current link and subscribes to the adapter's DataChanged stream. For each relevant update, the
 * handler refreshes the selection state, follows any new link and re-reads the value, raising
 * Value and IsSelected only when something differs. Value is cached lazily, and the only write the
 * cell allows is clearing the selection.
 */
using System;
using System.Reactive;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Solrotec.LossReserving.UI.Graphs.Data.Cells;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Cells
{
	public class ExhibitLinkedCellData : DataCell<double>
	{
		private readonly IExhibitDataModelAdapter _adapter;
		/// <summary>
		/// Set to -1 when the column has no selected reference.
		/// </summary>
		private int _linkedRowIndex;
		/// <summary>
		/// Cached value, null until first read.
		/// </summary>
		private double? _value;
		private ExhibitBlockType? _linkedBlockType;

		public ExhibitLinkedCellData(IExhibitDataModelAdapter adapter, int col, int index)
			: base(adapter, 0, col, index, index)
		{
			if (adapter == null)
			{
				throw new ArgumentNullException("adapter");
			}

			// Only factor-series adapters are accepted, because the source model is cast to
			// IFactorSeriesHolder throughout.
			if (adapter.BlockType != ExhibitBlockType.FactorSeries)
			{
				throw new ArgumentException("adapter");
			}

			_adapter = adapter;

			var linkedFromBlock = ((IFactorSeriesHolder)_adapter.SourceModel).Selected.GetReference(col);
			_linkedBlockType = linkedFromBlock?.Block;
			_linkedRowIndex = linkedFromBlock?.Index ?? -1;

			var observer = Observer.Create<TableUpdate>(OnTableUpdated);
			// The subscription is added to Anchors, which ties its lifetime to that collection.
			Anchors.Add(_adapter.DataChanged.Subscribe(observer));
		}

		public override double Value
		{
			get
			{
				if (!_value.HasValue)
				{
					_value = ReadValue();
				}

				return _value.Value;
			}
			set { throw new InvalidOperationException(Resources.ReadOnlyExceptionMessage); }
		}

		public override bool IsNaN
		{
			get { return double.IsNaN(Value); }
		}

		public override bool IsExists
		{
			get { return !IsNaN ; }
		}

		/// <summary>
		/// Skips the cache and reads the model directly.
		/// </summary>
		public override object GetValue()
		{
			return ReadValue();
		}

		public override void SetValue(object value)
		{
			throw new InvalidOperationException(Resources.ReadOnlyExceptionMessage);
		}

		/// <summary>
		/// True when the column's current selection comes from the same block type as the link; the
		/// row index is not compared.
		/// </summary>
		public override bool IsSelected
		{
			get
			{
				if (_linkedBlockType == null)
				{
					return false;
				}

				var selectedFromBlock = ((IFactorSeriesHolder)_adapter.SourceModel).Selected.GetReference(Column);
				var selectedBlockType = selectedFromBlock?.Block;
				return selectedBlockType == _linkedBlockType.Value;
			}

			set
			{
				// Only false is accepted, and setting false clears the column's selected
				// reference.
				if (value)
				{
					throw new ArgumentOutOfRangeException(Resources.CannotSetSelectedForDefaultSeries);
				}

				((IFactorSeriesHolder)_adapter.SourceModel).Selected.ClearReference(Column);

				OnPropertyChanged(() => Value);
				OnPropertyChanged(() => IsSelected);
			}
		}

		private double ReadValue()
		{
			return ((IFactorSeriesHolder)_adapter.SourceModel).Selected.GetValue(Column);
		}

		private void OnTableUpdated(TableUpdate obj)
		{
			// Any other update type leaves the cell untouched.
			if (obj.UpdateType == RpUpdateType.Set ||
				 obj.UpdateType == RpUpdateType.Remove||
				 obj.UpdateType == RpUpdateType.ChangeSelections||
				 obj.UpdateType == RpUpdateType.Reset||
				 obj.UpdateType == RpUpdateType.FsResort||
				 obj.UpdateType == RpUpdateType.AddIteration)
			{
				var selectedReference = SelectedIsSetOrRemoved(obj);
				SelectedBlockChanged(selectedReference);
				ValueInCellChanged();
			}
		}

		private void ValueInCellChanged()
		{
			var v = ReadValue();
			// Notifies when there is no cached value, when only one of the two values is NaN, or
			// when they differ by more than double.Epsilon. Two NaNs count as equal because their
			// difference fails the comparison.
			if (!_value.HasValue || double.IsNaN(_value.Value) != double.IsNaN(v) || Math.Abs(_value.Value - v) > double.Epsilon)
			{
				_value = v;
				OnPropertyChanged(() => Value);
			}
		}
		private void SelectedBlockChanged(ExhibitReference newReference)
		{
			// The link follows every new reference, so a cell created without a link is linked
			// once its column gets a selection.
			if (newReference != null)
			{
				if (newReference.Block != _linkedBlockType ||
					 newReference.Index != _linkedRowIndex)
				{
					_linkedBlockType = newReference.Block;
					_linkedRowIndex = newReference.Index;

					OnPropertyChanged(() => Value);
					OnPropertyChanged(() => IsSelected);
				}
			}
		}

		private ExhibitReference SelectedIsSetOrRemoved(TableUpdate obj)
		{
			var selectedReference = ((IFactorSeriesHolder)_adapter.SourceModel).Selected.GetReference(Column);

			// Raises IsSelected when a selection appears or disappears compared with the linked
			// state, or on any Remove update. This runs before SelectedBlockChanged, so the check
			// compares against the old link.
			if ((selectedReference == null) != (_linkedBlockType == null)
				|| obj.UpdateType == RpUpdateType.Remove)
			{
				OnPropertyChanged(() => IsSelected);
			}

			return selectedReference;
		}
	}
}
