/*
 * Gets a token through the SAML web sign-in and keeps it in a file, so later connections to the
 * same identity provider can reuse it for up to six hours. GetAccessToken tries the cache first
 * unless forceChangeUser is set, and saves each non-blank token it obtains. GetRefreshedToken
 * performs no expiry check and hands back the current token task.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Solrotec.Data.Net.Saml;
using Belnevan.Client.Common;

namespace Solrotec.Data.Net
{
	/// <summary>
	/// Implements a connection to Arius' REST service which using the SAML authentication flow for the connection's
	/// authentication header.
	/// </summary>
	internal class SamlAuthenticatedConnection : AuthenticatedConnectionBase, IAuthenticatedConnection
	{
		private const int FileVersion = 2;

		public Uri Portal { get; }

		public SamlAuthenticatedConnection(Uri samlIdP, Uri url, string userKey = null) : base(url, null, userKey)
		{
			Portal = samlIdP;
		}

		protected override async Task<string> GetAccessToken(bool forceChangeUser = false)
		{
			// Makes the rest, including the synchronous sign-in, run as a continuation after the
			// caller has received the task.
			await Task.Yield();

			try
			{
				var ret = forceChangeUser ? null : LoadCachedToken();
				if (ret == null)
				{
					var sw = new SamlWebHandler();
					sw.Authenticate(Portal);
					SetConnected(true);
					ret = sw.Token;
					if (!string.IsNullOrWhiteSpace(ret))
						SaveToken(ret);
				}

				return ret;
			}
			catch (Exception error)
			{
				// A sign-in failure marks the connection disconnected and surfaces as
				// NotConnectedException.
				SetConnected(false);
				throw new NotConnectedException(error);
			}
		}

		protected override Task<string> GetRefreshedToken()
		{
			return _accessToken;
		}

		static string GetCacheFilePath()
		{
			return Path.Combine(Utilities.ConfigurationDir, "AESamlToken.dat");
		}

		private void SaveToken(string token)
		{
			try
			{
				using (var stream = new BinaryWriter(new FileStream(GetCacheFilePath(), FileMode.Create)))
				{
					// The write order is the file layout and must match the reads in
					// LoadCachedToken; a file with a different FileVersion is ignored.
					stream.Write(FileVersion);
					stream.Write(DateTime.Now.ToBinary());
					stream.Write(Portal.ToString());
					stream.Write(token);
				}
			}
			catch (Exception error)
			{
				ErrorHandler.Log("Unable to save SAML token: ", error, nameof(SaveToken));
			}
		}

		private string LoadCachedToken()
		{
			try
			{
				var name = GetCacheFilePath();
				if (!File.Exists(name))
					return null;

				using (var stream = new BinaryReader(new FileStream(name, FileMode.Open)))
				{
					if (stream.ReadInt32() != FileVersion)
						return null;

					var tm = DateTime.FromBinary(stream.ReadInt64());
					// Example: a token saved at 08:00 local time is ignored from just after 14:00.
					if (DateTime.Now - tm > TimeSpan.FromHours(6))
						return null;

					var p = stream.ReadString();
					// A token saved for a different identity provider is not reused.
					if (Portal.ToString() != p)
						return null;

					return stream.ReadString();
				}
			}
			catch (Exception error)
			{
				ErrorHandler.Log("Invalid cached SAML token: ", error, nameof(LoadCachedToken));
			}

			return null;
		}
	}
}
