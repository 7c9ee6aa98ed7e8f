/*
 * Checks that ServerConnectionManager builds authenticated HTTP clients against a local Loopback
 * server, with a token either passed in or cached on disk from a SAML sign-in. A connection string
 * of the form "server;portal" selects the cached-token path. Each test writes the token file it
 * needs and deletes it afterwards, so no test sees another's token.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Belnevan.Client.Common;
using Xunit;

namespace Solrotec.Data.Net.Tests
{
	public class ConnectionTests
	{
		private const string Portal = "http://127.0.0.1:9/portal";

		private static readonly string SamlFile = Path.Combine(Utilities.ConfigurationDir, "AESamlToken.dat");

		// Writes the token file the way SamlAuthenticatedConnection saves it after a portal sign-in.
		private static void WriteSamlToken(string portal, DateTime saved, string token)
		{
			using (var w = new BinaryWriter(new FileStream(SamlFile, FileMode.Create)))
			{
				w.Write(2);
				// The save time is stored with DateTime.ToBinary; the seven-hour case depends on
				// this time to be rejected as too old.
				w.Write(saved.ToBinary());
				// The portal is written in Uri-normalized form, and a token saved for a different
				// portal is not used.
				w.Write(new Uri(portal).ToString());
				w.Write(token);
			}
		}

		[Theory]
		[InlineData(false, "tok")]
		[InlineData(true, "saml-tok")]
		public async Task GetConnection_reaches_the_server_with_token_and_user_key(bool saml, string expectedToken)
		{
			using (var server = new Loopback())
			{
				try
				{
					if (saml)
						WriteSamlToken(Portal, DateTime.Now, "saml-tok");
					var manager = new ServerConnectionManager();
					// In SAML mode no token is passed, so the Bearer header must come from the
					// cached file.
					var conn = manager.GetConnection(saml ? server.Url + ";" + Portal : server.Url, saml ? null : "tok", "KEY");

					// Answer is started before the request so the listener is already waiting for
					// it.
					var seen = server.Answer();
					var response = await conn.Client.GetAsync("api/ping");
					var request = await seen;

					Assert.Equal(HttpStatusCode.OK, response.StatusCode);
					Assert.Equal("/api/ping", request.Url.AbsolutePath);
					Assert.Equal("Bearer " + expectedToken, request.Headers["Authorization"]);
					Assert.Equal("KEY", request.Headers["X-AE-USERKEY"]);
					Assert.StartsWith("AriusDesktop/", request.Headers["User-Agent"]);
					// The first call for a server fixes its connection.
					Assert.Same(conn, manager.GetConnection(server.Url, "other", "OTHER"));
				}
				finally
				{
					File.Delete(SamlFile);
				}
			}
		}

		[Theory]
		[InlineData(null, Portal)]                         // no token file: the portal sign-in is not available
		[InlineData(7, Portal)]                            // older than six hours
		[InlineData(0, "http://127.0.0.1:9/other")]        // saved for another portal
		public async Task Saml_connection_without_a_usable_cached_token_is_not_connected(int? hoursOld, string savedPortal)
		{
			using (var server = new Loopback())
			{
				try
				{
					if (hoursOld.HasValue)
						WriteSamlToken(savedPortal, DateTime.Now.AddHours(-hoursOld.Value), "saml-tok");
					var conn = new ServerConnectionManager().GetConnection(server.Url + ";" + Portal);
					server.Answer();

					// Without a usable cached token, the request throws NotConnectedException and
					// the connection reports itself as not connected.
					await Assert.ThrowsAsync<NotConnectedException>(() => conn.Client.GetAsync("api/ping"));
					Assert.False(conn.IsConnected());
				}
				finally
				{
					File.Delete(SamlFile);
				}
			}
		}
	}
}
