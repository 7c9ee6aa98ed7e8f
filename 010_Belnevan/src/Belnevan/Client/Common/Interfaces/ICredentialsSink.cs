/*
 * Receives a username and password in a single call.
 */
namespace Belnevan.Client.Common.Interfaces
{
	public interface ICredentialsSink
	{
		void SetCredentials(string username, string password);
	}
}
