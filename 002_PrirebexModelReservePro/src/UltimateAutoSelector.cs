/*
 * Keeps column 0 of the target input filled row by row with the manual override value when that is
 * not NaN, and otherwise with the default wrapper's value. A full recompute runs on filtered
 * source updates and on non-Value updates from either wrapper, while a Value update from a wrapper
 * rewrites only that row. A reentry counter drops nested recomputes and, when any were dropped,
 * records the rows still out of step as feedback-error notes shown through the target series.
 * Updated merges the target's updates with this object's own subject. _notificationPending is set
 * by writes and cleared by any target update, so EndUpdate emits a whole-table update only when
 * the target did not report one.
 */
using Prirebex.Model.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;

namespace Prirebex.Model.ReservePro
{
	internal class UltimateAutoSelector : IAutoSelector
	{
		private Subject<TableUpdate> _updated = new Subject<TableUpdate>();
		private IMethodModel _source;
		private IInputModel _target;
		private OverrideColumnWrapper _manual;
		private DefaultColumnWrapper _default;
		private UltimateAdapter _targetSeries;
		private List<IDisposable> _subscriptions = new List<IDisposable>();
		private bool _notificationPending;
		private bool _acceptSourcesUpdates = true;
		private int updateReentry;

		private ICellNoteContainer _feedbackErrors;

		public UltimateAutoSelector(IMethodModel source, IInputModel target,
			ICellNoteContainerProvider cellNoteContainers, string blockName = null)
		{
			_source = source;
			_target = target;
			_feedbackErrors = new CellNoteContainer(new Dictionary<CellIndexes, string>());

			// The block name picks which note container backs the override column.
			if (blockName == MethodModel.ManualOverrideFdaColumn)
			{
			    _manual = new OverrideColumnWrapper(_target, cellNoteContainers.GetBlockContainer(string.Empty), _source);
            }
			else
			{ 
                _manual = new OverrideColumnWrapper(_target, cellNoteContainers.GetBlockContainer(MethodModel.ManualOverrideColumn), _source);
            }

			_default = new DefaultColumnWrapper(source, new List<int>(), target);
			_targetSeries = new UltimateAdapter(_target, _feedbackErrors);
			// A source that is also an input is followed through SourcesUpdated; any other source
			// is followed through Updated.
			if (source is IInputModel)
			{
				_subscriptions.Add(_source.SourcesUpdated.Subscribe(OnSourceUpdated));
			}
			else
			{ 
                _subscriptions.Add(_source.Updated.Subscribe(OnSourceUpdated));
            }
            _subscriptions.Add(_manual.Updated.Subscribe(OnInternalUpdate));
			_subscriptions.Add(_default.Updated.Subscribe(OnInternalUpdate));
			_subscriptions.Add(_target.Updated.Subscribe(OnTargetUpdated));
			Updated = _target.Updated.Merge(_updated);
		}

		public void Dispose()
		{
			if (_subscriptions == null)
				return;
			// The list is swapped out to null before disposal, so each subscription is disposed
			// once and a later Dispose returns early.
			foreach (var s in _subscriptions)
			{
				var t = _subscriptions;
				_subscriptions = null;
				if (t == null)
					continue;
				t.ForEach(u => u.Dispose());
			}
		}

		private void OnInternalUpdate(TableUpdate tu)
		{
			if (tu.UpdateType == RpUpdateType.Value)
			{
				// Just update the one modified cell
				UpdateTargetCell(tu.Row);
				return;
			}
			// Don't wait for input eventing to do the real update
			// directly update the ultimate table
			UpdateTargetTable();
		}

		private void OnTargetUpdated(TableUpdate tu)
		{
			// Once the target reports a COUNT change, this selector stops listening; any target
			// update also clears the pending flag.
			if (tu.UpdateType == RpUpdateType.COUNT)
				Dispose();
			_notificationPending = false;
		}

		public bool NotificationsDelayed
		{
			get { return _target.NotificationsDelayed; }
		}

		#region IAutoSelector Members

		public IInputModel Floor
		{
			get { return _default.Floor; }
		}

		public bool UseFloor
		{
			get { return _default.UseFloor; }
		}

		public void SetFloor(IInputModel floor, bool useFloor)
		{
			_default.SetFloor(floor, useFloor);
		}

		public void BeginUpdate()
		{
			_target.BeginUpdate();
		}

		public void EndUpdate()
		{
			_target.EndUpdate();
			// The deferred whole-table notification is raised only after the target's delays have
			// ended and nothing has reported since the last write.
			if (!_target.NotificationsDelayed)
			{
				if (_notificationPending)
				{
					_notificationPending = false;
					_updated.OnNext(new TableUpdate(RpUpdateType.None, 0));
				}
			}
		}

		public IObservable<TableUpdate> Updated { get; private set; }

		public IMethodModel Report
		{
			get { return _source; }
		}

		public void AcceptSourcesUpdates(bool accept)
		{
			_acceptSourcesUpdates = accept;
		}

		private void OnSourceUpdated(TableUpdate tu)
		{
			if (!_acceptSourcesUpdates)
				return;
			// Count, compression and segment-model changes do not alter the values, so they
			// trigger no recompute.
			if (tu.UpdateType == RpUpdateType.COUNT)
				return;
			if (tu.UpdateType == RpUpdateType.Compression)
				return;
			if (tu.UpdateType == RpUpdateType.SegmentModel)
				return;
			UpdateTargetTable();
		}

		private void UpdateTargetTable()
		{
			// The first caller raises the counter to 1 and does the work; nested calls, such as a
			// source update fired by the write itself, only raise the counter and return.
			if (Interlocked.Increment(ref updateReentry) > 1)
				return;
			var ultimate = _target.Cumulative;
			int interlockedResult = 0;
			try
			{
				UpdateTargetTableImpl(ultimate);
			}
			finally
			{
				// A result above 1 means nested recomputes were dropped; e.g. one nested call
				// leaves 2 and leads to the discrepancy check.
				interlockedResult = Interlocked.Exchange(ref updateReentry, 0);
			}
			// Without reentry there is no feedback loop to report
			if (interlockedResult == 1)
				return;
			// Find discrepancy
			ReportDiscrepancy(ultimate);
		}

		private void UpdateTargetTableImpl(IDataTable ultimate)
		{
			if (_target.Segment == null)
			{
				UpdateTargetTableImpl2(ultimate);
				return;
			}
			// With a segment, the recompute is handed to the segment's delayed execution, keyed by
			// the target's RPID and the method name.
			_target.Segment.ScheduleDelayedExecution(
				Tuple.Create(_target.CatalogRef.RPID, "UpdateTargetTableImpl2"),
				() =>
				{
					UpdateTargetTableImpl2(ultimate);
				},
				() => true);
		}

		private void UpdateTargetTableImpl2(IDataTable ultimate)
		{
			using (TableUpdateLock.Lock(this))
			{
				_notificationPending = true;
				var rows = ultimate.GetCount(0);
				for (int row = 0; row < rows; row++)
				{
					var v = GetManualOverride(row);
					if (double.IsNaN(v))
					{
						v = GetDefaultValue(row);
					}
					// Each written row also loses any earlier feedback-error note.
					ultimate.SetValue(row, 0, v);
					_feedbackErrors.DeleteCellNote(row, 0);
				}
			}
		}

		private void ReportDiscrepancy(IDataTable ultimate)
		{
			var rows = ultimate.GetCount(0);
			for (int row = 0; row < rows; row++)
			{
				var v = GetManualOverride(row);
				if (double.IsNaN(v))
				{
					v = GetDefaultValue(row);
				}
				var cellValue = ultimate.GetValue(row, 0);

				// NaN never equals itself and infinities would give a NaN difference, so matching
				// non-finite pairs are skipped explicitly; e.g. an expected value of 105 against a
				// cell holding 100 records a difference of 5.
				if (double.IsNaN(cellValue) && double.IsNaN(v))
					continue;
				if (double.IsNegativeInfinity(cellValue) && double.IsNegativeInfinity(v))
					continue;
				if (double.IsPositiveInfinity(cellValue) && double.IsPositiveInfinity(v))
					continue;
				if (v != cellValue)
				{
					_feedbackErrors.InsertOrUpdateCellNote(row, 0,
						$"Feedback loop count exceeded\nNext value: {v}\nDifference: {(v - cellValue)}");
				}
			}
		}

		private void UpdateTargetCell(int row)
		{
			var ultimate = _target.Cumulative;
			int count = ultimate.GetCount(0);
			// Rows outside the target table are ignored; unlike a full recompute, this path leaves
			// feedback notes in place.
			if (row < 0 || row >= count)
				return;
			using (TableUpdateLock.Lock(this))
			{
				_notificationPending = true;
				var v = GetManualOverride(row);
				if (double.IsNaN(v))
				{
					v = GetDefaultValue(row);
				}
				ultimate.SetValue(row, 0, v);
			}
		}

		private double GetDefaultValue(int r)
		{
			return _default.GetValue(r);
		}

		private double GetManualOverride(int r)
		{
			// Rows beyond the override series count as NaN, so the default value is used.
			if (r < 0 || r >= _manual.GetCount())
				return double.NaN;
			return _manual.GetValue(r).Value;
		}

		public ISeriesModel GetSelectedSource(int index)
		{
			return _default.GetSelectedSource(index);
		}

		public void SetSelectedSource(int index, ISeriesModel model)
		{
			var count = _target.Cumulative.GetCount(0);
			if (index >= count)
				return;
			// Null is accepted and clears that row's choice, since it maps to column index -1.
			if (model != null && !model.IsReferenceSource)
				throw new ArgumentException("model is not a reference source");
			_default.SetSelectedSource(index, model);
		}

		public void SetSelectedSource(ISeriesModel model)
		{
			_default.SetSelectedSource(model);
		}

		public IEnumerable<int> GetSelectedIndexes()
		{
			return _default.GetSelectedIndexes();
		}

		public void ClearManualOverrideColumn()
		{
			Reset(true);
		}

		public void ResetDefaults()
		{
			_default.ResetValueIndexes();
			// Resetting the indexes raises nothing, so the recompute is called here.
			UpdateTargetTable();
		}

		public void Reset(bool clearManual)
		{
			_manual.Reset(clearManual);
		}

		public void InsertPeriod(int pos)
		{
			_default.InsertPeriod(pos);
			_manual.InsertPeriod(pos);
		}

		public void CompressRows(Compression compression, bool clearManual)
		{
			// Clearing sets every override to NaN; otherwise the current target values are copied
			// into the override so they stay as they are.
			if (clearManual)
			{
				for (int i = 0; i < Override.GetCount(); i++)
				{
					Override.SetValue(i, double.NaN);
				}
			}
			else
			{
				for (int i = 0; i < _target.Cumulative.GetCount(0); i++)
				{
					Override.SetValue(i, _target.Cumulative.GetValue(i, 0));
				}
			}
		}

		public void AppendPeriod()
		{
			// Only the default wrapper is extended here.
			_default.AppendPeriod();
		}

		public void RemovePeriod(int pos)
		{
			_default.RemovePeriod(pos);
			_manual.RemovePeriod(pos);
		}

		public ISeriesModel AutoSelected
		{
			get { return _default; }
		}

		public ISeriesModel Override
		{
			get { return _manual; }
		}

		public ISeriesModel Target
		{
			get { return _targetSeries; }
		}

		public CatalogItemReference TargetCatalogRef
		{
			get { return _target.CatalogRef; }
		}

		public OverrideColumnWrapper Manual
		{
			get
			{
				return _manual;
			}
		}

        public void LoadLegacyCellNotes()
		{
            // Load Legacy Cell notes first
            // Legacy notes are stored directly in the table
            _target.LoadLegacyCellNotes();

            // Move the legacy notes from the table over into the override wrapper
			foreach (var k in _target.GetCellNotes())
			{
				_manual.InsertOrUpdateCellNote(k.Key.Row, k.Value);
			}
			_target.DeleteCellNotes();
		}
		#endregion

		#region ICellNoteContainer Members

		public void InsertOrUpdateCellNote(int row, int col, string note)
		{
			// Only column 1 maps to the manual override's notes; notes for other columns are
			// ignored.
			if (col == 1)
			{
				_manual.InsertOrUpdateCellNote(row, note);
			}
		}

		public void DeleteCellNote(int row, int col)
		{
			if (col == 1)
			{
				_manual.DeleteCellNote(row);
			}
		}

		public string GetCellNote(int row, int col)
		{
			if (col != 1)
				return string.Empty;
			return _manual.GetCellNote(row);
		}

		public bool HasCellNote(int row, int col)
		{
			return (col == 1) && _manual.HasCellNote(row);
		}

		public IEnumerable<KeyValuePair<CellIndexes, string>> GetCellNotes()
		{
			// Override notes are keyed by row, so each is reported at column 1 of that row.
			return _manual.GetCellNotes().Select(i => new KeyValuePair<CellIndexes, string>(new CellIndexes { Row = i.Key, Col = 1 }, i.Value));
		}

		public void AddRange(IEnumerable<KeyValuePair<CellIndexes, string>> notes)
		{
			foreach (var k in notes)
			{
				if (k.Key.Col == 1)
				{
					_manual.InsertOrUpdateCellNote(k.Key.Row, k.Value);
				}
			}
		}

		public void ClearAll()
		{
			_manual.ClearAllNotes();
		}

		public bool CanHaveCellNote(int row, int col)
		{
			return col == 1;
		}

		#endregion

		#region ITableModel Members

		public SourceSegmentReference SourceSegment
		{
			get
			{
				return _target.SourceSegment;
			}
			set
			{
				_target.SourceSegment = value;
			}
		}

		public IObservable<string> SegmentFormulaChanged
		{
			get { return _target.SegmentFormulaChanged; }
		}

		#endregion

		internal void ExtendDefaults()
		{
		}
	}
}
