namespace Solrotec.Data.Net
{
	/// <summary>
	/// Hands out one connection per server address.
	/// </summary>
	public interface IServerConnectionManager
	{
		IAuthenticatedConnection GetConnection(string urlStr, string token = null, string userKey = null);
	}
}
