using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data
{
	/// <summary>
	/// Provides data for series.<br />
	/// It's primary purpose is to provide once filled data in required format so we need to create new source and ReservesDataProvider
	/// when we want to fill absolutely different dataset.
	/// </summary>
	public abstract class ModelAdapterBase<TSource, TItem> : NotifiableBase, ITDataAdapter<TSource, TItem> where TSource: ITableModel {
		#region Constructor

		protected ModelAdapterBase(ISeriesProvider seriesProvider) : base() {
			_seriesProvider = seriesProvider;
			SourceModel = (TSource) seriesProvider.SourceModelBase;

			_values = new NotifyCollection<ICellData>();
			_values.CollectionChanged += ValuesCollectionChanged;

			DataChanged = new Subject<TableUpdate>();
			var dataObserver = Observer.Create<TableUpdate>(OnSourceTableUpdate);
			// The provider's change stream is forwarded into the local subject, so updates pushed
			// to DataChanged directly and those from the provider both reach OnSourceTableUpdate.
			Anchors.Add(seriesProvider.DataChanged.Subscribe(DataChanged));
			Anchors.Add(DataChanged.Subscribe(dataObserver));


			// On disposal every cell still held is disposed, then the replace handler is detached
			// before the collection itself is disposed.
			Anchors.Add(Disposable.Create(()=>_values.ForEach(x => x.Dispose()), null));
			Anchors.Add(Disposable.Create(() => _values.CollectionChanged -= ValuesCollectionChanged, null));
			Anchors.Add(DisplaySettings.WhenPropertyChanged(nameof(IDisplaySettings.DateFormat), WhenDateFormatChanged, null));
			Anchors.Add(_values);
		}

		#endregion Constructor



		#region Instance and properties
		#region Implementation and overrides

		public abstract string NumberFormat { get; }
		public abstract string ChartDataType { get; }


		public virtual bool Matches(IDataAdapter other) {
			return false;
		}





		public virtual string Name { get { return string.Empty; } }

		public virtual int? MappedToColumn {
			get { return null; }
			set { throw new InvalidOperationException(); }
		}

		public abstract void SetValue(int row, int col, TItem value);

		public virtual bool IsVisible {
			get { return IsEnabled && !IsExcluded; }
			set {
				// if the series was not in ChooseSeries list, we should force including it in source dataset
				if (!MappedToColumn.HasValue) {
					if (value && !SatisfiesNumChartRecentRows()) {
						ForceInclude = true;
						OnPropertyChanged(nameof(IsVisible));
						SeriesProvider.RequestLabelsUpdates(false);
					} else {
						ForceInclude = false;
					}
				}
				// IsEnabled is set after ForceInclude so its getter already sees the forced state
				// when it raises IsVisible.
				IsEnabled = value;

				//refill self, chart uses this object in binding, but we should send PropertyChanged of the Values property for it's binding to learn updates - no other way
				RefillValuesByCells();
			}
		}

		public virtual bool IsEnabled {
			// A series enabled by the user still stays hidden when it fails the recent-rows test,
			// unless it was forced in.
			get { return _isEnabled && (SatisfiesNumChartRecentRows() || ForceInclude); }
			set {
				SetProperty(ref _isEnabled, value, nameof(IsEnabled));
				OnPropertyChanged(nameof(IsVisible));
				SeriesProvider.AskNumberFormatChanged();
			} // need to indirectly notify users of the IsEnabled || ForceInclude property so template datatriggers worked correctly
		}
		/// <summary>
		/// If the series is added, we should forcibly reset the IsEnabled property to visible, because the
		/// series is not satisfying recent quarters or something else.
		/// </summary>
		public bool ForceInclude { get; set; }

		public virtual bool IsExcluded {
			get { return _isExcluded; }
			set {
				// The IsVisible notice is raised only when the value really changes.
				if (_isExcluded != value) {
					SetProperty(ref _isExcluded, value, nameof(IsExcluded));
					OnPropertyChanged(nameof(IsVisible));
				}
			}
		}

		/// <summary>
		/// Gets the settings defined globally for whole chart.
		/// </summary>
		public IDisplaySettings DisplaySettings { get { return _seriesProvider.DisplaySettings; } }

		public virtual NotifyCollection<ICellData> Values {
			get {
				// Cells are loaded once on first read; later refreshes go through
				// RefillValuesByCells. The flag is set inside the bulk scope, so a throw from
				// GetCellsData leaves it unset and the next read tries again.
				if (!_initialized) {
					using (_values.BulkUpdate()) {
						_values.AddRange(GetCellsData());
						_initialized = true;
					}
				}
				return _values;
			}
		}


		public ChartType ChartType {
			get { return _chartType ?? AvailableChartTypes.First(); }
			set {
				if (_chartType == value)
					return;
				// A type this adapter cannot draw falls back to the first available one instead of
				// being stored.
				if (!AvailableChartTypes.Contains(value))
					value = AvailableChartTypes.First();
				SetProperty(ref _chartType, value, nameof(ChartType));
			}
		}

		public abstract ChartType[] AvailableChartTypes { get; }

		#endregion Implementation and overrides

		#region Virtual and abstract
		public abstract TItem GetValue(int row, int col);
		public abstract CellState GetCellState(int row, int col);


		public abstract string GetFormattedLabel(int index);
		public abstract string GetTitle(int row);

		/// <summary>
		/// Gets the values from model via <see cref="SourceModel"/> and returns then as <see cref="DataCell"/>.
		/// </summary>
		/// <returns>source model values wrapped with <see cref="DataCell"/></returns>
		protected abstract IEnumerable<ICellData> GetCellsData();
		#endregion Virtual and abstract

		#region Properties

		private readonly ISeriesProvider _seriesProvider;

		/// <summary>
		/// Gets or sets the type of the chart display.
		/// </summary>
		private ChartType? _chartType;

		private bool _initialized;
		readonly NotifyCollection<ICellData> _values;
		private bool _isEnabled;
		private bool _isExcluded;
		private int _order;
		/// <summary>
		/// Gets a source model.
		/// </summary>
		public TSource SourceModel { get; }

		public int Order {
			get { return _order; }
			set {
				if (_order != value) {
					SetProperty(ref _order, value, nameof(Order));
				}
			}
		}

		/// <summary>
		/// Gets the seriesProvider owning this adapter.
		/// </summary>
		protected ISeriesProvider SeriesProvider { get { return _seriesProvider; } }

		/// <summary>
		/// A source of data changes inside model
		/// </summary>
		public ISubject<TableUpdate> DataChanged { get; }
		#endregion Properties
		#endregion Instance and properties


		ITableModel IDataAdapter.SourceModel { get { return SourceModel; } }

		internal DataObjectType ObjectType {
			get {
				var model = SourceModel;
				return model == null ? default(DataObjectType) : model.CatalogRef.ObjectType;
			}
		}

		#region Implementation and overrides

		private void SetValue(int row, int col, object value) {
			// Writes to the model only when the value differs, which keeps an unchanged cell from
			// triggering a model update.
			if (!object.Equals(GetValue(row, col), value))
				SetValue(row, col, (TItem) value);
		}

		#endregion Implementation and overrides


		#region ModelUpdate

		private void ValuesCollectionChanged(object sender, NotifyCollectionChangedEventArgs args) {
			// Only replacing a cell pushes its value back to the model; adds, removes and resets
			// do not.
			if (args.Action == NotifyCollectionChangedAction.Replace) {
				// Single throws unless exactly one item was replaced, so replacements must be made
				// one cell at a time.
				var value = args.NewItems.Cast<ICellData>().Single();
				SetValue(value.Row, value.Column, value.GetValue());
			}
		}

		private void WhenDateFormatChanged(IDisplaySettings displaySettings) {
			OnPropertyChanged(nameof(Name));
		}

		#endregion ModelUpdate

		#region OtherMethods

		protected virtual bool SatisfiesNumChartRecentRows() {
			return true;
		}

		protected void RefillValuesByCells() {
			using (Values.BulkUpdate()) {
				// The old cells are copied before Clear so they can still be disposed once they
				// are out of the collection.
				var old = Values.ToList();
				// need to dispose previous cell values, or event collections persist in memory and steel change events, bad leaks
				Values.Clear();
				old.ForEach(x => x.Dispose());

				// Unlike the first load in Values, a refill keeps only cells that exist.
				var current = GetCellsData().Where(x => x.IsExists).ToList();
				Values.AddRange(current);
				SeriesProvider.RequestLabelsUpdates(false);
				// The collection change is raised explicitly inside the bulk scope, and the Values
				// notice after it lets the chart binding pick up the new list.
				Values.RaiseCollectionChanged();
			}
			OnPropertyChanged(nameof(Values));
			OnPropertyChanged(nameof(Name));
		}
		protected virtual void ForceDataUpdate()
		{
			RefillValuesByCells();
		}
		#endregion OtherMethods


		protected virtual void OnSourceTableUpdate(TableUpdate update) {
			// Looked up before the switch because both removal and the default value update act on
			// the cell at the update's row and column.
			var oldCell = Values.FirstOrDefault(item => item.Row == update.Row && item.Column == update.Column);
			switch (update.UpdateType) {
				case RpUpdateType.RebuildTable:
				case RpUpdateType.ChangeValue:
				case RpUpdateType.ChangeCellState:
				case RpUpdateType.AddSelectedColumn:
				case RpUpdateType.AddRow:
				case RpUpdateType.AddColumn:
					RefillValuesByCells();
					break;
				case RpUpdateType.RemoveSelectedColumn:
					// When no cell sits at that position, a removal does nothing.
					if (null != oldCell) {
						Values.Remove(oldCell);
						oldCell.Dispose();
					}
					break;
				default:
					// Other update types only reload the value of the matching cell, if one
					// exists, without rebuilding the list.
					oldCell?.SetValue(GetValue(oldCell.Row, oldCell.Column));
					break;
			}
		}
	}
}
