using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Solrotec.Data.Net.Tests
{
	/// <summary>An HttpListener on a free 127.0.0.1 port that answers one request at a time.</summary>
	internal sealed class Loopback : IDisposable
	{
		private readonly HttpListener _listener = new HttpListener();

		public string Url { get; }

		public Loopback()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			_listener.Prefixes.Add(Url);
			_listener.Start();
		}

		/// <summary>Answers the next request with the given body and hands back what was asked.</summary>
		public async Task<HttpListenerRequest> Answer(byte[] body = null)
		{
			var ctx = await _listener.GetContextAsync();
			var read = new byte[4096];
			while (await ctx.Request.InputStream.ReadAsync(read, 0, read.Length) > 0) { }
			body = body ?? new byte[0];
			ctx.Response.ContentLength64 = body.Length;
			await ctx.Response.OutputStream.WriteAsync(body, 0, body.Length);
			ctx.Response.Close();
			return ctx.Request;
		}

		public void Dispose() => _listener.Close();
	}
}
