// Stand-in for the HTTP compression client library (not served): a message handler that
// decompresses replies whose Content-Encoding one of its compressors knows.
using System.IO;
using System.Linq;
using System.Net.Http.Extensions.Compression.Core.Interfaces;
using System.Threading;
using System.Threading.Tasks;

namespace System.Net.Http.Extensions.Compression.Client
{
	public class ClientCompressionHandler : DelegatingHandler
	{
		private readonly ICompressor[] _compressors;

		public ClientCompressionHandler(HttpMessageHandler innerHandler, params ICompressor[] compressors)
			: base(innerHandler)
		{
			_compressors = compressors ?? new ICompressor[0];
		}

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			var response = await base.SendAsync(request, cancellationToken);
			var content = response.Content;
			var encoding = content?.Headers.ContentEncoding.LastOrDefault();
			var compressor = encoding == null ? null
				: _compressors.FirstOrDefault(c => string.Equals(c.EncodingType, encoding, StringComparison.OrdinalIgnoreCase));
			if (compressor == null)
				return response;

			var decompressed = new MemoryStream();
			using (var source = compressor.CreateDecompressionStream(await content.ReadAsStreamAsync()))
				await source.CopyToAsync(decompressed);
			decompressed.Position = 0;

			var replacement = new StreamContent(decompressed);
			foreach (var header in content.Headers)
				if (header.Key != "Content-Encoding" && header.Key != "Content-Length")
					replacement.Headers.TryAddWithoutValidation(header.Key, header.Value);
			response.Content = replacement;
			content.Dispose();
			return response;
		}
	}
}
