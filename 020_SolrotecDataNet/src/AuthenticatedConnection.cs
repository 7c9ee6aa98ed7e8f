/*
 * Obtains and renews Azure AD bearer tokens for the REST host through ADAL, with all connections
 * sharing one on-disk token cache. GetAccessToken reads the authority and resource from the host's
 * authentication challenge. If that fails for any reason other than cancellation or a network
 * error, it falls back to a fixed graph resource. GetRefreshedToken decodes the current token's
 * JWT expiry and requests a new token once that moment has passed.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Clients.ActiveDirectory;

using System.IdentityModel.Tokens.Jwt;
using Microsoft.IdentityModel.Tokens;
using Belnevan.Client.Common;

namespace Solrotec.Data.Net
{
	/// <summary>
	/// Implements a connection to Arius' REST service which using AD Federation Services for authentication
	/// </summary>
	internal class AuthenticatedConnection : AuthenticatedConnectionBase, IAuthenticatedConnection
	{
		/// <summary>
		/// Static, so every connection reads and writes one cache file; it also supplies the
		/// authority lookups in GetAccessToken and LookupSpecificFromCache.
		/// </summary>
		private static readonly FileCache TokenCache = new FileCache(Path.Combine(Utilities.ConfigurationDir, "AETokenCache.dat"));

		private readonly string _clientId;

		/// <summary>
		/// The portal's expiration of the auth token
		/// </summary>
		private DateTime? _tokenExpiration;

		private Lazy<HttpClient> _clientTask;

		private AuthenticationContext _authContext;

		public Uri Portal => Host;

		public AuthenticatedConnection(string clientId, Uri uri, string token, string userKey = null) : base(uri, token, userKey)
		{
			_clientId = clientId;
		}

		protected override async Task<string> GetRefreshedToken()
		{
			// Null means the expiry of the current token is not yet known; a token with no
			// readable exp becomes DateTime.MinValue, so it is renewed at once.
			if (!_tokenExpiration.HasValue)
			{
				var result = await _accessToken;
				_tokenExpiration = GetExpirationTime(result) ?? DateTime.MinValue;
			}

			// Example: a JWT exp of 12:00 UTC is stored as 11:50, so from 11:50 on a new token is
			// requested.
			if (DateTime.UtcNow > _tokenExpiration)
			{
				_accessToken = GetAccessToken();
				// Cleared so the next call decodes the new token's expiry.
				_tokenExpiration = null;
			}

			return await _accessToken;
		}

		/// <summary>
		/// Gets the expiration time.
		/// </summary>
		/// <returns>The expiration time.</returns>
		/// <param name="token">Token.</param>
		private DateTime? GetExpirationTime(string token)
		{
			if (string.IsNullOrWhiteSpace(token))
				return null;

			var jwt = new JwtSecurityToken(token);
			if (jwt.Payload?.Exp != null)
				return EpochTime.DateTime((long) jwt.Payload.Exp.Value).AddMinutes(-10);

			return null;
		}

		private bool IsRoot(Uri uri)
		{
			var localPath = uri.PathAndQuery;
			return string.IsNullOrWhiteSpace(localPath) || localPath == "/";
		}

		protected override async Task<string> GetAccessToken(bool forceChangeUser = false)
		{
			var uri = Host;

			try
			{
				var redirectUri = "http://redirect.example/Arius";

				var resource = "https://graph.windows.net";
				var authority = TokenCache.ReadItems().FirstOrDefault(i => i.Resource == resource)?.Authority ?? "https://login.windows.net/common";

				try
				{
					// A host with an empty or "/" path is queried at its "currentuser" path
					// instead.
					if (IsRoot(uri))
						uri = new Uri(uri, "currentuser");
					var authParams = await AuthenticationParameters.CreateFromResourceUrlAsync(uri);

					var clientId = _clientId;
					// A resource given as a GUID is also used as the client id, replacing the
					// configured one.
					if (Guid.TryParse(authParams.Resource, out var resourceGuid))
						clientId = resourceGuid.ToString();

					// An authority cached for this resource takes precedence over the one the
					// server reported.
					_authContext = new AuthenticationContext(LookupSpecificFromCache(authParams.Authority, authParams.Resource), TokenCache);
					var ret = await _authContext.AcquireTokenAsync(authParams.Resource, clientId, new Uri(redirectUri),
						new PlatformParameters(forceChangeUser ? PromptBehavior.Always : PromptBehavior.Auto));

					return ret.AccessToken;
				}
				catch (System.Net.Http.HttpRequestException)
				{
					// Rethrown so the outer handler wraps it as NotConnectedException instead of
					// trying the fallback.
					throw;
				}
				catch (AdalException error)
				{
					// A sign-in the user cancelled stops here and does not reach the fallback.
					if (error.ErrorCode == "authentication_canceled")
					{
						throw new NotConnectedException(error);
					}

					ErrorHandler.Log("Cannot login using server-provided data: ", error, nameof(GetAccessToken));
				}
				catch (Exception error)
				{
					ErrorHandler.Log("Cannot login using server-provided data: ", error, nameof(GetAccessToken));
				}

				// Fallback after a logged failure: the graph resource with the configured client
				// id, and the cached or common authority.
				_authContext = new AuthenticationContext(authority, TokenCache);
				var result = await _authContext.AcquireTokenAsync(resource, _clientId,
					new Uri(redirectUri), new PlatformParameters(PromptBehavior.Auto));
				return result.AccessToken;
			}
			catch (System.Net.Http.HttpRequestException error)
			{
				throw new NotConnectedException(error);
			}
			catch (NotConnectedException)
			{
				throw;   
			}
			catch (Exception)
			{
				// ignored
			}

			// Reached only when the fallback fails with an error other than those handled above.
			return string.Empty;
		}

		string LookupSpecificFromCache(string original, string resource)
		{
			foreach (var item in TokenCache.ReadItems())
			{
				if (item.Resource == resource)
					return item.Authority;
			}

			return original;
		}
	}
}
