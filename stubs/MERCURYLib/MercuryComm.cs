// Stand-in for MERCURYLib.MercuryComm, the COM client of the retired MERCURY remote compute server
// (sign-in and job service), which can't be had. Only the members 038's ServerComm and ServerLogin
// call. No server is reachable through it: Version() is empty (what its callers read as "server not
// available"), a login is refused, and job calls fail with a clear error.
using System;

namespace MERCURYLib
{
    public class MercuryComm
    {
        private const string NotAvailable = "The MERCURY compute server is not available: this is a stand-in for its COM client.";

        private string _server, _site, _jobDescriptor;
        private bool _usingSsl;

        public void SetDefaultServer(string server) { _server = server; }
        public void SetDefaultSite(string site) { _site = site; }
        public void SetJobDescriptor(string descriptor) { _jobDescriptor = descriptor; }
        public void SetUsingSSL(int usingSsl) { _usingSsl = usingSsl != 0; }

        /// <summary>The server's version; empty, as no server answers.</summary>
        public string Version() { return string.Empty; }

        /// <summary>Refuses every login: status 0 and the reason as the returned text.</summary>
        public string Login(string account, string password, out int status)
        {
            status = 0;
            return NotAvailable;
        }

        /// <summary>Submits no job: status 0 and no token.</summary>
        public string AsyncExecute(string service, string inputXml, out int status)
        {
            status = 0;
            return null;
        }

        public int ProcessHasCompleted(string token, out int status) { throw new NotSupportedException(NotAvailable); }
        public string RetrieveStatus(string token, out int status) { throw new NotSupportedException(NotAvailable); }
        public string RetrieveResults(string token, out int status) { throw new NotSupportedException(NotAvailable); }

        /// <summary>Cancels nothing: status 0.</summary>
        public void CancelExecution(string token, out int status) { status = 0; }
    }
}
