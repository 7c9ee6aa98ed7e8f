/*
 * Before each request, an HttpClientHandler awaits the token delegate and sets the result as the
 * Bearer Authorization header. An HttpRequestException from either the token fetch or the send is
 * rethrown as NotConnectedException.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Solrotec.Data.Net
{
	internal class AuthenticatedHttpClientHandler : HttpClientHandler
	{
		private readonly Func<Task<string>> _getToken;

		public AuthenticatedHttpClientHandler(Func<Task<string>> getToken)
		{
			_getToken = getToken;
		}

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			try
			{
				var token = await _getToken();
				request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

				return await base.SendAsync(request, cancellationToken);
			}
			catch (HttpRequestException error)
			{
				throw new NotConnectedException(error);
			}
		}
	}
}
