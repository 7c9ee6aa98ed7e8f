/*
 * Holds one set of login details (account, password, server and site), loaded from and saved to a
 * storage service resolved through the service locator. Validation first checks that the account
 * and password are non-empty. It then asks a new ServerComm to log in against the remote server,
 * and CredetialsValid reduces the resulting login state to a yes/no answer.
 */
using System;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using CommonServiceLocator;


namespace Belnevan.Client.MIL.ServiceExecutionLayer {
    public sealed class CredentialCache : ICredentialCache {

        private readonly ICredentialCacheStorage _cacheStorage;

        public string Account { get; set; }
        public string Password { get; set; }
        public string Server { get; set; }
        public string Site { get; set; }


        public static CredentialCache Instance {
            get {
                return _instance;
            }
        }
        static readonly CredentialCache _instance = new CredentialCache();

        public CredentialCache() {
            // The service locator must be configured before the first construction, the static
            // Instance included, because loading happens here.
            _cacheStorage = ServiceLocator.Current.GetInstance<ICredentialCacheStorage>();
            _cacheStorage.Load(this);
        }

        /// <summary>
        /// An empty account or password fails without any server contact; any exception is reported
        /// and yields ERROR.
        /// </summary>
        public ServerComm.ServerLoginState CredentialsValidWithState() {
            try {
                if (string.IsNullOrEmpty(this.Account) || string.IsNullOrEmpty(this.Password))
                    return ServerComm.ServerLoginState.FAILED_LOGIN;

                ServerComm sc = new ServerComm();
                if (sc != null)
                    return sc.UserCanAuthenticate(this.Account, this.Password, this.Server, this.Site);
            } catch (Exception UndefinedException) {
                ErrorHandler.Report("CredentialsValid failed", UndefinedException);
            }
            return ServerComm.ServerLoginState.ERROR;
        }

        public bool CredetialsValid() {
            return CredentialsValidWithState() == ServerComm.ServerLoginState.SUCCESSFUL_LOGIN;
        }

        /// <summary>
        /// Blanks the fields in memory only; call Save to persist the change.
        /// </summary>
        public void ClearCredentials() {
            this.Account = "";
            this.Password = "";
            this.Server = "";
            this.Site = "";
        }

        public void Save() {
            _cacheStorage.Save(this);
        }
    }
}
