/*
 * Builds a comparison view that lines up the first cumulative column of several selected method
 * results or inputs, each optionally paired with an editable weights column, and adds straight and
 * weighted average columns. ComparisonColumnModel keeps the report options and builds a
 * ColumnMapper from them lazily. The mapper wraps each selection that still resolves in a
 * ComparisonSource, which pairs an UltimateSeriesAdapter for the values with a weights series.
 * Updates from all sources are merged into OnSourceUpdated, which rebuilds the mapper after a
 * deletion and otherwise passes the update on once. Cell notes, overrides, period changes and
 * compression are forwarded to the wrapped target input, the auto-selector or the mapper's weight
 * series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Disposables;
using Solrotec.ReservePro.Services;
using Prirebex.Model;
using Prirebex.Model.Interface;

namespace Prirebex.Model.ReservePro 
{
	/// <summary>
	/// Supplies a fixed number format string; the weights series uses it with "N" so weights keep
	/// their own format whatever the compared column uses.
	/// </summary>
	internal class ConstantFormatProvider : IFormatStringProvider
	{
		public string NumberFormat { get; set; }
	}
	#region SourceColumn
	/// <summary>
	/// One compared column: a read-only value series over the selected item plus a parallel weights
	/// series, re-pointed at a new item when a revision replaces the one it tracks.
	/// </summary>
	internal class ComparisonSource
	{
		//Weights currently only accommodate cumulative/left segments therefor, we don't need to use method axies. The concern would be when
		//we implement right segments.
		static IFormatStringProvider WeightsFormat = new ConstantFormatProvider() { NumberFormat = "N" };
		private DoubleSeries _weights;
		private IInputModel _method;
		/// <summary>
		/// Re-runs the segment lookup for the selected item, so a revision can hand back a
		/// different instance to track.
		/// </summary>
		private Func<IInputModel> _getSource;

		public ComparisonSource(IInputModel method, IFormatStringProvider formatOverride, IEnumerable<double> weights, Func<IInputModel> getSource, int parentTableRPID)
		{
			SourceRef = method.CatalogRef;
			var adapter = new UltimateSeriesAdapter(method, formatOverride);
			_getSource = getSource;
			// The weights series is writable, shown as a secondary series titled from "Weights-
			// {0}", and tied to the owning table's RPID.
			_weights = new DoubleSeries(
				new SeriesBaseInputWrapper(method, () => weights.Pad(double.NaN), WeightsFormat) { IsReadOnly = false },
				null
			) { TitleTemplate = "Weights- {0}", Type = SeriesType.Secondary, ParentTableRPID = parentTableRPID } ;
			Source = adapter;
			// Value updates pass through HandleDefinitionDeleted before subscribers see them, so a
			// retarget or deletion is handled first; weight edits are merged in unchanged.
			Updated = adapter.Updated.Do(HandleDefinitionDeleted).Merge(_weights.Updated);
			_method = method;

		}

		/// <summary>
		/// On a Revision it looks the item up again and, if a different non-null instance comes
		/// back, points both the value adapter and the weights wrapper at it. On Deleted it clears
		/// Source, which makes GetData return null.
		/// </summary>
		private void HandleDefinitionDeleted(TableUpdate tu)
		{
			if (tu.UpdateType == RpUpdateType.Revision)
			{//if the update is revision change we may need to update our input. 
				if (_getSource != null)
				{
					var newSource = _getSource();
					if (newSource != null && newSource != _method)
					{
						_method = newSource;
						((UltimateSeriesAdapter)Source).Target = newSource;
						((SeriesBaseInputWrapper)_weights.Target).Target = newSource;
					}
				}
			}
			else if (tu.UpdateType == RpUpdateType.Deleted)
			{
				Source = null;
			}
		}

		public IObservable<TableUpdate> Updated { get; }

		/// <summary>
		/// Returns null once the source was deleted, and ColumnMapper.GetData drops nulls, so a
		/// deleted item is left out of saved options.
		/// </summary>
		public SelectedUltimate GetData()
		{
			if (Source != null)
			{
				return new SelectedUltimate
				{
					Ultimate = SourceRef, 
					Latest = Weights.Take(Weights.GetCount()).ToList()
				};
			}
			else 
			{
				return null;
			}
		}

		public CatalogItemReference SourceRef { get; }

		public ISeriesModel Source { get; private set; }

		public ISeriesModel Weights => _weights;
		/// <summary>
		/// Inserts a weight row at pos, then copies the weight from pos + 1 into it so the new row
		/// takes its following neighbour's weight.
		/// </summary>
		public void InsertPeriod(int pos)
		{
			_weights.InsertPeriod(pos);
			_weights.SetValue(pos, (double)_weights.GetValue(pos + 1));
		}
		/// <summary>
		/// Writes index GetCurrentCount() from the value at the index before it; with 5 weights,
		/// row 5 gets the value of row 4.
		/// </summary>
		public void AppendPeriod()
		{
			// The new last row copies its neighbour's weight.
			var last = _weights.GetCurrentCount();
			_weights.SetValue(last, (double)_weights.GetValue(last - 1));
		}
		
		public void RemovePeriod(int pos)
		{
			_weights.RemovePeriod(pos);
		}

		/// <summary>
		/// Only the weights are compressed; clearManual is not used here.
		/// </summary>
		public void CompressRows(Compression compression, bool clearManual)
		{
			_weights.Compress(compression);
		}
	}
	#endregion

	internal class ComparisonColumnModel : IMethodModel, IInputModel, IComparisonModel, IProjectShapeObserver, ISupportLiveWeights
	{
		#region SourceListWrapper
		/// <summary>
		/// This class manages (potentially) two lists of source columns and also the calculated average
		/// </summary>
		class ColumnMapper : IReadOnlyList<ISeriesModel>
		{
			/// <summary>
			/// Holds only the sources whose item resolved when the column list was built, so it can
			/// be shorter than the options' IncludedUltimates.
			/// </summary>
			IReadOnlyList<ComparisonSource> _sources;
			ISeriesModel _average;
			ISeriesModel _weigtedAverage;

			private ComparisonColumnModel _owner;

			public ColumnMapper(IEnumerable<ComparisonSource> sources, ComparisonColumnModel owner)
			{
				_sources = sources.ToArray();
				_average = new AverageColumn(owner._seriesBase, GetValues, "Straight Average");
				_weigtedAverage = new AverageColumn(owner._seriesBase, GetWeightedValues, "Weighted Average");
				_owner = owner;
			}

			public bool ShowAverage { get; set;  }
			public bool ShowWeightedAverage { get; set; }

			/// <summary>
			/// Reports true when the average flags, the number of sources, or any RPID at the same
			/// position differs, so a reordering also counts as a change.
			/// </summary>
			public bool ColumnSelectionChanged(SummaryReportOptions options)
			{
				if (options.ShowAverage != ShowAverage || options.ShowWeightedAverage != ShowWeightedAverage || 
					options.IncludedUltimates.Length != _sources.Count)
				{
					return true;
				}

				//RPIDs probably aren't stable between the constructor of this class and settings being loaded, so we use the catalog ref
				var comparer = new ReserverProIdComparer();
				for (var i = 0; i < _sources.Count; i++)
				{
					if (!comparer.Equals(_sources[i].SourceRef.RPID, options.IncludedUltimates[i].Ultimate.RPID))
					{
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Harvest current identifically unique info for save file
			/// </summary>
			public IEnumerable<SelectedUltimate> GetData() => _sources.Select(s => s.GetData()).Where(s => s != null);

			/// <summary>
			/// Merges the Updated streams of all sources; with no sources it returns
			/// Observable.Never so the subscription never fires.
			/// </summary>
			public IObservable<TableUpdate> MakeCombinedObservable()
			{
				IObservable<TableUpdate> update = null;

				foreach (var source in _sources)
				{
					update = update == null ? source.Updated : update.Merge(source.Updated);
				}

				return update ?? Observable.Never<TableUpdate>();
			}

			/// <summary>
			/// Column layout depends on ShowWeightedAverage: interleaved value/weight pairs when it
			/// is set, plain value columns otherwise, with average columns after them.
			/// </summary>
			public ISeriesModel this[int index]
			{ 
				get
				{
					if (index >= Count)
					{
						throw new IndexOutOfRangeException();
					}

					return ShowWeightedAverage ? GetColumnWithWeights(index) : GetColumn(index);
				}
			}

			/// <summary>
			/// Every source gets weight 1, which feeds the straight average.
			/// </summary>
			private IEnumerable<WeightedValue> GetValues(int row)
			{
				foreach (var source in _sources)
				{
					yield return new WeightedValue((double)source.Source.GetValue(row), 1);
				}
			}

			/// <summary>
			/// Each source's weight for the row is read from its weights series at the same row
			/// index.
			/// </summary>
			private IEnumerable<WeightedValue> GetWeightedValues(int row)
			{
				foreach (var source in _sources)
				{
					yield return new WeightedValue((double)source.Source.GetValue(row), (double)source.Weights.GetValue(row));
				}
			}

			ISeriesModel GetColumn(int index)
			{
				if (index < _sources.Count)
				{
					return _sources[index].Source;
				}
				return GetAverageColumn(index - _sources.Count);
			}

			/// <summary>
			/// Even indexes give a source's values and odd indexes its weights. With 3 sources,
			/// index 5 gives DivRem(5, 2) = 2 remainder 1, so source 2's weights; index 6 moves on
			/// to average slot 0.
			/// </summary>
			public ISeriesModel GetColumnWithWeights(int index)
			{
				if (index < _sources.Count * 2)
				{
					var column = Math.DivRem(index, 2, out var rem);
					return rem == 0 ? _sources[column].Source : _sources[column].Weights;
				}
				return GetAverageColumn(index - _sources.Count * 2);
			}

			/// <summary>
			/// Slot 0 holds the straight average when ShowAverage is set, otherwise the weighted
			/// one; slot 1 is only reachable when both averages are counted and then holds the
			/// weighted average.
			/// </summary>
			private ISeriesModel GetAverageColumn(int slot)
			{
				switch (slot)
				{
					case 0:
						return ShowAverage ? _average : _weigtedAverage;
					case 1:
						return _weigtedAverage;
					default:
						throw new IndexOutOfRangeException();
				}
			}

			/// <summary>
			/// The weighted average wins over the straight average; with neither shown there is no
			/// default and null is returned.
			/// </summary>
			public ISeriesModel GetPreferredDefault()
			{
				if (ShowWeightedAverage) return _weigtedAverage;
				return ShowAverage ? _average : null;
			}


			/// <summary>
			/// Only sources whose weights already reach past pos get a row inserted; shorter weight
			/// series are left alone.
			/// </summary>
			public void InsertPeriod(int pos)
			{
				foreach (var source in _sources)
				{
					if (pos < source.Weights.GetCurrentCount())
					{
						source.InsertPeriod(pos);
					}
				}
			}
			/// <summary>
			/// A source gets a new last weight only when it has weights and is exactly one row
			/// short of the exposure axis, which assumes the axis already grew before this is
			/// called.
			/// </summary>
			public void AppendPeriod()
			{
				foreach (var source in _sources)
				{
					if (source.Weights.GetCurrentCount() > 0 && source.Weights.GetCurrentCount() == _owner.ExposureAxis.Count - 1)
					{
						source.AppendPeriod();
					}
				}
			}

			/// <summary>
			/// A weight row is removed only when pos is before the last stored weight.
			/// </summary>
			public void RemovePeriod(int pos)
			{
				foreach (var source in _sources)
				{
					if (pos < source.Weights.GetCurrentCount() - 1)
					{
						source.RemovePeriod(pos);
					}
				}
			}

			public void CompressRows(Compression compression, bool clearManual)
			{
				foreach (var source in _sources)
					source.CompressRows(compression, clearManual);
			}

			public int Count => GetCount();

			/// <summary>
			/// With n sources: weighted view gives 2n + 1 (pairs plus the weighted average) and
			/// ShowAverage adds one more. For n = 3 with both flags that is 8: indexes 0 to 5 are
			/// pairs, 6 is the straight average and 7 the weighted average.
			/// </summary>
			private int GetCount()
			{
				int count = ShowWeightedAverage ? _sources.Count * 2 + 1 : _sources.Count;
				return ShowAverage ? count + 1 : count;
			}

			/// <summary>
			/// Count is read once, so the enumeration does not follow flag changes made while it
			/// runs.
			/// </summary>
			public IEnumerator<ISeriesModel> GetEnumerator()
			{
				var count = Count;
				for (var i = 0; i < count; i++)
				{
					yield return this[i];
				}
			}
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
		}
		#endregion

		private IInputModel _target;

		/// <summary>
		/// Rebuilt by replacing the Lazy; the mapper and its source subscription are made only when
		/// Value is first read.
		/// </summary>
		private Lazy<ColumnMapper> _columns;

		/// <summary>
		/// Starts with no included items, so the first mapper has no sources.
		/// </summary>
		private SummaryReportOptions _options = new SummaryReportOptions { IncludedUltimates = new SelectedUltimate[0] };

		private SeriesBaseInputWrapper _seriesBase;

		private Subject<TableUpdate> _updated = new Subject<TableUpdate>();
		private Subject<TableUpdate> _sourcesUpdated = new Subject<TableUpdate>();

		private IDisposable _sourceSubscription;
		private IDisposable _targetSubscription;
		/// <summary>
		/// Counter used by OnSourceUpdated to block nested notifications while an update is being
		/// passed on.
		/// </summary>
		private int _updateReentry = 0;

		bool _displayTotals;

		bool _isDisposed = false;

		public ComparisonColumnModel(IInputModel target, ICellNoteContainerProvider container)
		{
			// A comparison model cannot wrap another comparison model.
			if (target is ComparisonColumnModel)
			{
				throw new Exception("");
			}
			_target = target;
			_seriesBase = new SeriesBaseInputWrapper(target, Enumerable.Empty<double>, null);
			_targetSubscription = _target.Updated.Subscribe(OnTargetUpdated);
			Updated = _target?.Updated != null
				? _updated.Merge(_target.Updated).Merge(_target.Segment.ShapeChanged.Select(shape => new TableUpdate(RpUpdateType.Revision, 0, 0)))
				: _updated;
			_columns = new Lazy<ColumnMapper>(()=>MakeColumnMapper(_options));
			SourcesUpdated = _sourcesUpdated;
			AutoSelector = new UltimateAutoSelector(this, target, container, MethodModel.ManualOverrideFdaColumn);
		    Updated = _updated.Merge(AutoSelector.Updated);
		}

		public void Dispose()
		{
			AutoSelector.Dispose();
			if (_sourceSubscription != null)
			{
                DisposeHelper.DisposeAndClear(ref _sourceSubscription);
			}
			_targetSubscription?.Dispose();
			_targetSubscription = null;
			_isDisposed = true;
		}

		public bool IsDisposed()
		{
			return _isDisposed;
		}

		/// <summary>
		/// Copies every row of the target's first cumulative column into the auto-selector's
		/// override series.
		/// </summary>
		public void InitializeManualOverride()
		{
			List<double> cumulativeData = _target.Cumulative.GetColumn(0).ToList();

			for (int i = 0; i < cumulativeData.Count(); i++)
			{
				double item = cumulativeData[i];
				AutoSelector.Override.SetValue(i, item);
			}
		}

		public void ResetColumns() => _columns = new Lazy<ColumnMapper>(() => MakeColumnMapper(_options));

		/// <summary>
		/// When the target is deleted, the subscription is moved to a local and the field cleared
		/// before disposing.
		/// </summary>
		private void OnTargetUpdated(TableUpdate tu)
		{
			if (tu.UpdateType == RpUpdateType.Deleted)
			{
				var target = _targetSubscription;
				_targetSubscription = null;
				target?.Dispose();
			}
		}

		/// <summary>
		/// Harvest those selections identifying the ultimate(s) to be compared.
		/// </summary>
		public SummaryReportOptions GetOptions() 
		{
			// Refreshes the selections and row count from the current mapper and returns the same
			// options object, so callers share the instance held here.
			_options.IncludedUltimates = _columns.Value.GetData().ToArray();
			_options.RowCount = ExposureAxis.Count;
			return _options;
		}
		
		/// <summary>
		/// The change check runs against the old mapper before it is replaced, so it compares the
		/// new options with what is currently shown.
		/// </summary>
		public void SetOptions(SummaryReportOptions options, bool isProjectClosing = false)
		{
			var changed = _columns.Value.ColumnSelectionChanged(options);
			_options = options;
			_columns = new Lazy<ColumnMapper>(()=> MakeColumnMapper(options));
			if (changed)
			{
				// Reading _columns.Value here builds the new mapper and picks its preferred
				// default column under a table update lock.
				ResetDefaultSelections();
			}

			if (!isProjectClosing)
			{
				// The Definition update is not sent while the project is closing.
				_updated.OnNext(new TableUpdate(RpUpdateType.Definition, 0, 0));
			}

			// The floor comes from the segment's input with the Floor id, or null when no floor is
			// set.
			AutoSelector.SetFloor(options.Floor.HasValue ? Segment.GetInput(options.Floor.Value) : null, options.UseFloor);
		}

		/// <summary>
		/// A deletion rebuilds the options from the sources that still have data and sends them
		/// through SetOptions. Any other update is passed to both subjects only at the outer level;
		/// the finally block always undoes the increment, so a nested call sees 2 and is dropped.
		/// </summary>
		private void OnSourceUpdated(TableUpdate tu)
		{
			if (tu.UpdateType == RpUpdateType.Deleted)
			{//we may have lost some our combined sources
				_options.IncludedUltimates = _columns.Value.GetData().ToArray();
				SetOptions(_options);//setting options will rebuild from what is still potentially valid.
			}
			else
			{
				try
				{
					if (Interlocked.Increment(ref _updateReentry) == 1)
					{ //prevent recursion
						_sourcesUpdated.OnNext(tu);
						_updated.OnNext(tu);
					}
				}
				finally
				{
					Interlocked.Decrement(ref _updateReentry);
				}
			}
		}

		private void ResetDefaultSelections()
		{
			using (TableUpdateLock.Lock(_target))
			{
				AutoSelector.SetSelectedSource(_columns.Value.GetPreferredDefault());
			}
		}

		/// <summary>
		/// The previous combined subscription is disposed before the new mapper's sources are
		/// subscribed, so only one mapper feeds OnSourceUpdated at a time.
		/// </summary>
		private ColumnMapper MakeColumnMapper(SummaryReportOptions options)
		{
			var mapper = new ColumnMapper(BuildColumnList(options.IncludedUltimates), this)
			{
				ShowAverage = options.ShowAverage,
				ShowWeightedAverage = options.ShowWeightedAverage
			};
			DisposeHelper.DisposeAndClear(ref _sourceSubscription);
			_sourceSubscription = mapper.MakeCombinedObservable().Subscribe(OnSourceUpdated);
			return mapper;
		}

		/// <summary>
		/// Build data portion of item description
		/// </summary>
		private IEnumerable<ComparisonSource> BuildColumnList(IEnumerable<SelectedUltimate> sources)
		{
			if (sources != null)
			{
				foreach (var src in sources)
				{
					src.AdjustLatest(Axis.Count);
					var method = Segment.GetMethodResult(src.Ultimate.RPID) ?? Segment.GetInput(src.Ultimate.RPID);
					Func<IInputModel> getSource = () => Segment.GetMethodResult(src.Ultimate.RPID) ?? Segment.GetInput(src.Ultimate.RPID);
					if (method != null)
						yield return new ComparisonSource(method, this, src.Latest, getSource, _target.CatalogRef.RPID);
				}
			}
		}

		#region IMethodModel

		public IReadOnlyList<ISeriesModel> Columns => _columns.Value;

		public IAutoSelector AutoSelector { get; }

		public IDateAxis Axis => this.ExposureAxis;

		public int UltimateColumnIndex => -1;

		public bool IsSummaryReport => true;

		public AggregateFunctions AvailableAggregates => AggregateFunctions.Sum;

		public bool GetUltimate(double[] columnData)
		{
			return false;
		}

		public void ClearManualOverrides()
		{
		}

		public bool DisplayTotals
		{
			get { return _displayTotals; } 
			set { _displayTotals = value;}
		}

		/// <summary>
		/// Reads the totals flag for this table's RPID from the segment.
		/// </summary>
		public void UpdateDisplayTotals()
		{
			DisplayTotals = Segment.FdaDisplayTotals(CatalogRef.RPID);
		} 

		public List<CatalogItemReference> GetSelectedUltimatesReferences()
		{
			return (from SelectedUltimate se in GetOptions().IncludedUltimates select se.Ultimate).ToList();
		}
		#endregion
		#region IInputModel

		public IRelativeAxis DevelopmentAxis => _target.DevelopmentAxis;

		public IAbsoluteAxis ExposureAxis => _target.ExposureAxis;

		public IDataTable Incremental => _target.Incremental;

		public IDataTable Cumulative => _target.Cumulative;

		public string NumberFormat => _target.NumberFormat;

		#endregion

		#region ITableModel

		public bool IsResizable => false;
		public bool IsReadOnly => false;

		public IList<FormulaToken> Formula => FormulaHelper.Empty;

		public IEnumerable<ITableReference> SourceTables => Enumerable.Empty<ITableReference>();

		public ITableReference GetReference()
		{
			return _target.GetReference();
		}

		public SourceSegmentReference SourceSegment { get; set; }

		public IObservable<string> SegmentFormulaChanged => _target.SegmentFormulaChanged;

		public IObservable<TableUpdate> Updated { get; }

		public IObservable<TableUpdate> SourcesUpdated { get; }

		public CatalogItemReference CatalogRef => _target.CatalogRef;

		public ISegmentModel Segment => _target.Segment;

		public string Footnote { get => _target.Footnote; set => _target.Footnote = value; }

		#endregion

		#region IReporting

		public bool NotificationsDelayed => _target.NotificationsDelayed;

		#endregion

		#region ICellNoteContainer

		/// <summary>
		/// Notes are stored on the auto-selector with the column forced to 1, whatever column the
		/// caller gave.
		/// </summary>
		public void AddRange(IEnumerable<KeyValuePair<CellIndexes, string>> notes)
		{
			if(AutoSelector == null)
			{
				return;
			}

			var wrappedNotes = notes.Select(cn=>new KeyValuePair<CellIndexes, string>(new CellIndexes { Row = cn.Key.Row, Col = 1 }, cn.Value));
			AutoSelector.AddRange(wrappedNotes);
		}

		public void BeginUpdate()
		{
			_target.BeginUpdate();
			AutoSelector.BeginUpdate();
		}

		public bool CanHaveCellNote(int row, int col)
		{
			return false;
		}

		public void ClearAll()
		{
		}

		/// <summary>
		/// Fills column 0 of each row with the target's first cumulative column; the cumulative
		/// flag is not used.
		/// </summary>
		public void CopyTo(double[][] data, bool cumulative)
		{
			for(var i=0;i<data.Length;i++)
			{
				data[i][0] = _target.Cumulative.GetValue(i, 0);
			}
		}

		public void DeleteCellNote(int row, int col)
		{
		}

		public void DeleteCellNotes()
		{
		}

		public void EndUpdate()
		{
			_target.EndUpdate();
			AutoSelector.EndUpdate();
		}

		/// <summary>
		/// Walks every exposure row; with allCells false only rows whose override value is NaN are
		/// written.
		/// </summary>
		public void FillBlanks(double value, bool allCells)
		{
			var count = ExposureAxis.Count;
			for (var i = 0; i < count; i++)
			{
				if (allCells)
				{
					AutoSelector.Override.SetValue(i, value);
				}
				else
				{
					//If allCells is false then we only want to insert into blank cells
					if (double.IsNaN(AutoSelector.Override.GetValue(i).Value))
					{
						AutoSelector.Override.SetValue(i, value);
					}
				}
			}
		}

		public string GetCellNote(int row, int col)
		{
			return null;
		}

		public IEnumerable<KeyValuePair<CellIndexes, string>> GetCellNotes()
		{
			return AutoSelector?.GetCellNotes() ?? Enumerable.Empty<KeyValuePair<CellIndexes, string>>();
		}

		public bool HasCellNote(int row, int col)
		{
			return AutoSelector?.HasCellNote(row, col) ?? false;
		}

		/// <summary>
		/// Like AddRange, the column is always mapped to 1 on the auto-selector.
		/// </summary>
		public void InsertOrUpdateCellNote(int row, int col, string note)
		{
			AutoSelector.InsertOrUpdateCellNote(row, 1, note);
		}

		public void LoadLegacyCellNotes(IInputAdapter adapter)
		{
			foreach(var cn in adapter.GetCellNotes())
			{
				this.InsertOrUpdateCellNote(cn.Key.Row, cn.Key.Col, cn.Value);
			}
		}

		public void LoadLegacyCellNotes() => (_target as InputModel)?.LoadLegacyCellNotes();

		public int TranslateColumn(int row, int column)
		{
			return 0;
		}

		/// <summary>
		/// Visited as the method it presents (the comparison columns), as before it was also an
		/// input.
		/// </summary>
		public T Visit<T>(ITableModelVisitor<T> visitor)
		{
			return visitor.Visit((IMethodModel)this);
		}

		#endregion
		#region ProjShape
		/// <summary>
		/// Period changes are applied to the source weights first, then to the auto-selector.
		/// </summary>
		public void InsertPeriod(int pos)
		{
			_columns.Value.InsertPeriod(pos);
			AutoSelector.InsertPeriod(pos);
		}
		public void AppendPeriod()
		{
			_columns.Value.AppendPeriod();
			AutoSelector.AppendPeriod();
		}
		public void RemovePeriod(int pos)
		{
			_columns.Value.RemovePeriod(pos);
			AutoSelector.RemovePeriod(pos);
		}

		/// <summary>
		/// Must be called before CompressRows: it clears the manual override column and stops the
		/// auto-selector from reacting to source updates.
		/// </summary>
		public void PreCompressRows()
		{
			AutoSelector.ClearManualOverrideColumn();
			AutoSelector.AcceptSourcesUpdates(false);
		}

		/// <summary>
		/// Compresses the auto-selector, turns source updates back on, then compresses each
		/// source's weights.
		/// </summary>
		public void CompressRows(Compression compression, bool clearManual)
		{
			AutoSelector.CompressRows(compression, clearManual);
			AutoSelector.AcceptSourcesUpdates(true);
			_columns.Value.CompressRows(compression, clearManual);
		}
		#endregion
		#region ILivePreviewUpdate
		public void Refresh()
		{
			_target?.Refresh();
		}
		#endregion
		#region Not impplemented
		public void SetFormulaDriven(bool enable)
		{
			throw new NotImplementedException();
		}
		#endregion
		#region ISupportLiveWeights
		/// <summary>
		/// Forwarded only when the target supports live weights; otherwise the call does nothing.
		/// </summary>
		public void UpdateWeight(int id1, int id2, int row, double value)
		{
			(_target as ISupportLiveWeights)?.UpdateWeight(id1, id2, row, value);
		}
		#endregion
	}

	/// <summary>
	/// Read-only series over the target's first cumulative column, re-pointable through Target when
	/// a revision replaces the item.
	/// </summary>
	internal class UltimateSeriesAdapter : ISeriesModel, IFormatStringProvider
	{
		IInputModel _target;

		IFormatStringProvider _formatOverride;

		/// <param name="target">the source.</param>
		public UltimateSeriesAdapter(IInputModel target, IFormatStringProvider formatOverride)
		{
			_target = target;
			_formatOverride = formatOverride;
			
		}

		public IObservable<TableUpdate> Updated => _target.Updated;

		public bool IsReferenceSource => true;

		public IList<FormulaToken> Formula => new FormulaToken[] { new FormulaToken(_target.CatalogRef.Name, _target.CatalogRef.RPID, DataObjectCategory.None) };

		public bool IsHidden => false;

		public IEnumerable<ITableReference> SourceTables => new ITableReference[] { _target.GetReference() };

		/// <summary>
		/// The override provider's format is used when present, otherwise the target's own format.
		/// </summary>
		public string NumberFormat => _formatOverride?.NumberFormat ?? _target.NumberFormat;

		public string Title => _target.CatalogRef.ShortName;

		public SeriesType Type => SeriesType.Input;

		public IInputModel Target { get => _target; set => _target = value; }

		public void DeleteCellNote(int x)
		{
		}

		/// <summary>
		/// Only Sum is supported; any other aggregate gives NaN.
		/// </summary>
		public double GetAggregate(AggregateFunctions agFunc, int subIndex)
		{
			if(agFunc != AggregateFunctions.Sum)
			{
				return double.NaN;
			}

			return AggregateCalculator.Sum(this);
		}

		public string GetCellNote(int x)
		{
			return "";
		}

		public CellState GetCellState(int x)
		{
			return CellState.ReadOnly;
		}

		public int GetCount()
		{
			// Length comes from the target's first cumulative column; GetCurrentCount is not
			// supported on this series.
			return _target.Cumulative.GetCount(0);
		}

		public DoubleValue GetValue(int x)
		{
			return _target.Cumulative.GetValue(x, 0);
		}

		public bool HasCellNote(int x)
		{
			return false;
		}

		public void InsertOrUpdateCellNote(int x, string note)
		{
		}

		public void SetValue(int x, double val)
		{
			throw new InvalidOperationException();
		}

		public void Compress(Compression compression)
		{
			// don't care not storing data
		}

		public int GetCurrentCount()
		{
			throw new NotImplementedException();
		}
	}
}
