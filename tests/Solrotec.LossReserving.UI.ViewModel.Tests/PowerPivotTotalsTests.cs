/*
 * Tests that the totals view model ends with the server's grouped totals in Data after a pivot
 * layout change, whether the change comes while the base table is still loading or before any
 * dataset is chosen. NewViewModel builds the ExternalDataManager without its constructor, sets the
 * private fields the view model reads, and installs a service locator that returns it and passes
 * other types to the locator set before. TotalsSource answers profiles and totals at once but
 * holds the base table until the test completes BaseTable, so the tests decide which answer
 * arrives last. Signal and Until turn events and conditions into awaitable tasks, and every wait
 * is bounded so a hang fails instead of blocking.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Belnevan.Client.Common;
using CommonServiceLocator;
using Solrotec.Data.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Utility;
using Syncfusion.PivotAnalysis.Base;
using Xunit;

namespace Solrotec.LossReserving.UI.ViewModel.Tests
{
    /// <summary>
    /// The power-pivot totals window's view model (the window itself is WPF): a layout change
    /// refetches the totals grouped by the pivot's rows, from a statistics data source.
    /// </summary>
    public sealed class PowerPivotTotalsTests
    {
        /// <summary>
        /// One args instance shared by both tests, with OverrideDeferLayoutUpdate set, handed to
        /// NotifySchemaChanged to raise a layout change.
        /// </summary>
        private static readonly PivotSchemaChangedArgs LayoutChange = new PivotSchemaChangedArgs { OverrideDeferLayoutUpdate = true };

        [Fact]
        public async Task A_layout_change_while_the_base_table_loads_ends_with_the_grouped_totals()
        {
            var source = new TotalsSource();
            var vm = NewViewModel(source);
            // loaded completes on the first DataLoaded; changed on the first PivotSchemaChanged
            // after this subscription, the lambda adapting the engine's handler type to
            // EventHandler.
            var loaded = Signal(h => vm.DataLoaded += h);
            var changed = Signal(h => vm.PivotEngine.PivotSchemaChanged += (s, e) => h(s, e));

            vm.SelectedDataset = vm.Datasets[0];
            // Dimensions appear while BaseTable is still incomplete, so the layout change below
            // arrives mid-load.
            await Until(() => vm.Dimensions != null);
            // State is the only field the profile offers.
            vm.PivotEngine.PivotRows.Add(new PivotItem { FieldMappingName = "State" });
            vm.PivotEngine.NotifySchemaChanged(LayoutChange);
            // The server answers the totals at once and the base table only later.
            await Task.WhenAny(source.TotalsAsked.Task, Task.Delay(1000));
            // The base table is released only after the totals were asked for, or after one
            // second, so it arrives last.
            source.BaseTable.SetResult(new DataTable("base"));

            // WhenAny with a ten-second delay bounds the wait; a hang then fails the next
            // assertion.
            await Task.WhenAny(Task.WhenAll(loaded, changed), Task.Delay(10000));
            Assert.True(loaded.IsCompleted && changed.IsCompleted);
            // Data must be the grouped totals, not the late base table.
            Assert.Equal("totals", vm.Data.TableName);
        }

        [Fact]
        public async Task A_layout_change_before_a_dataset_is_chosen_leaves_later_changes_working()
        {
            var source = new TotalsSource();
            var vm = NewViewModel(source);
            // A change with no dataset chosen must not leave the view model unable to handle the
            // next one.
            vm.PivotEngine.NotifySchemaChanged(LayoutChange);

            vm.SelectedDataset = vm.Datasets[0];
            source.BaseTable.SetResult(new DataTable("base"));
            await Until(() => vm.Data != null && vm.Dimensions != null);
            // Subscribed only now, so the early change cannot complete this signal.
            var changed = Signal(h => vm.PivotEngine.PivotSchemaChanged += (s, e) => h(s, e));
            vm.PivotEngine.PivotRows.Add(new PivotItem { FieldMappingName = "State" });
            vm.PivotEngine.NotifySchemaChanged(LayoutChange);

            await Task.WhenAny(changed, Task.Delay(10000));
            Assert.True(changed.IsCompleted);
            Assert.Equal("totals", vm.Data.TableName);
        }

        /// <summary>
        /// The view model takes the data manager from the service locator when it is made; the
        /// manager's constructor builds a WPF collection view, so only the members the window reads
        /// are set. Other services still come from the locator set before, as other tests set it.
        /// </summary>
        private static PowerPivotTotalsViewModel NewViewModel(TotalsSource source)
        {
            // Makes the manager without running any constructor, so every field stays at its
            // default until set below.
            var edm = (ExternalDataManager)FormatterServices.GetUninitializedObject(typeof(ExternalDataManager));
            // Writes one private instance field by reflection; GetField returns null for a name
            // that does not exist, and SetValue on it then throws a NullReferenceException.
            void Set(string field, object value) => typeof(ExternalDataManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(edm, value);
            Set("dataSources", new ObservableCollection<DataSourceRef> { new DataSourceRef { Name = "Claims", Ref = "api/SourceData/1" } });
            Set("isConnected", true);
            Set("dataServerId", "stat");
            // The backing field of the DataSourceSelector auto-property, given a selector whose
            // single entry yields the test's source.
            Set("<DataSourceSelector>k__BackingField", new ServiceSelector<IStatDataSourceManager>(new[] { new Lazy<IStatDataSourceManager>(() => source) }, nameof(TotalsSource)));
            // The earlier locator is captured before replacing it; a second call wraps the first
            // Locator, and ExternalDataManager always comes from the newest one.
            var previous = ServiceLocator.IsLocationProviderSet ? ServiceLocator.Current : null;
            ServiceLocator.SetLocatorProvider(() => new Locator(edm, previous));
            return new PowerPivotTotalsViewModel();
        }

        /// <summary>
        /// Turns the first raise of an event into a completed task; TrySetResult ignores later
        /// raises, and RunContinuationsAsynchronously keeps awaiting code from running inside the
        /// raiser.
        /// </summary>
        private static Task Signal(Action<EventHandler> subscribe)
        {
            var raised = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            subscribe((s, e) => raised.TrySetResult(true));
            return raised.Task;
        }

        /// <summary>
        /// Polls every 10 ms up to 1000 times, about ten seconds, then checks once more so a
        /// timeout fails the test.
        /// </summary>
        private static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 1000 && !condition(); i++)
                await Task.Delay(10);
            Assert.True(condition());
        }

        private sealed class Locator : ServiceLocatorImplBase
        {
            private readonly ExternalDataManager _edm;
            private readonly IServiceLocator _previous;
            public Locator(ExternalDataManager edm, IServiceLocator previous) { _edm = edm; _previous = previous; }
            protected override object DoGetInstance(Type serviceType, string key) => serviceType == typeof(ExternalDataManager) ? _edm : _previous.GetInstance(serviceType, key);
            /// <summary>
            /// Gives a one-element sequence of what DoGetInstance returns, not every registered
            /// instance.
            /// </summary>
            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => new[] { DoGetInstance(serviceType, null) };
        }

        /// <summary>
        /// The statistics server's answers for one dataset with a State field: the base table when
        /// the test releases it, the grouped totals at once.
        /// </summary>
        private sealed class TotalsSource : IStatDataSourceManager, IStatDataSource
        {
            /// <summary>
            /// Completed by the test; with default options SetResult may run the view model's
            /// continuation on the test's own thread.
            /// </summary>
            public readonly TaskCompletionSource<DataTable> BaseTable = new TaskCompletionSource<DataTable>();
            public readonly TaskCompletionSource<bool> TotalsAsked = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            /// <summary>
            /// Answers for any name with itself, acting as both manager and source.
            /// </summary>
            public IStatDataSource Get(string name) => this;
            public Task<DataTable> GetBaseTableForTotals(string datasetName) => BaseTable.Task;
            /// <summary>
            /// One field, State, with two records, NY and CA, returned at once.
            /// </summary>
            public Task<ProfileSet> FetchDataProfiles(string datasetName) => Task.FromResult(new ProfileSet { Fields = new[] { "State" }, Records = new List<string[]> { new[] { "NY" }, new[] { "CA" } } });
            /// <summary>
            /// Filters and groupings are ignored; each call returns a fresh table named totals,
            /// which is all the tests check.
            /// </summary>
            public Task<DataTable> GetTotalsTable(string datasetName, IEnumerable<FieldCondition> filters, IEnumerable<ClassField> groupings)
            {
                TotalsAsked.TrySetResult(true);
                return Task.FromResult(new DataTable("totals"));
            }

            public string Id => "stat";
            public Uri Portal => null;
            /// <summary>
            /// This and each member below throw NotSupportedException, so the tests expect the view
            /// model to call only the ones above.
            /// </summary>
            public Task<bool> CreateAsync(string csvFile, string datasetName, RecordDefinition recordDefinition, DateTime evalDate, IProgress<string> progMon) => throw new NotSupportedException();
            public Task<bool> ImportAsync(string csvFile, string datasetName, RecordDefinition recordDefinition, DateTime evalDate, IProgress<string> progMon) => throw new NotSupportedException();
            public bool Import(string csvFile, string datasetName, RecordDefinition recordDefinition, DateTime evalDate) => throw new NotSupportedException();
            public Task<IList<SegmentListDataObject>> FetchDataAsync(string datasetName, DateTime? asOf, ProjectConfig projectStructure, PartitionSet partitions, IEnumerable<string> measures) => throw new NotSupportedException();
            public Task<SegmentListDataObject> FetchDataAsync(DataRequest req, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<RecordDefinition> FetchDataDescriptorAsync(string datasetName) => throw new NotSupportedException();
            public void Reset() => throw new NotSupportedException();
            public Task<IEnumerable<DataSourceRef>> FetchDataSourcesAsync() => throw new NotSupportedException();
            public Task<IEnumerable<DateTime>> FetchDatesAsync(string dataset) => throw new NotSupportedException();
            public Task<IEnumerable<DataSetInfo>> FetchDataSets(string dataSourceId) => throw new NotSupportedException();
            public Task<IEnumerable<ISegmentRef>> FetchSegmentsAsync(string datasetName, DateTime? asOf = null) => throw new NotSupportedException();
            public Task<FilteredClasses> FetchClasses(string id, FieldCondition[] filter, string[] splitFields) => throw new NotSupportedException();
            public Task<IList<string[]>> FetchSplits(string dataSourceId, FieldCondition[] filterConfig, string[] splitFields) => throw new NotSupportedException();
            public Task<IList<SegmentListDataObject>> FetchDataAsync(DateTime? asOf, ProjectConfig projectStructure, object query, StringRecordSet splits, IEnumerable<string> measures, string limit) => throw new NotSupportedException();
            public Task<IEnumerable<LimitsDto>> FetchLimits(string dbid) => throw new NotSupportedException();
            public Task<IList<string>> FetchInputCellClaimsDataAsync(CellClaimsDataRequest req) => throw new NotSupportedException();
            public Task<bool> HasLimit(string databaseId) => throw new NotSupportedException();
            public Task<bool> LockDataFromDTO() => throw new NotSupportedException();
            public Task<StringRecordSet> FetchPermutationsAsync(DataRequest req, CancellationToken cancellationToken) => throw new NotSupportedException();
        }
    }
}
