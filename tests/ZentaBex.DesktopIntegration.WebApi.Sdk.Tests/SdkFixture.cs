using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Belnevan.Client.Common.Interfaces;
using LicenseManager;
using Solrotec.Data.Net;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Tests
{
    /// <summary>
    /// The replacement server (stubs/ZentaBexServer, with its seed.json) on 127.0.0.1 in this
    /// process, and ZentaBexSdk as the program joins it: its ConnectionManager imported by MEF
    /// from 020's catalog, pointed at the server through SiteUrl. The token is given (an external
    /// token, so no interactive sign-in runs); the user key is not, so the client reads it from
    /// GET /currentuser.
    /// </summary>
    public sealed class SdkFixture : IDisposable
    {
        private readonly AggregateCatalog _catalog = new AggregateCatalog(
            new AssemblyCatalog(typeof(ZentaBexSdk).Assembly),
            new AssemblyCatalog(typeof(ServerConnectionManager).Assembly));

        private readonly string _home = Path.Combine(Path.GetTempPath(), "zentabex-sdk-tests-" + Guid.NewGuid().ToString("N"));

        public SdkFixture()
        {
            // The SDK's licence store and 020's SAML token cache are in the user's configuration
            // folder (Utilities.ConfigurationDir): under Mono, one of the tests' own.
            Directory.CreateDirectory(_home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_home, "config"));

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Server = new ZentaBexServer.Server(ZentaBexServer.Store.Load(Path.Combine(Path.GetDirectoryName(typeof(SdkFixture).Assembly.Location), "seed.json")));
            Server.Start(port);
            Sdk = NewSdk("alice-token", null);
        }

        public ZentaBexServer.Server Server { get; }

        public LicenceService Licence { get; } = new LicenceService();

        public IZentaBexSdk Sdk { get; }

        public AggregateCatalog Catalog => _catalog;

        /// <summary>
        /// Each SDK gets the connection manager of its own container, as a connection keeps the
        /// first token and key asked of it.
        /// </summary>
        public IZentaBexSdk NewSdk(string token, string userKey)
        {
            var sdk = new ZentaBexSdk(token, userKey, Licence);
            new CompositionContainer(_catalog).SatisfyImportsOnce(sdk);
            sdk.SiteUrl = Server.BaseUrl;
            return sdk;
        }

        public void Dispose()
        {
            _catalog.Dispose();
            Server.Dispose();
            Directory.Delete(_home, true);
        }

        /// <summary>
        /// The program's licence service holds the certificate the SDK hands it; licensed only
        /// with a certificate.
        /// </summary>
        public class LicenceService : ILicenseService
        {
            public event PropertyChangedEventHandler PropertyChanged;

            public IAriusCertificate Certificate { get; private set; }

            public bool IsDeterministicEnabled => false;

            public bool IsStochasticEnabled => false;

            public bool IsLicensed(string licenseContext) => Certificate?.IsLicensed(licenseContext) == true;

            public string GetValue(string licenseContext) => Certificate?.GetValue(licenseContext);

            public bool HasAnalysisServiceLicense() => Certificate != null;

            public bool HasTodLicense() => Certificate != null;

            public void UpdateCertificate(IAriusCertificate certificate) => Certificate = certificate;

            public void Refresh()
            {
            }
        }
    }
}
