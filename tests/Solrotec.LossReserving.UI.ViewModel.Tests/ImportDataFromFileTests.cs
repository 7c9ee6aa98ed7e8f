/*
 * Tests the file import view model without a window. One test uploads a three-row CSV to an
 * in-process stat data server and checks that the data manager lists and selects the new source.
 * The other checks how the preview splits fields that hold quoted commas. The upload test builds
 * ExternalDataManager bare and sets its private fields by reflection. It installs a service
 * locator holding that manager, a dialog service that only hands out a disposable spinner, and a
 * project controller, so the import view model's constructor and upload can resolve them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Belnevan.Client.Common;
using CommonServiceLocator;
using Solrotec.Data.Interfaces;
using Solrotec.Data.Net;
using Solrotec.LossReserving.Services;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Utility;
using Xunit;

namespace Solrotec.LossReserving.UI.ViewModel.Tests
{
    /// <summary>
    /// Import Data From File over stubs/StatDataServer, as far as it runs without WPF.
    /// </summary>
    public sealed class ImportDataFromFileTests
    {
        [Fact]
        public async Task A_file_imported_into_an_empty_server_is_the_data_managers_selected_source()
        {
            // In-process server that both the data manager and the upload talk to; the remote
            // manager below sends the same token.
            using (var stat = new StatDataServer.StatDataServer("alice-token"))
            {
                // ExternalDataManager's constructor builds a WPF collection view for the as-of
                // dates: only the members the source list needs are set (the as-of dates' load
                // then stops, logged, after the source is selected).
                var edm = (ExternalDataManager)FormatterServices.GetUninitializedObject(typeof(ExternalDataManager));
                // Local helper that sets one private instance field of the bare manager by name.
                void Set(string field, object value) => typeof(ExternalDataManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(edm, value);
                Set("dataSources", new ObservableCollection<DataSourceRef>());
                Set("licenseServer", new DataLoadingTests.DataServerLicence(stat.BaseUri + "api"));
                // The selector offers a single remote source manager under the name Remote, built
                // lazily with the same token and a key.
                Set("<DataSourceSelector>k__BackingField", new ServiceSelector<IStatDataSourceManager>(new[] { new Lazy<IStatDataSourceManager>(() => new RemoteStatDataSourceManager(new ServerConnectionManager(), "alice-token", "KEY-ALICE")) }, "Remote"));
                // Every service the code under test asks the locator for; any other type throws
                // from the dictionary lookup.
                var services = new Dictionary<Type, object> { { typeof(ExternalDataManager), edm }, { typeof(IDialogService), new NoSpinner() }, { typeof(ProjectController), new ProjectController() } };
                ServiceLocator.SetLocatorProvider(() => new Locator(services));

                // The window's own refresh: connected to the empty server.
                var connected = new TaskCompletionSource<bool>();
                // Subscribed before the view model is built so the connection notice cannot be
                // missed; TrySetResult ignores any later IsConnected change, where SetResult would
                // throw.
                edm.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(ExternalDataManager.IsConnected)) connected.TrySetResult(true); };
                var import = new ImportDataFromFileViewModel();
                // Waiting here means the refresh has finished before the grid is populated and the
                // source list is checked.
                await connected.Task;
                Assert.Empty(edm.DataSources);

                var csv = Path.GetTempFileName();
                // Three data rows over two states, with accident dates in 2010 and 2011.
                File.WriteAllText(csv, "AccDate,EvalDate,State,Paid\n2010-03-01,2010-06-01,NY,100\n2011-02-01,2011-12-01,NY,50\n2010-05-01,2011-08-01,CA,30\n");
                import.PopulateGrid(csv);
                // Types by column index: accident date, evaluation date, class field, data field.
                ColumnTypeEnum[] types = { ColumnTypeEnum.ExposureDate, ColumnTypeEnum.DevelopmentDate, ColumnTypeEnum.ClassField, ColumnTypeEnum.DataField };
                foreach (var column in import.DataColumns)
                    column.ColumnType = types[column.Index];
                import.DataColumns[0].Period = import.DataColumns[0].Periods.Single(p => p.Data == DatePeriodUnit.Year);
                import.DataSourceName = "Claims";
                import.AsOfDate = new DateTime(2012, 12, 31);
                // Checked first so that a failure from an incomplete column setup is reported
                // apart from the upload.
                Assert.True(import.ImportDataCommand.CanExecute());

                // UploadFile is private and returns a Task, so it is invoked by reflection and
                // awaited directly, bypassing the command.
                await (Task)typeof(ImportDataFromFileViewModel).GetMethod("UploadFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(import, null);
                File.Delete(csv);

                // What Map Measures and Refresh Triangles read (ProjectController.DataSourceRef).
                Assert.Equal(new[] { "Claims" }, edm.DataSources.Select(d => d.Name));
                // The new source is the selected one as well as the only one listed.
                Assert.Same(edm.DataSources[0], edm.Selected);
                // The reference ends in the server's SourceData path, numbered 1 for this first
                // upload.
                Assert.EndsWith("/SourceData/1", edm.Selected.Ref);
            }
        }

        [Fact]
        public void A_quoted_field_with_a_comma_stays_in_its_column_in_the_preview()
        {
            // The preview reads only the file, so the data manager the constructor asks for is not needed.
            var import = (ImportDataFromFileViewModel)FormatterServices.GetUninitializedObject(typeof(ImportDataFromFileViewModel));
            var csv = Path.GetTempFileName();
            // One quoted name holding a comma and one quoted number holding a thousands separator.
            File.WriteAllText(csv, "AccDate,EvalDate,Insured,Paid\n2010-03-01,2010-06-01,\"Smith, Inc\",100\n2011-02-01,2011-12-01,Jones,\"1,050\"\n");
            try
            {
                import.PopulateGrid(csv);

                Assert.Equal(new[] { "AccDate", "EvalDate", "Insured", "Paid" }, import.DataColumns.Select(c => c.DisplayName));
                // The quotes stay in the cell text; they affect only where the line is split.
                Assert.Equal(new object[] { "2010-03-01", "2010-06-01", "\"Smith, Inc\"", "100" }, import.DataSource.Rows[0].ItemArray);
                Assert.Equal(new object[] { "2011-02-01", "2011-12-01", "Jones", "\"1,050\"" }, import.DataSource.Rows[1].ItemArray);
            }
            finally
            {
                File.Delete(csv);
            }
        }

        /// <summary>
        /// Minimal locator over a fixed dictionary; both lookups ignore the key.
        /// </summary>
        private sealed class Locator : ServiceLocatorImplBase
        {
            private readonly Dictionary<Type, object> _services;
            public Locator(Dictionary<Type, object> services) { _services = services; }
            protected override object DoGetInstance(Type serviceType, string key) => _services[serviceType];
            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => new[] { _services[serviceType] };
        }

        /// <summary>The spinner the upload starts, without a window.</summary>
        private sealed class NoSpinner : IDialogService
        {
            /// <summary>
            /// A MemoryStream is the disposable handed back, released when the caller's spinner
            /// scope ends; every other member throws, so any dialog or wait call fails the test.
            /// </summary>
            public Task<IDisposable> StartSpinning() => Task.FromResult<IDisposable>(new MemoryStream());
            public Task<IDisposable> StartSpinning(CancellationTokenSource tokenSource) => StartSpinning();
            public bool? ShowDialog(IDialogVM dialogVM) => throw new NotSupportedException();
            public IDisposable WaitDialog() => throw new NotSupportedException();
            public IDisposable ThreadedWaitDialog() => throw new NotSupportedException();
            public MessageBoxResult ShowMessage(string message) => throw new NotSupportedException();
            public void RunWithSpinner(Action action) => throw new NotSupportedException();
            public void RunTaskWithSpinner(Func<Task> action) => throw new NotSupportedException();
            public T RunTaskWithSpinner<T>(Func<Task<T>> action) => throw new NotSupportedException();
        }
    }
}
