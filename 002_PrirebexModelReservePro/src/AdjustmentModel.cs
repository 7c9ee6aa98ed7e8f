/*
 * Keeps one adjustment factor per development period and writes them into the wrapped input
 * model's incremental triangle. Factors start as NaN, and every factor edit, base change, cut-off
 * change or shape change runs Recalc. Recalc turns the factors into cumulated values around the
 * base index and writes one per diagonal, blanking cells past the cut-off. Callers get a read-only
 * view of the target's incremental table, and its update stream merged with this model's own Reset
 * notifications. Most other members pass straight through to the target.
 */
using Prirebex.Model.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Disposables;

namespace Prirebex.Model.ReservePro
{
	internal class AdjustmentModel : IAdjustmentModel
	{
		private IInputModel _target;
		/// <summary>
		/// One value per development period, supplied by FactorsBase; any update to it triggers
		/// Recalc.
		/// </summary>
		private DoubleSeries _factors;
		/// <summary>
		/// Absolute date of the base period, kept so the base index can be derived again when the
		/// axes change shape.
		/// </summary>
		private DateTime? _baseDate;
		private int? _base;
		private int? _cutOff;
		private readonly Subject<TableUpdate> _updated = new Subject<TableUpdate>();
		/// <summary>
		/// Set by Recalc and cleared by EndUpdate or by any target update, so EndUpdate sends at
		/// most one extra Reset.
		/// </summary>
		private bool _notificationPending;

		#region constructors/specialized

		public AdjustmentModel(IInputModel target, IObservable<RpShape> shapeObservable = null)
		{
			this._target = target;

			this._factors = new DoubleSeries(new FactorsBase(this), new CellNoteContainer(new Dictionary<CellIndexes, string>()));
			this._factors.Updated.Subscribe(OnFactorsUpdated);

			this.Incremental = new TriangleReadOnlyWrapper(this._target.Incremental);

			// A target update clears the pending flag, so EndUpdate adds no second Reset after the
			// target has already notified.
			this._target.Updated.Subscribe(OnTargetUpdated);

			this.Updated = this._target.Updated.Merge(this._updated);

			if (shapeObservable != null)
			{
				shapeObservable.Subscribe(OnShapeChanged);
			}
		}

		private void OnFactorsUpdated(TableUpdate tu)
		{
			this.Recalc();
		}

		private void OnTargetUpdated(TableUpdate tu)
		{
			this._notificationPending = false;
		}

		private void OnShapeChanged(RpShape shape)
		{
			this.AdjustBaseIndex();
			this.AdjustCutoffIndex();
			this.Recalc();
		}


		/// <summary>
		/// Indexes below the base become 1 + factor, the base itself becomes 1.0 and later indexes
		/// become NaN. For example, with base 1, factors [0.1, 0.2, 0.3] map to [1.1, 1.0, NaN].
		/// </summary>
		private static Func<double, int, double> GetSelector(int baseDiag) =>
			(f, i) => i < baseDiag ? f + 1.0 : i == baseDiag ? 1.0 : double.NaN;

		// Helper: get the factors cumulated relative to the base index. If all factors are NaN, returns them unadjusted.
		private IEnumerable<double> GetCumulatedFactors()
		{
			var result = this._factors.Take(this._factors.GetCount()).ToArray();

			// Mapped values are reversed before cumulation, so the last index is processed first.
			return result.All(double.IsNaN) ? result : result.Select(GetSelector(this.Base)).Reverse().CumulateFactors();
		}

		// recalculate table contents based on current factors
		private void Recalc()
		{
			using (this.Lock())
			{
				// Marks that the triangle was rewritten, so a Reset can be sent when EndUpdate
				// runs.
				this._notificationPending = true;

				// get the incremental to save memory allocations when assigning values
				var target = this._target.Incremental;

				// Diagonal indexes start at -1 and go down by one for each cumulated factor, in
				// the order CumulateFactors yields them.
				var diagIndex = -1;
				foreach (var factor in this.GetCumulatedFactors())
				{
					for (int i = 0, diagCount = target.GetCount(0); i < diagCount; ++i)
					{
						var translatedColumn = this.TranslateColumn(i, diagIndex);
						// Cells whose translated column lies beyond CutOff are written as NaN
						// instead of the factor.
						target.SetValue(i, diagIndex, translatedColumn <= this.CutOff ? factor : double.NaN);
					}

					diagIndex -= 1;
				}
			}

		}

		#endregion

		public ISeriesModel Factors => this._factors;

		private void UpdateBaseDate(int? idx)
		{
			if (!idx.HasValue)
			{
				this._baseDate = null;
				return;
			}

			// Converts the index into a date measured from the start of the first exposure period,
			// so it can be mapped back when the origin moves.
			this._baseDate = this._target.DevelopmentAxis.GetAbsoluteDate(this._target.ExposureAxis.GetStartDate(0), idx.Value);
		}

		private void AdjustBaseIndex()
		{
			if (this._baseDate.HasValue)
			{
				var currentOrigin = this._target.ExposureAxis.GetStartDate(0);
				// The new index is clamped to the last development index when the stored date lies
				// past the end of the axis.
				var newDay = Math.Min(this._target.DevelopmentAxis.GetAbsoluteIndex(currentOrigin, this._baseDate.Value), this._target.DevelopmentAxis.Count - 1);

				if (this._base != newDay)
				{
					this._base = newDay;
				}
			}
		}

		private void AdjustCutoffIndex()
		{
			// if the cut-off is no longer within the development axis, set it to the end of the axis
			if (this._cutOff >= this._target.DevelopmentAxis.Count)
			{
				this._cutOff = this._target.DevelopmentAxis.Count - 1;
			}
		}

		public int Base
		{
			// With no explicit base, the last development index is used.
			get => this._base ?? this._target.DevelopmentAxis.Count - 1;
			set
			{
				// Stores the index and records its date in one step, so a later shape change can
				// recompute the index.
				this.UpdateBaseDate(this._base = value);
				this.Recalc();
			}
		}

		public int CutOff
		{
			// With no explicit cut-off, the last development index is used, so every cell is
			// filled.
			get => this._cutOff ?? this._target.DevelopmentAxis.Count - 1;
			set
			{
				this._cutOff = value;
				this.Recalc();
			}
		}

		public IRelativeAxis DevelopmentAxis => this._target.DevelopmentAxis;

		public IAbsoluteAxis ExposureAxis => this._target.ExposureAxis;

		public IDataTable Incremental { get; private set; }

		public IDataTable Cumulative => null;

		public string NumberFormat => this._target.NumberFormat;

		public bool IsResizable => false;

		public bool IsReadOnly => false;

		public IList<FormulaToken> Formula => this._target.Formula;
		public IEnumerable<ITableReference> SourceTables => this._target.SourceTables;
		public ITableReference GetReference()
		{
			return this._target.GetReference();
		}

		public SourceSegmentReference SourceSegment
		{
			get => this._target.SourceSegment;
			set => this._target.SourceSegment = value;
		}

		public IObservable<string> SegmentFormulaChanged => this._target.SegmentFormulaChanged;

		public IObservable<TableUpdate> Updated { get; }

		private class FactorsBase : ISeriesBase
		{
			private AdjustmentModel _owner;

			public FactorsBase(AdjustmentModel target)
			{
				this._owner = target;
			}

			public int GetCount() => this._owner.DevelopmentAxis.Count;
			/// <summary>
			/// Factors cannot be edited while a source segment is assigned.
			/// </summary>
			public bool IsReadOnly => this._owner.SourceSegment != null;
			public string NumberFormat => this._owner._target.NumberFormat;

			public string Title => this._owner._target.CatalogRef.Name;

			/// <summary>
			/// Produces a NaN for each development period, so a new or reset series holds no
			/// adjustment.
			/// </summary>
			public IEnumerable<double> InitialValues => Enumerable.Range(0, this.GetCount()).Select(_ => double.NaN);
		}

		public CatalogItemReference CatalogRef => this._target.CatalogRef;

		public ISegmentModel Segment => this._target.Segment;

		public string Footnote { get => this._target.Footnote; set => this._target.Footnote = value; }

		public bool NotificationsDelayed => this._target.NotificationsDelayed;

		public void AddRange(IEnumerable<KeyValuePair<CellIndexes, string>> notes) => this._target.AddRange(notes);
		public void BeginUpdate() => this._target.BeginUpdate();
		public bool CanHaveCellNote(int row, int col) => this._target.CanHaveCellNote(row, col);
		public void ClearAll()
		{
			// Clears manually entered factors as well, then rewrites the triangle from the cleared
			// series.
			this._factors.Reset(clearManual: true);
			this.Recalc();
		}

		public void CopyTo(double[][] data, bool cumulative)
		{
			// This model has no cumulative table, so a cumulative copy leaves data unchanged.
			if (cumulative)
			{
				return;
			}

			this._target.CopyTo(data, false);
		}

		public void DeleteCellNote(int row, int col) => this._target.DeleteCellNote(row, col);
		public void DeleteCellNotes()
		{
			this._target.DeleteCellNotes();
		}

		public void EndUpdate()
		{
			this._target.EndUpdate();

			// Note that notification is deferred until all of the delayed nested locks have been released
			// so that notification only occurs once and with the latest state.
			if (!this._target.NotificationsDelayed && this._notificationPending)
			{
				this._notificationPending = false;

				this._updated.OnNext(new TableUpdate(RpUpdateType.Reset, 0));
			}
		}

		public void FillBlanks(double value, bool allCells)
		{
			for (int i = 0, count = this.Factors.GetCount(); i < count; ++i)
			{
				// When allCells is true every factor is overwritten; otherwise only factors that
				// are NaN get the value.
				if (allCells)
				{
					this.Factors.SetValue(i, value);
				}
				else if (double.IsNaN(this.Factors.GetValue(i).Value))
				{
					this.Factors.SetValue(i, value);
				}
			}
		}

		public void Refresh()
		{
			// Sends a Reset regardless of the pending flag.
			this._updated.OnNext(new TableUpdate(RpUpdateType.Reset, 0));
		}

		public void SetFormulaDriven(bool enable)
		{
			throw new NotSupportedException();
		}

		public int TranslateColumn(int row, int column) => this._target.TranslateColumn(row, column);

		#region ICellNoteContainer

		public string GetCellNote(int row, int col) => this._target.GetCellNote(row, col);
		public IEnumerable<KeyValuePair<CellIndexes, string>> GetCellNotes() => this._target.GetCellNotes();
		public bool HasCellNote(int row, int col) => this._target.HasCellNote(row, col);
		public void InsertOrUpdateCellNote(int row, int col, string note) => this._target.InsertOrUpdateCellNote(row, col, note);

		public void LoadLegacyCellNotes(IInputAdapter adapter) => this._target.LoadLegacyCellNotes(adapter);
		public void LoadLegacyCellNotes() => this._target.LoadLegacyCellNotes();

		#endregion

		/// <summary>
		/// The cast picks the visitor overload for adjustment models.
		/// </summary>
		public T Visit<T>(ITableModelVisitor<T> visitor) => visitor.Visit((IAdjustmentModel)this);

	}
}
