/*
 * Hands out one remote statistics data source per server name. Each is created on first request
 * from a connection the connection manager supplies, using the stored external token and user key;
 * later requests get the cached instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Solrotec.Data.Interfaces;

namespace Solrotec.Data.Net {
  [Export(typeof(IStatDataSourceManager))]
  public class RemoteStatDataSourceManager : IStatDataSourceManager {
    IDictionary<string, IStatDataSource> instanceCache;
    readonly IServerConnectionManager _connectionManager;
    readonly string _externalToken;
    readonly string _userKey;

    /// <summary>
    /// MEF uses this constructor, so exported instances carry no external token or user key.
    /// </summary>
    [ImportingConstructor]
    public RemoteStatDataSourceManager(IServerConnectionManager connectionManager) 
      :this(connectionManager, null, null) { }

    public RemoteStatDataSourceManager(IServerConnectionManager connectionManager, string externalToken, string userKey) {
      _connectionManager = connectionManager;
      instanceCache = new Dictionary<string, IStatDataSource>();
      _externalToken = externalToken;
      _userKey = userKey;
    }

    public IStatDataSource Get(string name) {
      if (string.IsNullOrEmpty(name))
        throw new ArgumentException("Server name cannot be null or empty", "name");
      IStatDataSource instance;
      // Nothing is ever removed from the cache, so a name keeps its first connection for the
      // manager's lifetime.
      if (!instanceCache.TryGetValue(name, out instance)) {

        instanceCache.Add(
          name,
          instance = new RemoteStatDataSource(_connectionManager.GetConnection(name, _externalToken, _userKey))
        );
      }

      return instance;
    }
}

  /// <summary>
  /// Wraps the underlying failure as the inner exception under a fixed message.
  /// </summary>
  public class NotConnectedException : ApplicationException {
    public NotConnectedException(Exception ex)
      : base("Not connected to Enterprise server", ex) {
    }
  }
}
