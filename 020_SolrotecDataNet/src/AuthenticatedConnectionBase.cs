using System;
using System.Net.Http;
using System.Net.Http.Extensions.Compression.Client;
using System.Net.Http.Extensions.Compression.Core.Compressors;
using System.Net.Http.Extensions.Compression.Core.Interfaces;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Belnevan.Client.Common;

namespace Solrotec.Data.Net
{
	/// <summary>
	/// Base implementation for handling authentication with server.
	/// </summary>
	internal abstract class AuthenticatedConnectionBase
	{
		private Uri _serverUri;

		private Lazy<HttpClient> _client;

		private string _externalToken;

		private string _userKey;

		protected Task<string> _accessToken;

		private bool _isConnected;

		private string _userAgent;


		public Uri Host => _serverUri;

		/// <summary>
		/// Gets the HttpClient that behind the scenes adds the authentication header for the connection
		/// </summary>
		/// <value>The client.</value>
		public HttpClient Client => _client.Value;

		protected AuthenticatedConnectionBase(Uri serverUri, string token = null, string userKey = null)
		{
			_serverUri = serverUri;
			_externalToken = token;
			_userKey = userKey;
			// Deferred so no token is requested until the client is first used.
			_client = new Lazy<HttpClient>(CreateClient);
			_userAgent = Belnevan.Client.Common.Version.GetUserAgent();
		}

		/// <summary>
		/// Gets a value indicating whether is successfully connected to the server.
		/// </summary>
		/// <returns><c>true</c>, if connected, <c>false</c> otherwise.</returns>
		public bool IsConnected()
		{
			return _isConnected;
		}

		protected void SetConnected(bool value)
		{
			_isConnected = value;
		}

		/// <summary>
		/// Create a new HttpClient
		/// </summary>
		/// <returns>A new client</returns>
		protected HttpClient CreateClient()
		{
			var useExternalToken = !string.IsNullOrWhiteSpace(_externalToken);
			// The token task starts when the client is built, so sign-in begins on first access to
			// Client. A non-blank external token is used as is and never refreshed.
			_accessToken = useExternalToken ? Task.FromResult(_externalToken) : GetAccessToken();

			var client = HttpClientFactory.Create(
				(HttpMessageHandler)new ClientCompressionHandler(
					new AuthenticatedHttpClientHandler(useExternalToken ? new Func<Task<string>>(() => _accessToken) : GetRefreshedToken),
					new ICompressor[]
					{
						new GZipCompressor(),
						new DeflateCompressor()
					}
				)
			);
			client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
			client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
			client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

			if (!string.IsNullOrWhiteSpace(_userKey))
				client.DefaultRequestHeaders.Add("X-AE-USERKEY", _userKey);

			if (!string.IsNullOrWhiteSpace(_userAgent))
				client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", _userAgent);

			client.BaseAddress = _serverUri;
			// Thirty minutes allows long server calls; the per-call overload in
			// HttpClientExtensions can set a shorter limit.
			client.Timeout = TimeSpan.FromMinutes(30);

			return client;
		}

		protected abstract Task<string> GetAccessToken(bool forceChangeUser = false);

		protected abstract Task<string> GetRefreshedToken();
	}
}
