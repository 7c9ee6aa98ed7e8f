/*
 * Saves a credential cache's values, or loads them into a given cache.
 */
namespace Belnevan.Client.Common.Interfaces
{
	public interface ICredentialCacheStorage
	{
		void Save(ICredentialCache cache);
		void Load(ICredentialCache cache);
	}
}
