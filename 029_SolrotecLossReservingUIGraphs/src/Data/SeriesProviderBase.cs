/*
 * Abstract base for graph series providers that turns a table model's update stream into change
 * notifications and keeps a label collection built from its data adapters. Source updates are
 * throttled to 50 ms on the dispatcher. Each one is first offered to GlobalDataChanged listeners
 * as feedback, and is raised on DataChanged only when no listener reported work done. Label,
 * x-axis name and number-format refreshes go through throttled subjects, so a burst of requests
 * becomes one call. Labels are keyed by cell index, and teardown is registered on Anchors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Syncfusion.Linq;

namespace Solrotec.LossReserving.UI.Graphs.Data
{
	public abstract partial class SeriesProviderBase : NotifiableBase, ISeriesProvider
	{
		private readonly ITableModel _source;
		private readonly ISubject<LabelsUpdatesArg> _labelsUpdatesRequestsFeed;
		private readonly ISubject<Stub> _xAxisNameUpdatesRequestsFeed;
		private readonly ISubject<Stub> _numberFormatUpdatesRequestsFeed;

		private string _xaxisname;
		private bool _sourceIsDead;

		// ReSharper disable once InconsistentNaming
		private IObservableTableSet _comparisonTables;
		private readonly object _syncLabels = new object();
		private readonly List<IDisposable> _labelsSubscriptions = new List<IDisposable>();

		protected SeriesProviderBase(ITableModel source, IDisplaySettings displaySettings)
		{
			// The lambda reads BeforeDispose only when the anchor is disposed, so it works even
			// though the subject is assigned further down.
			Anchors.Add(Classes.Disposable.Create(()=> ((IObserver<Stub>)BeforeDispose).OnNext(Stub.Default)));

			DisplaySettings = displaySettings;
			_source = source;
			DataChanged = new Subject<TableUpdate>();
			GlobalDataChanged = new TableUpdateFeedbackSubject();
			BeforeDispose = new Subject<Stub>();

			// Throttle passes on only the last update of a burst once 50 ms pass without another,
			// so intermediate updates never reach OnSourceUpdated.
			var subscription = source.Updated.Throttle(TimeSpan.FromMilliseconds(50), DispatcherProvider.Current).Subscribe(OnSourceUpdated);
			Anchors.Add(subscription);

			// A request carrying LabelsUpdatesArg.ExcludeNaNs rebuilds the labels with NaN cells
			// skipped; any other value keeps them.
			CreateDeferredCall(out _labelsUpdatesRequestsFeed, (a) => ForceLabelsRecalculation(a == LabelsUpdatesArg.ExcludeNaNs));
			CreateDeferredCall(out _xAxisNameUpdatesRequestsFeed, _ =>
			{
				OnPropertyChanged(nameof(XAxisName));
			});
			CreateDeferredCall(out _numberFormatUpdatesRequestsFeed, _ =>
			{
				OnPropertyChanged(nameof(NumberFormat));
			});

			Anchors.Add(Classes.Disposable.Create(() => LabelsSource?.Clear()));
			Anchors.Add(DisplaySettings.WhenPropertyChanged(x => x.IsRed, x => { OnPropertyChanged(nameof(IsRed)); AskNumberFormatChanged(); }));
			Anchors.Add(DisplaySettings.WhenPropertyChanged(x => x.DateFormat, x => RefillLabelsFromSource()));

			// A system refresh requests a deferred XAxisName notification and swallows any error
			// from doing so.
			Anchors.Add(Global.SystemRefreshNotificationObject.WhenPropertyChanged(OnSystemRefresh));
			Anchors.Add(Classes.Disposable.Create(UnlinkFromSources));
		}

		public IObservableTableSet ComparisonTables
		{
			get { return _comparisonTables; }
			set { SetProperty(ref _comparisonTables, value); }
		}

		public ISubject<TableUpdateFeedback> GlobalDataChanged { get; }
		public ISubject<TableUpdate> DataChanged { get; }
		public ISubject<Stub> BeforeDispose { get; }
		public IDisplaySettings DisplaySettings { get; private set; }

		public ITableModel SourceModelBase => _source;

		public bool SourceIsDead
		{
			get { return _sourceIsDead; }
			set { SetProperty(ref _sourceIsDead, value); }
		}

		public abstract NotifyCollection<ILabelPosition> LabelsSource { get; set; }

		public abstract DataSourceType DataSourceType { get; }
		public abstract string XAxisName { get; }
		public abstract string NumberFormat { get; }

		public void RequestLabelsUpdates(bool excludeNaNs = false)
		{
			// The request is throttled, so within a 50 ms burst only the last excludeNaNs flag
			// takes effect.
			_labelsUpdatesRequestsFeed.OnNext((LabelsUpdatesArg)(excludeNaNs ? 1 : 0));
		}

		public virtual string CatalogRefShortName => SourceModelBase.CatalogRef.ShortName;
		public virtual string SegmentName => SourceModelBase.Segment.Name;
		public virtual string CatalogRefName => SourceModelBase.CatalogRef.Name;
		// ReSharper disable once InconsistentNaming
		public bool IsRed => DisplaySettings?.IsRed ?? false;

		public void AskNumberFormatChanged()
		{
			_numberFormatUpdatesRequestsFeed.OnNext(Stub.Default);
		}

		public void AskXAxisNameChanged()
		{
			_xAxisNameUpdatesRequestsFeed.OnNext(Stub.Default);
		}

		private void UnlinkFromSources()
		{
			// DisplaySettings is set to null after disposal, which is why IsRed reads it through a
			// null-conditional and then yields false.
			DisplaySettings.Dispose();
			DisplaySettings = null;

			_labelsSubscriptions.ForEach(l => l.Dispose());
		}

		protected abstract IEnumerable<IDataAdapter> GetLabelsSourceAdapters();

		private void CreateDeferredCall<T>(out ISubject<T> feed, Action<T> action)
		{
			// Errors from the action are swallowed, and the action is skipped while the object is
			// disposing.
			var o = Observer.Create<T>(a => { try { if (!IsDisposing) action(a); } catch {} });
			feed = new Subject<T>();
			Anchors.Add(feed.Throttle(TimeSpan.FromMilliseconds(50), DispatcherProvider.Current).Subscribe(o));
		}

		private void OnSystemRefresh(SystemRefreshNotificationObject a)
		{
			try
			{
				AskXAxisNameChanged();
			}
			catch
			{
			}
		}
		private void OnSourceUpdated(TableUpdate upd)
		{
			try
			{
				var updateDone = false;
				var feedback = new TableUpdateFeedback(upd);
				// The WorkDone subscription lives only during OnNext, so only a listener that
				// signals synchronously can suppress the DataChanged notification below.
				using (feedback.WorkDone.Subscribe(Observer.Create<bool>(_ => updateDone = true)))
				{
					GlobalDataChanged.OnNext(feedback);
				}

				// A dead source is still announced to global listeners, but the x-axis and
				// DataChanged steps are skipped.
				if (upd.UpdateType == RpUpdateType.SourceIsDead)
				{
					SourceIsDead = true;
					return;
				}
				// The last XAxisName is cached so that a name notification is queued only when the
				// text actually differs.
				if (_xaxisname != XAxisName)
				{
					_xaxisname = XAxisName;
					AskXAxisNameChanged();
				}
				if (!updateDone)
				{
					NotifyModelChanges();
					DataChanged.OnNext(upd);
				}
			}
			catch (ObjectDisposedException)
			{
			}
		}
		private void NotifyModelChanges()
		{
			OnPropertyChanged(nameof(CatalogRefName));
			OnPropertyChanged(nameof(CatalogRefShortName));
			OnPropertyChanged(nameof(NumberFormat));
		}

		private NotifyCollection<ILabelPosition> GetLabels(bool excludeNaNs = false)
		{
			var labelSouceCollection = new NotifyCollection<ILabelPosition>();
			var dataAdapters = GetLabelsSourceAdapters().Where(x => x.IsEnabled).ToList();

			// If no adapter is enabled, all adapters are used so that the axis still gets labels.
			if (!dataAdapters.Any())
				dataAdapters = GetLabelsSourceAdapters().ToList();

			// Earlier adapter and collection subscriptions are released first, so repeated
			// rebuilds do not stack handlers.
			if (_labelsSubscriptions.Any())
			{
				_labelsSubscriptions.ForEach(l => l.Dispose());
				_labelsSubscriptions.Clear();
			}
			_labelsSubscriptions.AddRange(dataAdapters.Select(x => 
				x.WhenPropertyChanged(_ => _.IsEnabled, (a) => RefillLabelsFromSource())));
			var map = GetLabelsContainingCells(dataAdapters, excludeNaNs);
			if (map.Keys.Any())
			{
				using (labelSouceCollection.BulkUpdate())
				{
					var start = map.Keys.Min();
					var end = map.Keys.Max();
					var firstAdapter = map.Values.FirstOrDefault(x => x.Adapter != null)?.Adapter;
					// Label positions run from the smallest key to the largest. The offset comes
					// from the largest cell, e.g. key 10 with SourceDataIndex 12 gives delta 2, so
					// position 5 asks the first adapter for index 7. Position 0 instead uses the
					// stored cell's own formatted label.
					var delta = map[end].SourceDataIndex - end;
					var seriesData = Enumerable.Range(start, end - start + 1).Select(x =>
						new LabelPosition(firstAdapter, a => x != 0 ? firstAdapter?.GetFormattedLabel(x + delta) ?? string.Empty : map[0].FormattedLabel, _ => x));

					labelSouceCollection.AddRange(seriesData.ToList());
					// Each distinct adapter's Values triggers a refill when it changes. The
					// matching unhook is kept in _labelsSubscriptions so the next rebuild or
					// UnlinkFromSources removes it.
					var notifyCollections = map.Values.Select(x => x.Adapter).Distinct().ToList();
					notifyCollections.ForEach(x => x.Values.CollectionChanged += ValuesOnCollectionChanged);
					_labelsSubscriptions.Add(Classes.Disposable.Create(()=> notifyCollections.ForEach(x => x.Values.CollectionChanged -= ValuesOnCollectionChanged), _syncLabels));
				}
			}
			return labelSouceCollection;
		}

		protected void ForceLabelsRecalculation(bool excludeNaNs = false)
		{
			var labels = GetLabels(excludeNaNs);

			// On the first call the collection is assigned, and adapter IsEnabled and
			// MappedToColumn changes, plus every DataChanged, request rebuilds with the same
			// excludeNaNs flag. These hooks live in Anchors until disposal. Later calls refill the
			// existing collection inside a bulk update, so bound views keep the same instance.
			if (LabelsSource == null)
			{
				_labelsExcludeNaNs = excludeNaNs;
				LabelsSource = labels;
				GetLabelsSourceAdapters().ToList().ForEach(
					adapter =>
					{
						Anchors.Add(adapter.WhenPropertyChanged(
							a => a.IsEnabled, _ => RequestLabelsUpdates(excludeNaNs)));
						Anchors.Add(adapter.WhenPropertyChanged(
							a => a.MappedToColumn, _ => RequestLabelsUpdates(excludeNaNs)));
					}
					);
				Anchors.Add(DataChanged.Subscribe(_=> RequestLabelsUpdates(excludeNaNs)));
			}
			else
			{
				using (LabelsSource.BulkUpdate())
				{
					LabelsSource.Clear();
					LabelsSource.AddRange(labels);
				}
			}
			OnPropertyChanged(nameof(LabelsSource));
		}

		private static Dictionary<int, ICellData> GetLabelsContainingCells(List<IDataAdapter> dataAdapters, bool excludeNaNs)
		{
			var map = new Dictionary<int, ICellData>();
			// Only existing cells are taken, and NaN cells are skipped when excludeNaNs is set.
			// Adapters are walked in list order, so for a shared index the earliest adapter's cell
			// wins.
			dataAdapters.ForEach(adapter => adapter.Values.Where(x => x.IsExists).Where(x => (excludeNaNs && !x.IsNaN) || !excludeNaNs).ForEach(dataCell =>
			{
				if (map.ContainsKey(dataCell.Index)) return;
				map[dataCell.Index] = dataCell;
			}));
			return map;
		}

		private void ValuesOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			// Any change to a hooked adapter's values triggers a label refill.
			RefillLabelsFromSource();
		}
	}
}
