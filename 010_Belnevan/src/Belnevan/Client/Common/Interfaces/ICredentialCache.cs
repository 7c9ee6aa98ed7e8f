/*
 * Settable account, password, server and site values kept as one credential record.
 */
namespace Belnevan.Client.Common.Interfaces
{
	public interface ICredentialCache
	{
		string Account
		{
			get;
			set;
		}

		string Password
		{
			get;
			set;
		}

		string Server
		{
			get;
			set;
		}

		string Site
		{
			get;
			set;
		}
	}
}
