/*
 * Exercises the licence manager against a certificate store kept in a temporary directory unique
 * to each test instance, which Dispose deletes. Every call creates a new manager over that one
 * store, so anything a later manager sees, such as an outstanding request or a stored certificate,
 * must have been kept by the store. Certificates are written as XML from data objects. Those for
 * this computer take their computer id from a saved offline request. The server tests use a
 * loopback port found free just before use.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Solrotec.LicenseManager.Interface;
using Xunit;

namespace LicenseManager.Tests
{
    public class LicenseManagerTests : IDisposable
    {
        private const string Email = "user@example.com";
        /// <summary>
        /// xUnit creates a new instance for every test and calls Dispose afterwards, so each test
        /// starts with an empty directory.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "lm-tests-" + Guid.NewGuid().ToString("N"));
        private readonly AppDataCertificateStore _store;

        public LicenseManagerTests()
        {
            _store = new AppDataCertificateStore(_dir);
        }

        public void Dispose()
        {
            if (Directory.Exists(_dir))
                Directory.Delete(_dir, true);
        }

        private LicenseManagerImpl Manager(string server = null)
        {
            // The server may be null; test 340 checks that case. The version set here is what
            // saved requests carry, as test 272 asserts.
            return new LicenseManagerImpl(_store, server) { AriusVersion = "9.1" };
        }

        /// <summary>
        /// The request an offline request file carries, as the licence server would read it.
        /// </summary>
        private LicenseRequest SaveRequest()
        {
            using (var ms = new MemoryStream())
            {
                // Saving a request also marks it outstanding in the store. So every caller of this
                // helper, including CertificateXml for this computer, has that side effect.
                Manager().SaveRequest(LicenseEvidence.FromEmail(Email), ms);
                // Writing leaves the stream at its end, so it is rewound before deserializing.
                ms.Position = 0;
                return (LicenseRequest)LicenseRequest.Serializer.Deserialize(ms);
            }
        }

        /// <summary>
        /// Certificate XML, as anyone could write it, that expired some days ago (negative: expires
        /// in the future) with five days' grace.
        /// </summary>
        private string CertificateXml(int expiredDaysAgo, bool thisComputer, string email)
        {
            // For this computer the id is read back from a saved request, so it matches what the
            // manager itself computes. Otherwise a made-up name and MAC list are used.
            var computer = thisComputer
                ? SaveRequest().ComputerId.FromXml<ComputerIdDataObject>(ComputerIdDataObject.Serializer)
                : new ComputerIdDataObject { Name = "ELSEWHERE", MacAddresses = "0A0B0C0D0E0F" };
            var data = new AriusCertificateDataObject
            {
                EmailAddress = email,
                ComputerId = computer,
                Expiration = DateTime.Now.AddDays(-expiredDaysAgo),
                GracePeriod = 5,
                Licenses = new[] { new LicenseEntry { Name = "Enterprise" } }
            };
            return data.ToXml(AriusCertificateDataObject.Serializer);
        }

        [Fact]
        public void OfflineRequestFileNamesThisComputerAndMarksTheRequestOutstanding()
        {
            // A fresh store has no outstanding request.
            Assert.False(Manager().RequestOutstanding);

            var request = SaveRequest();

            Assert.Equal(Email, request.Email);
            Assert.Equal("9.1", request.AriusVersion);
            Assert.Equal(Environment.MachineName, request.ComputerId.FromXml<ComputerIdDataObject>(ComputerIdDataObject.Serializer).Name);
            // A new manager reports the request, so the flag is read from the store and not from
            // one manager instance.
            Assert.True(Manager().RequestOutstanding);
        }

        [Fact]
        public void ACertificateFileWrittenForThisComputerIsRefusedAndNotStored()
        {
            var file = Path.Combine(_dir, "user.cert");
            Directory.CreateDirectory(_dir);
            // The certificate is valid for thirty more days, names this computer and has the
            // e-mail, so only its being a hand-written file remains as the reason LoadFile refuses
            // it.
            File.WriteAllText(file, CertificateXml(-30, true, Email));

            // /cert and the dialog's "load" both call LoadFile; the dialog runs inside the gate.
            var ex = Assert.Throws<LicenseException>(() => Manager().LoadFile(file));
            Assert.Contains("cannot tell an issued one from one written by hand", ex.Message);
            using (var fs = File.OpenRead(file))
                Assert.Throws<LicenseException>(() => Manager().InstallCertificate(LicenseEvidence.FromEmail(Email), fs));
            string shown = null;
            // GetCertificate hands the manager to the callback. Here the callback records the
            // refusal message, as the dialog shows it, and returns null, so no certificate
            // results.
            Assert.Null(Manager().GetCertificate((lm, old) =>
            {
                try { return lm.LoadFile(file); }
                catch (LicenseException e) { shown = e.Message; return null; }
            }, false));

            // The message seen through GetCertificate is the same one LoadFile gave when called
            // directly.
            Assert.Equal(ex.Message, shown);
            Assert.Null(_store.LoadCertificate());
        }

        [Theory]
        [InlineData(10, true, Email, "expired")]           // past the grace period
        [InlineData(2, false, Email, "another computer")]  // in grace, so the computer is checked
        [InlineData(2, true, "", "no e-mail")]             // this computer, so the e-mail is checked
        public void AStoredCertificateFailingTheChecksIsRefused(int expiredDaysAgo, bool thisComputer, string email, string reason)
        {
            // StoreCertificate over LoadStream puts the certificate in the store without the
            // LoadFile refusal. So each row's failure comes from Validate after loading.
            _store.StoreCertificate(_store.LoadStream(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(CertificateXml(expiredDaysAgo, thisComputer, email)))));

            var ex = Assert.Throws<LicenseException>(() => _store.LoadCertificate().Validate());

            Assert.Contains(reason, ex.Message);
            // When the callback offers nothing, GetCertificate does not fall back on the stored
            // certificate that failed its checks.
            Assert.Null(Manager().GetCertificate((lm, old) => null, false));
        }

        [Fact]
        public void AFileThatIsNoCertificateIsRefused()
        {
            var file = Path.Combine(_dir, "notes.cert");
            Directory.CreateDirectory(_dir);
            File.WriteAllText(file, "not a certificate");

            Assert.Throws<LicenseException>(() => Manager().LoadFile(file));
        }

        [Fact]
        public void TheLicenceServerStandInRefusesAndNothingIsStored()
        {
            var address = new Uri($"http://127.0.0.1:{FreePort()}/LicenseService");
            // The using block disposes the server when it ends.
            using (LicenseServer.RefusingLicenseService.Open(address))
            {
                var ex = Assert.Throws<LicenseException>(() => Manager(address.ToString()).FetchFromServer(LicenseEvidence.FromEmail(Email)));
                Assert.Contains("no certificate", ex.Message);
            }
            // After the refusal, no certificate is available.
            Assert.Null(Manager().GetCertificate((lm, old) => null, false));
        }

        [Fact]
        public void AnUnreachableOrUnsetServerIsACommunicationFailureNeverALicence()
        {
            // Nothing listens on the free port, and a null address fails too. ThrowsAny accepts
            // any exception derived from CommunicationException.
            Assert.ThrowsAny<CommunicationException>(() => Manager($"http://127.0.0.1:{FreePort()}/LicenseService").FetchFromServer(LicenseEvidence.FromEmail(Email)));
            Assert.ThrowsAny<CommunicationException>(() => Manager(null).FetchFromServer(LicenseEvidence.FromEmail(Email)));
            Assert.Null(_store.LoadCertificate());
        }

        [Fact]
        public void AStoredCertificateIsKeptEncryptedCheckedOnLoadAndCanBeForgotten()
        {
            // This certificate is ten days past expiry, beyond its grace, yet it is stored and
            // loaded, and its e-mail can be read back.
            _store.StoreCertificate(_store.LoadStream(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(CertificateXml(10, true, Email)))));
            Assert.Equal(Email, _store.LoadCertificate().Email);
            // No file in the store's directory contains the e-mail as plain text.
            foreach (var file in Directory.GetFiles(_dir))
                Assert.DoesNotContain(Email, File.ReadAllText(file));

            IAriusCertificate offered = null;
            // The assignment both records the offered certificate and returns it from the
            // callback, yet GetCertificate still returns null.
            Assert.Null(Manager().GetCertificate((lm, old) => offered = old, false));
            Assert.Equal(Email, offered.Email);

            Manager().ClearStoredCertificate();
            Assert.Null(_store.LoadCertificate());
        }

        private static int FreePort()
        {
            // Binding port 0 lets the operating system pick a free port. The listener is stopped
            // at once so a test server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
