/*
 * Tests the project controller's enterprise calls (connect, token expiry, check-out, measure
 * mappers, export lists, batch jobs and batch parameters) against ZentaBexServer instances on
 * loopback ports, and the licence flags that LicenseService and NovusCertificateVM read from the
 * certificate set by NovusCertificateVM.Update. ServerFixture starts one server seeded from
 * seed.json and one facade over an SDK composed by MEF, and the class's tests share both; tests
 * that stop a server start their own. Because the certificate is process-wide, the constructor
 * clears it before each test, and tests that need one install it before connecting or reading
 * licences.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LicenseManager;
using Solrotec.Data.Net;
using Solrotec.LossReserving.UI;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.BatchProcessorParameters;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration;
using Xunit;
using ZentaBex.DesktopIntegration.Dtos;
using ZentaBex.DesktopIntegration.WebApi.Sdk;

namespace Solrotec.LossReserving.UI.ViewModel.Tests
{
    /// <summary>
    /// Area A: the project controller's enterprise jobs through 031's ZentaBexFacade and 008's SDK
    /// against the ZentaBex replacement server (stubs/ZentaBexServer, its seed.json: user alice with
    /// workspaces 1 and 2, projects 1 and 3 in workspace 1, batch jobs), and the licence flags read
    /// from the certificate. One collection, as the certificate in force is process-wide.
    /// </summary>
    [Collection("031a certificate")]
    public sealed class EnterpriseAndLicenceTests : IClassFixture<EnterpriseAndLicenceTests.ServerFixture>
    {
        /// <summary>
        /// seed.json sits next to the test assembly; each server loads it afresh into its own
        /// store.
        /// </summary>
        private static readonly string SeedPath = Path.Combine(Path.GetDirectoryName(typeof(EnterpriseAndLicenceTests).Assembly.Location), "seed.json");

        private readonly ServerFixture _fixture;

        public EnterpriseAndLicenceTests(ServerFixture fixture)
        {
            _fixture = fixture;
            // xUnit builds a new instance per test, so every test starts with no certificate and
            // so no licence, whatever the previous test installed.
            NovusCertificateVM.Update(null);
        }

        /// <summary>
        /// Each controller shares the fixture's facade, signed in as alice-token, and gets a new
        /// LicenseService reading whatever certificate is in force.
        /// </summary>
        private ProjectController NewController() => new ProjectController
        {
            ZentaBexFacade = _fixture.Facade,
            LicenseService = new LicenseService()
        };

        [Fact]
        public async Task Connecting_NeedsTheEnterpriseLicence_ThenListsTheUsersWorkspaces()
        {
            var controller = NewController();
            // With no certificate the connection is refused with UnauthorizedAccessException and
            // the controller stays disconnected.
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => controller.InitializeZentaBexIntegration());
            Assert.False(controller.EnterpriseServerConnected);

            // The certificate grants Enterprise and points DataServer at the fixture server;
            // connecting then lists alice's workspaces 1 and 2 and selects the first.
            NovusCertificateVM.Update(new Certificate(("Enterprise", null), ("DataServer", _fixture.Server.BaseUrl)));
            await controller.InitializeZentaBexIntegration();

            Assert.True(controller.EnterpriseServerConnected);
            Assert.Equal(new[] { 1, 2 }, controller.Workspaces.Select(w => w.WorkspaceId));
            Assert.Equal(1, controller.SelectedWorkspace.WorkspaceId);
        }

        // The server answers 401 to a token it no longer accepts: the controller tells the user
        // and answers true, so the saves stop; a valid sign-in answers false.
        [Fact]
        public async Task TokenExpired_OnA401_TellsTheUser()
        {
            // An SDK holding a token the seeded server rejects, composed like the fixture's and
            // aimed at the same server.
            var sdk = new ZentaBexSdk("expired-token", null, new LicenseService());
            _fixture.Compose(sdk);
            sdk.SiteUrl = _fixture.Server.BaseUrl;
            var controller = NewController();
            controller.ZentaBexFacade = new ZentaBexFacade { ZentaBexSdk = sdk };
            var messages = new List<string>();
            // Collects the text of each error the controller raises to the user.
            controller.ReportErrorRequest.Raised += (s, e) => messages.Add((string)e.Context.Content);

            Assert.True(await controller.IsTokenExpired());
            Assert.Equal(new[] { "Your session with the enterprise server has expired. Please sign in again." }, messages);
            // A controller on the fixture's alice-token facade answers false.
            Assert.False(await NewController().IsTokenExpired());
        }

        // With the server gone, connecting falls back to the workspace list cached by the last
        // connection and reports the server as not connected.
        [Fact]
        public async Task Connecting_WhenTheServerIsGone_UsesTheCachedWorkspaces()
        {
            // A server of its own, since this test stops it; the fixture's server stays up for the
            // rest of the class.
            var server = new ZentaBexServer.Server(ZentaBexServer.Store.Load(SeedPath));
            server.Start(ServerFixture.FreePort());
            var sdk = new ZentaBexSdk("alice-token", null, new LicenseService());
            _fixture.Compose(sdk);
            sdk.SiteUrl = server.BaseUrl;
            NovusCertificateVM.Update(new Certificate(("Enterprise", null), ("DataServer", server.BaseUrl)));
            var facade = new ZentaBexFacade { ZentaBexSdk = sdk };
            // A first, online connection fills the workspace cache; then the server is stopped.
            await new ProjectController { ZentaBexFacade = facade, LicenseService = new LicenseService() }.InitializeZentaBexIntegration();
            server.Dispose();

            var controller = new ProjectController { ZentaBexFacade = facade, LicenseService = new LicenseService() };
            // Same facade and site URL: the connection fails and falls back to the cached list of
            // 1 and 2.
            await controller.InitializeZentaBexIntegration();

            Assert.False(controller.EnterpriseServerConnected);
            Assert.Equal(new[] { 1, 2 }, controller.Workspaces.Select(w => w.WorkspaceId));
        }

        // Two sites whose host names differ only after the last dot (here 127.0.0.1 on two ports)
        // keep their own cached workspace lists.
        [Fact]
        public async Task Connecting_WhenTheServerIsGone_UsesTheWorkspacesCachedForThatServer()
        {
            // Two servers from the same seed; the second drops workspace 1, so its list is only 2,
            // which tells the two caches apart.
            var first = new ZentaBexServer.Server(ZentaBexServer.Store.Load(SeedPath));
            first.Start(ServerFixture.FreePort());
            var secondStore = ZentaBexServer.Store.Load(SeedPath);
            secondStore.Workspaces.RemoveAll(w => w.WorkspaceId == 1);
            var second = new ZentaBexServer.Server(secondStore);
            second.Start(ServerFixture.FreePort());

            // Builds a facade over a newly composed alice-token SDK aimed at the given server.
            ZentaBexFacade Facade(ZentaBexServer.Server server)
            {
                var sdk = new ZentaBexSdk("alice-token", null, new LicenseService());
                _fixture.Compose(sdk);
                sdk.SiteUrl = server.BaseUrl;
                return new ZentaBexFacade { ZentaBexSdk = sdk };
            }

            // Points the certificate's DataServer at the facade's site before connecting, so the
            // licence and the facade name the same server.
            async Task<ProjectController> Connect(ZentaBexFacade facade)
            {
                NovusCertificateVM.Update(new Certificate(("Enterprise", null), ("DataServer", facade.ZentaBexSdk.SiteUrl)));
                var controller = new ProjectController { ZentaBexFacade = facade, LicenseService = new LicenseService() };
                await controller.InitializeZentaBexIntegration();
                return controller;
            }

            var firstFacade = Facade(first);
            await Connect(firstFacade);
            // Connecting to the second server after the first must not replace the list cached for
            // the first.
            Assert.Equal(new[] { 2 }, (await Connect(Facade(second))).Workspaces.Select(w => w.WorkspaceId));
            first.Dispose();
            second.Dispose();

            // With both servers gone, the first facade still gets 1 and 2, the list cached for its
            // own URL, not the 2 left by the second connection.
            var offline = await Connect(firstFacade);

            Assert.False(offline.EnterpriseServerConnected);
            Assert.Equal(new[] { 1, 2 }, offline.Workspaces.Select(w => w.WorkspaceId));
        }

        [Fact]
        public async Task CheckOut_ThenUndo_ChangesTheProjectOnTheServer()
        {
            var controller = NewController();

            // Checks out project 3 of workspace 1; the server then shows the checkout flag, and a
            // second controller's checkout of the same project fails.
            Assert.True(await controller.CheckOutProjectFromDatabase(1, 3));
            Assert.True((await _fixture.Facade.GetProjectInfo(1, 3)).CheckoutFlag);
            await Assert.ThrowsAnyAsync<Exception>(() => NewController().CheckOutProjectFromDatabase(1, 3));

            // Undo clears the flag, returning the shared fixture server to its seeded state for
            // later tests.
            Assert.True(await controller.UndoCheckOut(1, 3));
            Assert.False((await _fixture.Facade.GetProjectInfo(1, 3)).CheckoutFlag);
        }

        [Fact]
        public async Task MeasureMapper_IsStoredAndReadBack()
        {
            var controller = NewController();
            // Catalog names mapped to ids, stored with TreatMissingDataAsZero set to true.
            var mapping = new Dictionary<string, int> { { "Paid Loss", 1000 }, { "Incurred Loss", 1001 } };

            var id = await controller.CreateNewMeasureMapperInDb(1, "Loss map", "paid and incurred", mapping, true);
            var stored = await controller.GetMeasureMapperFromDb(1, id);
            Assert.Equal(mapping, controller.GetMappingFromMapper(stored));
            Assert.True(controller.GetTreatMissingDataAsZeroFromMapper(stored));

            // Updating keeps the id and replaces the mapping with its first pair and the flag with
            // false; the mapper is then found by name in workspace 1's list.
            Assert.Equal(id, await controller.UpdateMeasureMapperInDb(1, id, "Loss map", "paid only", mapping.Take(1), false));
            stored = (await controller.GetMeasureMappersFromDb(1)).Single(m => m.Name == "Loss map");
            Assert.Equal(new[] { "Paid Loss" }, controller.GetMappingFromMapper(stored).Keys);
            Assert.False(controller.GetTreatMissingDataAsZeroFromMapper(stored));
        }

        [Fact]
        public async Task ExportList_IsSavedAndLoadedUnderTheTypeNameTheProgramSends()
        {
            var controller = NewController();
            // The list type is the ExtractTable enum name as a string, the form the program sends
            // and the server filters on.
            var type = ZentaBex.Integration.ViewModels.ExportListType.ExtractTable.ToString();

            var id = await controller.CreateExportedList(2, new NewExportListDTO { ListName = "Extract", ListType = type, ListData = "a" });
            // The update names the list by name and type, not by id; reading the lists of that
            // type then gives one list with the created id and the new data.
            Assert.True(await controller.UpdateExportedListData(2, new UpdateExportListDataDTO { ListName = "Extract", ListType = type, ListData = "b" }));
            var list = Assert.Single(await controller.GetExportedLists(2, type));
            Assert.Equal((id, "b"), (list.ExportListId, list.ListData));
        }

        [Theory]
        [InlineData("6f1c7e9a-0b4d-4c5e-9a51-2d3e4f5a6b7c", true)]
        [InlineData("0d2b4c6e-8f10-4a3b-9c5d-7e8f9a0b1c2d", false)]
        public async Task BatchJob_CancellationIsReadFromTheServer(string jobId, bool cancelled)
        {
            // Both job ids come from the seed; the answer is the cancellation state the server
            // holds for each.
            Assert.Equal(cancelled, await NewController().IsBatchJobCancelled(1, Guid.Parse(jobId)));
        }

        [Fact]
        public void BatchMode_AcceptsTheControllersConfirmations()
        {
            var controller = NewController();
            // Outside batch mode nothing answers the confirmation, so it stays unconfirmed.
            var before = new Prism.Interactivity.InteractionRequest.Confirmation();
            controller.CompressRowsConfirmationRequest.Raise(before);
            Assert.False(before.Confirmed);

            // In batch mode the controller confirms compress-rows requests itself.
            controller.IsRunningBatch = true;
            var during = new Prism.Interactivity.InteractionRequest.Confirmation();
            controller.CompressRowsConfirmationRequest.Raise(during);
            Assert.True(during.Confirmed);
        }

        /// <summary>
        /// Commands 13 and 14 read a parameter named segments, with the name matched in either
        /// case: All gives true, selected gives false, and another value or another parameter name
        /// throws ArgumentException.
        /// </summary>
        [Theory]
        [InlineData(13, "segments", "All", true)]
        [InlineData(14, "Segments", "selected", false)]
        [InlineData(13, "segments", "some", null)]
        [InlineData(14, "other", "all", null)]
        public void BatchSegmentSelection_AcceptsAllOrSelected(int command, string name, string value, bool? expected)
        {
            var controller = NewController();
            var parameters = new List<BatchScriptParameterDTO> { new BatchScriptParameterDTO { Name = name, Value = value } };

            // A null expectation marks an input that must be rejected.
            if (expected == null)
            {
                Assert.Throws<ArgumentException>(() => controller.PrepareBatchScriptCommandParameters(command, parameters));
                return;
            }

            controller.PrepareBatchScriptCommandParameters(command, parameters);
            Assert.Equal(expected, controller.BatchScriptParameter);
        }

        [Fact]
        public void BatchLoadFromTod_NeedsADate_AndReadsTheMapperId()
        {
            var controller = NewController();
            // Command 2 throws a plain Exception, not a subtype, when the TOD date does not parse.
            Assert.Throws<Exception>(() => controller.PrepareBatchScriptCommandParameters(2,
                new List<BatchScriptParameterDTO> { new BatchScriptParameterDTO { Name = "TOD date", Value = "not a date" } }));

            // The mapper id arrives as the string 7 under the Measure Mapper name entry and is
            // read as the int 7; the last-diagonal flag is passed as a bool.
            controller.PrepareBatchScriptCommandParameters(2, new List<BatchScriptParameterDTO>
            {
                new BatchScriptParameterDTO { Name = "TOD date", Value = "2024-03-31" },
                new BatchScriptParameterDTO { Name = "Measure Mapper name", Value = "7" },
                new BatchScriptParameterDTO { Name = "Load last diagonal only", Value = true }
            });
            // The parsed values land in a LoadDataFromTodParameters set as the controller's batch
            // parameter.
            var load = Assert.IsType<LoadDataFromTodParameters>(controller.BatchScriptParameter);
            Assert.Equal((new DateTime(2024, 3, 31), 7, true), (load.ValuationDate.Value, load.MeasureMapperId, load.LoadLastDiagonalOnly));
        }

        /// <summary>
        /// Deterministic follows the Deterministic entry; Stochastic is granted by Mack, or by
        /// HayneMLE with OdpBootstrap, but not by GLM alone.
        /// </summary>
        [Theory]
        [InlineData(new[] { "Deterministic" }, true, false)]
        [InlineData(new[] { "Mack" }, false, true)]
        [InlineData(new[] { "HayneMLE", "OdpBootstrap" }, false, true)]
        [InlineData(new[] { "GLM" }, false, false)]
        [InlineData(new string[0], false, false)]
        public void LicenceFlags_ComeFromTheCertificate(string[] licences, bool deterministic, bool stochastic)
        {
            // Each licence goes in with a null parameter.
            NovusCertificateVM.Update(new Certificate(licences.Select(l => (l, (string)null)).ToArray()));
            var service = new LicenseService();

            Assert.Equal(deterministic, service.IsLicensed("Deterministic"));
            Assert.Equal(stochastic, service.IsLicensed("Stochastic"));
            Assert.Equal(licences.Contains("Mack"), NovusCertificateVM.Mack);
            Assert.Equal(licences.Contains("GLM"), NovusCertificateVM.GLM);
            // Enterprise is absent from every case, and DataServer has no value.
            Assert.False(service.IsLicensed("Enterprise"));
            Assert.Null(service.GetValue("DataServer"));
        }

        [Fact]
        public void NoCertificate_LicensesNothing()
        {
            // Relies on the constructor's Update(null): every model flag and the stochastic,
            // data-import and TOD licences read false.
            var service = new LicenseService();
            Assert.False(NovusCertificateVM.Deterministic || NovusCertificateVM.HayneMLE || NovusCertificateVM.Mack || NovusCertificateVM.OdpBootstrap || NovusCertificateVM.GLM);
            Assert.False(service.IsLicensed("Stochastic") || service.IsLicensed("DataImport") || service.HasTodLicense());
        }

        /// <summary>
        /// A certificate holding the named licences, each with its parameter.
        /// </summary>
        private sealed class Certificate : IAriusCertificate
        {
            /// <summary>
            /// Licence name to parameter; duplicate names would make ToDictionary throw.
            /// </summary>
            private readonly Dictionary<string, string> _licences;

            public Certificate(params (string Name, string Parameter)[] licences)
            {
                _licences = licences.ToDictionary(l => l.Name, l => l.Parameter);
            }

            public string Email => "user@example.com";
            /// <summary>
            /// Valid, unexpired and thirty days from expiry, so only the licence entries decide the
            /// flags.
            /// </summary>
            public DateTime Expiration => DateTime.Now.AddDays(30);
            public int GracePeriod => 0;
            public bool IsValid() => true;
            public void Validate() { }
            public bool IsLicensed(string context) => _licences.ContainsKey(context);
            /// <summary>
            /// An absent licence gives null; a present one gives its parameter, which may itself be
            /// null.
            /// </summary>
            public string GetValue(string context) => IsLicensed(context) ? _licences[context] : null;
            public bool IsExpired() => false;
            public int GraceLeft() => 0;
        }

        /// <summary>
        /// The replacement server on 127.0.0.1 and the facade the program uses, over an SDK whose
        /// connection manager MEF imports from 020, as the program's catalog gives it.
        /// </summary>
        public sealed class ServerFixture : IDisposable
        {
            /// <summary>
            /// MEF catalog over the SDK's assembly and ServerConnectionManager's assembly, from
            /// which each SDK's imports are filled.
            /// </summary>
            private readonly AggregateCatalog _catalog = new AggregateCatalog(
                new AssemblyCatalog(typeof(ZentaBexSdk).Assembly),
                new AssemblyCatalog(typeof(ServerConnectionManager).Assembly));

            /// <summary>
            /// A unique temp folder per fixture, removed with its contents in Dispose.
            /// </summary>
            private readonly string _home = Path.Combine(Path.GetTempPath(), "viewmodel-tests-" + Guid.NewGuid().ToString("N"));

            public ServerFixture()
            {
                Directory.CreateDirectory(_home);
                // Points XDG_CONFIG_HOME at a folder inside it, so per-user configuration read
                // through that variable starts empty for this run.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_home, "config"));

                Server = new ZentaBexServer.Server(ZentaBexServer.Store.Load(SeedPath));
                // The shared server listens on a free loopback port; its BaseUrl is where the SDK
                // and the certificates point.
                Server.Start(FreePort());

                // The fixture's SDK is composed first, then aimed at the server through SiteUrl.
                var sdk = new ZentaBexSdk("alice-token", null, new LicenseService());
                Compose(sdk);
                sdk.SiteUrl = Server.BaseUrl;
                Facade = new ZentaBexFacade { ZentaBexSdk = sdk };
            }

            /// <summary>
            /// Asks the OS for a free port by binding port 0 on loopback, reads the assigned port
            /// and releases it for a server to take.
            /// </summary>
            public static int FreePort()
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                return port;
            }

            /// <summary>
            /// A new container per call fills the SDK's MEF imports once from the shared catalog;
            /// the container itself is not kept.
            /// </summary>
            public void Compose(ZentaBexSdk sdk) => new CompositionContainer(_catalog).SatisfyImportsOnce(sdk);

            public ZentaBexServer.Server Server { get; }

            public ZentaBexFacade Facade { get; }

            /// <summary>
            /// Runs after the class's last test.
            /// </summary>
            public void Dispose()
            {
                _catalog.Dispose();
                Server.Dispose();
                Directory.Delete(_home, true);
            }
        }
    }
}
