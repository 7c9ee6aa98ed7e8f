using System.IO;
using System.Security.Cryptography;
using Microsoft.IdentityModel.Clients.ActiveDirectory;

namespace Solrotec.Data.Net
{
	/// <summary>
	/// ADAL token cache kept in one file, encrypted with DPAPI under the current Windows user, so
	/// other accounts cannot decrypt it.
	/// </summary>
	internal class FileCache : TokenCache
	{
		public FileCache(string filePath)
		{
			CacheFilePath = filePath;
			this.AfterAccess  = AfterAccessNotification;
			this.BeforeAccess = BeforeAccessNotification;
			// A missing file deserialises null, which gives an empty cache.
			lock (FileLock)
				Deserialize(File.Exists(CacheFilePath) ? ProtectedData.Unprotect(File.ReadAllBytes(CacheFilePath), null,
					DataProtectionScope.CurrentUser) : null);
		}

		public string CacheFilePath;
		/// <summary>
		/// Static, so file access is serialised across all instances in this process, but not
		/// across processes.
		/// </summary>
		private static readonly object FileLock = new object();

		public override void Clear()
		{
			base.Clear();
			File.Delete(CacheFilePath);
		}

		// Triggered right before ADAL needs to access the cache.
		// Reload the cache from the persistent store in case it changed since the last access.
		void BeforeAccessNotification(TokenCacheNotificationArgs args)
		{
			lock (FileLock)
				Deserialize(File.Exists(CacheFilePath) ? ProtectedData.Unprotect(File.ReadAllBytes(CacheFilePath), null,
					DataProtectionScope.CurrentUser) : null);
		}

		// Triggered right after ADAL accessed the cache.
		void AfterAccessNotification(TokenCacheNotificationArgs args)
		{
			// The file is rewritten only when ADAL changed the cache, so reads leave it untouched.
			if (HasStateChanged)
				lock (FileLock)
				{
					File.WriteAllBytes(CacheFilePath, ProtectedData.Protect(Serialize(), null, DataProtectionScope.CurrentUser));
					// reset the cache state
					HasStateChanged = false;
				}
		}
	}
}
