// Stand-in for the HTTP compression client library (not served): gzip and deflate compressors
// built on System.IO.Compression.
using System.IO;
using System.IO.Compression;
using System.Net.Http.Extensions.Compression.Core.Interfaces;

namespace System.Net.Http.Extensions.Compression.Core.Compressors
{
	public class GZipCompressor : ICompressor
	{
		public string EncodingType => "gzip";

		public Stream CreateDecompressionStream(Stream compressed) => new GZipStream(compressed, CompressionMode.Decompress);
	}

	public class DeflateCompressor : ICompressor
	{
		public string EncodingType => "deflate";

		public Stream CreateDecompressionStream(Stream compressed) => new DeflateStream(compressed, CompressionMode.Decompress);
	}
}
