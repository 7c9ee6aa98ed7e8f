/*
 * Sends a request that is cancelled after the given timeout, in addition to the client's own
 * Timeout, whichever ends first.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Solrotec.Data.Net
{
	public static class HttpClientExtensions
	{
		public static Task<HttpResponseMessage> SendAsync(this HttpClient client, HttpRequestMessage msg, TimeSpan timeout)
		{
			var cts = new System.Threading.CancellationTokenSource(timeout);
			return client.SendAsync(msg, cts.Token);
		}
	}
}
