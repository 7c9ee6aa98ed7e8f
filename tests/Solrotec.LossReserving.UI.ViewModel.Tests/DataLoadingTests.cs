/*
 * Tests three data-tab steps without WPF: ProjectController.StoreMeasureMapping writing a data set
 * descriptor into an IDataConfigurationStore, IsAuthorizadToLoadDatafromTod checking a
 * StatDataServer source against an enterprise server loaded from seed.json, and
 * SegmentRefViewModel.SelectAll ticking every profile's splits. The mapping test writes to
 * MemoryStore, a dictionary keyed by source Ref. The permission test fills only the
 * ExternalDataManager fields the check reads and hands it a DataServerLicence whose DataServer
 * value is the StatDataServer address.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Solrotec.Data.Interfaces;
using Solrotec.Data.Net;
using Solrotec.LossReserving.UI.ViewModel.Interactions;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration;
using Xunit;
using ZentaBex.DesktopIntegration.WebApi.Sdk;

namespace Solrotec.LossReserving.UI.ViewModel.Tests
{
    /// <summary>
    /// Getting data into a project from the Data tab: the mapping Map Measures stores, the load's
    /// permission check over stubs/StatDataServer and stubs/ZentaBexServer, and the segment
    /// dialog's Select All.
    /// </summary>
    public sealed class DataLoadingTests
    {
        [Fact]
        public void A_confirmed_mapping_is_stored_as_the_sources_configuration()
        {
            // An empty in-memory store: HasConfig is false until the controller writes to it.
            var store = new MemoryStore();
            var controller = new ProjectController { DataConfigurationStore = store };
            var source = new DataSourceRef { Name = "Claims", Ref = "http://127.0.0.1/api/SourceData/1" };
            var fields = new[] { new DataField { Name = "Paid", Incremental = true }, new DataField { Name = "Incurred", Incremental = true } };
            // Only Paid is mapped, to a catalog item named Paid Loss; Incurred is left unmapped.
            var confirmed = new ConfiguredDataMapping
            {
                Mapping = new Dictionary<string, CatalogItem> { { "Paid", new CatalogItem(101000016, "Paid Loss", Prirebex.Model.DataObjectType.Input) } },
                TreatMissingDataAsZero = true
            };

            Assert.False(store.HasConfig(source));
            controller.StoreMeasureMapping(source, fields, confirmed);

            // What StartLoadingTriangles checks, and the fields it maps to tables by their Target.
            Assert.True(store.HasConfig(source));
            var config = store.Get(source);
            // Each given field becomes a stored DataField in the same order; Target is the mapped
            // catalog item's name, or null when the field has no mapping.
            Assert.Equal(new[] { ("Paid", "Paid Loss"), ("Incurred", (string)null) }, config.DataField.Select(f => (f.Name, f.Target)));
            // The Incremental flag of the source fields is carried into the stored fields.
            Assert.All(config.DataField, f => Assert.True(f.Incremental));
            Assert.True(config.TreatMissingDataAsZero);
        }

        // The licence's DataServer is StatDataServer's address; the check asks it for the fact
        // database named by the tail of the source's Ref (1), and StatDataServer answers with the
        // seeded fact database 10 its sources belong to, as the enterprise server gives it to alice.
        [Fact]
        public async Task Load_permission_of_a_StatDataServer_source_is_the_seeded_one_of_its_fact_database()
        {
            // The enterprise server loads seed.json from the test assembly's folder and listens on
            // a free loopback port.
            var enterprise = new ZentaBexServer.Server(ZentaBexServer.Store.Load(Path.Combine(Path.GetDirectoryName(typeof(DataLoadingTests).Assembly.Location), "seed.json")));
            enterprise.Start(EnterpriseAndLicenceTests.ServerFixture.FreePort());
            using (enterprise)
            using (var stat = new StatDataServer.StatDataServer("alice-token", 0, enterprise.BaseUrl, 10))
            {
                // The data server address is the StatDataServer base URI with api appended; the
                // same string feeds the source manager and the licence's DataServer value.
                var dataServer = stat.BaseUri + "api";
                var csv = Path.GetTempFileName();
                // One row is enough: the check looks at the source's Ref, not its data.
                File.WriteAllText(csv, "AccDate,EvalDate,State,Paid\n2010-03-01,2010-06-01,NY,100\n");
                var sources = new RemoteStatDataSourceManager(new ServerConnectionManager(), "alice-token", "KEY-ALICE").Get(dataServer);
                Assert.True(await sources.CreateAsync(csv, "Claims", new RecordDefinition
                {
                    DateFields = new[] { new PeriodField { Name = "AccDate", PeriodType = DatePeriodUnit.Year } },
                    DevelopmentDate = new PeriodField { Name = "EvalDate", PeriodType = DatePeriodUnit.Month },
                    ClassFields = new[] { new ClassField { Name = "State" } },
                    DataFields = new[] { new DataField { Name = "Paid", Incremental = true } }
                }, new DateTime(2012, 12, 31), null));

                // ExternalDataManager's constructor builds a WPF collection view: only the members
                // the check reads are set.
                var edm = (ExternalDataManager)FormatterServices.GetUninitializedObject(typeof(ExternalDataManager));
                // Reflection sets the two private fields the check reads: the licence service and
                // the selected source.
                typeof(ExternalDataManager).GetField("licenseServer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(edm, new DataServerLicence(dataServer));
                typeof(ExternalDataManager).GetField("_selected", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(edm, (await sources.FetchDataSourcesAsync()).Single());
                // The selected source's Ref ends with the fact-database number 1 that the check
                // sends to the server.
                Assert.EndsWith("/SourceData/1", edm.Selected.Ref);

                // No licence service: the SDK leaves the process-wide certificate alone.
                var sdk = new ZentaBexSdk("alice-token", null, null) { ConnectionManager = new ServerConnectionManager() };
                var controller = new ProjectController { ZentaBexFacade = new ZentaBexFacade { ZentaBexSdk = sdk }, Edm = edm };

                // True when the server grants the seeded permission for fact database 10.
                Assert.True(await controller.IsAuthorizadToLoadDatafromTod());
                File.Delete(csv);
            }
        }

        [Fact]
        public async Task Splits_ticked_by_Select_All_are_the_ones_loaded()
        {
            // Local helper: one State record per argument, in order.
            StringRecordSet States(params string[] states) => new StringRecordSet { FieldNames = new[] { "State" }, Records = states.Select(s => new[] { s }).ToList() };
            // Paid's splits are ready at once; Incurred's come from a Lazy loader, so Select All
            // has to cover splits not yet fetched.
            var eager = new SegmentRef { Name = "Paid", DataRef = "api/SourceData/1/Data", Splits = Task.FromResult(States("NY", "CA")) };
            var lazy = new SegmentRef2 { Name = "Incurred", DataRef = "api/SourceData/2/Data", LazySplits = new Lazy<Task<StringRecordSet>>(() => Task.FromResult(States("TX"))) };
            // The dialog's Queries (DataConnectionViewModel, a WPF dialog view model, does not load
            // under Mono).
            var queries = new SegmentRefViewModel(false);
            await queries.Load(new[] { new ClassField { Name = "State" } }, new ISegmentRef[] { eager, lazy });
            // Nothing is ticked after Load, so there are no requests.
            Assert.Empty(queries.GetSelected());

            // Ticks every split of every profile; the lazy TX shows up below, so its splits are
            // fetched within this awaited call.
            await queries.SelectAll(true);

            var selected = queries.GetSelected().ToDictionary(r => r.QueryRef, r => r.SelectedSplits.Records.Select(k => k.Single()));
            Assert.Equal(new[] { "NY", "CA" }, selected[eager.DataRef]);
            Assert.Equal(new[] { "TX" }, selected[lazy.DataRef]);

            // Unticks them all again, leaving no request.
            await queries.SelectAll(false);
            Assert.Empty(queries.GetSelected());
        }

        /// <summary>
        /// An in-memory IDataConfigurationStore keyed by the source's Ref, so two DataSourceRef
        /// objects with the same Ref share one entry.
        /// </summary>
        private sealed class MemoryStore : IDataConfigurationStore
        {
            private readonly Dictionary<string, DataSetDescriptor> _configs = new Dictionary<string, DataSetDescriptor>();
            /// <summary>
            /// For an unknown source Get returns a new empty descriptor rather than null; HasConfig
            /// is what tells the two apart.
            /// </summary>
            public DataSetDescriptor Get(DataSourceRef source) => _configs.TryGetValue(source.Ref, out var config) ? config : new DataSetDescriptor();
            /// <summary>
            /// Set overwrites any earlier descriptor for the same Ref.
            /// </summary>
            public void Set(DataSourceRef source, DataSetDescriptor config) => _configs[source.Ref] = config;
            public bool HasConfig(DataSourceRef source) => _configs.ContainsKey(source.Ref);
        }

        /// <summary>A licence with the DataImport entry, whose DataServer is the given address.</summary>
        internal sealed class DataServerLicence : ILicenseService
        {
            /// <summary>
            /// The address returned for the DataServer entry.
            /// </summary>
            private readonly string _dataServer;
            public DataServerLicence(string dataServer) => _dataServer = dataServer;
            /// <summary>
            /// Handlers are neither stored nor raised.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
            public bool IsDeterministicEnabled => false;
            public bool IsStochasticEnabled => false;
            /// <summary>
            /// Only DataImport and DataServer are licensed; GetValue gives a value for DataServer
            /// alone and null otherwise.
            /// </summary>
            public bool IsLicensed(string licenseContext) => licenseContext == "DataImport" || licenseContext == "DataServer";
            public string GetValue(string licenseContext) => licenseContext == "DataServer" ? _dataServer : null;
            public bool HasAnalysisServiceLicense() => false;
            /// <summary>
            /// The TOD licence reads as granted, while the analysis, deterministic and stochastic
            /// ones read as absent.
            /// </summary>
            public bool HasTodLicense() => true;
            /// <summary>
            /// Certificate updates and refreshes are ignored, so the answers above never change.
            /// </summary>
            public void UpdateCertificate(global::LicenseManager.IAriusCertificate certificate) { }
            public void Refresh() { }
        }
    }
}
