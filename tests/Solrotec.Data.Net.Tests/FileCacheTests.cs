using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Solrotec.Data.Net.Tests
{
	public class FileCacheTests
	{
		// A token cache state in the library's layout (schema 3, then key and JSON result per entry),
		// as an earlier sign-in would have left it.
		private static byte[] State(params string[] resources)
		{
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write(3);
			w.Write(resources.Length);
			foreach (var r in resources)
			{
				w.Write("https://login.example/" + r + "/:::" + r + ":::client:::0");
				w.Write("{\"Result\":{\"AccessToken\":\"at-" + r + "\",\"AccessTokenType\":\"Bearer\",\"ExpiresOn\":{\"DateTime\":\"\\/Date(4102444800000)\\/\",\"OffsetMinutes\":0}},\"RefreshToken\":\"rt\"}");
			}
			return ms.ToArray();
		}

		[Fact]
		public void FileCache_reads_and_writes_its_protected_file()
		{
			var path = Path.GetTempFileName();
			try
			{
				File.WriteAllBytes(path, ProtectedData.Protect(State("res-a", "res-b"), null, DataProtectionScope.CurrentUser));
				var cache = new FileCache(path);
				var items = cache.ReadItems().ToList();
				Assert.Equal(new[] { "res-a", "res-b" }, items.Select(i => i.Resource).OrderBy(r => r));

				// The library changes the cache; FileCache writes the change back to the file.
				cache.DeleteItem(items.First(i => i.Resource == "res-a"));
				var reread = new FileCache(path).ReadItems().Single();
				Assert.Equal("res-b", reread.Resource);
				Assert.Equal("https://login.example/res-b/", reread.Authority);
				Assert.DoesNotContain("res-b", Encoding.UTF8.GetString(File.ReadAllBytes(path)));

				cache.Clear();
				Assert.False(File.Exists(path));
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
