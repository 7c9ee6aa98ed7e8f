using System;
using System.Net.Http;

namespace Solrotec.Data.Net
{
	/// <summary>
	/// A connection to one server: an HttpClient that adds the bearer token to every request.
	/// </summary>
	public interface IAuthenticatedConnection
	{
		HttpClient Client { get; }

		Uri Host { get; }

		Uri Portal { get; }

		bool IsConnected();
	}
}
