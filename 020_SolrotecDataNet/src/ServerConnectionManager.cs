/*
 * A single shared MEF export hands out one connection per server URI. The URL string chooses
 * between AD and SAML authentication.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Solrotec.Data.Net
{
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(IServerConnectionManager))]
	public class ServerConnectionManager : IServerConnectionManager
	{
		private const string ClientId = "YOUR_CLIENT_ID";

		private readonly IDictionary<Uri, IAuthenticatedConnection> _connectionCache = new Dictionary<Uri, IAuthenticatedConnection>();

		public IAuthenticatedConnection GetConnection(string urlStr, string token = null, string userKey = null)
		{
			var parts = urlStr.Split(new[] { ';' }, 2);
			var uri = new Uri(parts[0]);

			// The key is the server URI alone, so later calls with another token, user key or
			// provider get the cached connection.
			if (!_connectionCache.TryGetValue(uri, out var conn))
			{
				if (parts.Length == 1)
					conn = new AuthenticatedConnection(ClientId, uri, token, userKey);
				else
					conn = new SamlAuthenticatedConnection(new Uri(parts[1]), uri, userKey);

				_connectionCache[uri] = conn;
			}

			return conn;
		}
	}
}
