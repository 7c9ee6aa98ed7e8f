// Stand-in for the HTTP compression client library (not served): the compressor contract that
// ClientCompressionHandler uses to undo a Content-Encoding.
using System.IO;

namespace System.Net.Http.Extensions.Compression.Core.Interfaces
{
	public interface ICompressor
	{
		/// <summary>The Content-Encoding token this compressor undoes ("gzip", "deflate").</summary>
		string EncodingType { get; }

		/// <summary>Wraps a compressed stream in one that reads it decompressed.</summary>
		Stream CreateDecompressionStream(Stream compressed);
	}
}
