using System.IO;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;

namespace Solrotec.Data.Net
{
    /// <summary>
    /// Provides methods for serializing and formatting an object into an 
    /// HTTP content using a particular media type.
    /// </summary>
    /// <typeparam name="T">The type of the object to be written.</typeparam>
    public class ObjectContent<T> : System.Net.Http.ObjectContent<T>
    {
        /// <summary>
        /// While the length is being measured, a nested length request gets the base answer instead
        /// of recursing.
        /// </summary>
        private bool inTryComputeLength;

        private bool loaded;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectContent{T}"/> class. 
        /// </summary>
        /// <param name="value">The object that should be formatted and written.</param>
        /// <param name="formatter">
        /// The <see cref="MediaTypeFormatter"/> with which to do the formatting.
        /// </param>
        public ObjectContent(T value, MediaTypeFormatter formatter)
            : base(value, formatter)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectContent{T}"/> class. 
        /// </summary>
        /// <param name="value">The object that should be formatted and written.</param>
        /// <param name="formatter">The <see cref="MediaTypeFormatter"/> with which to do the formatting.</param>
        /// <param name="mediaType">The media type of the content.</param>
        public ObjectContent(T value, MediaTypeFormatter formatter, string mediaType)
            : base(value, formatter, mediaType)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectContent{T}"/> class. 
        /// </summary>
        /// <param name="value">The object that should be formatted and written.</param>
        /// <param name="formatter">The <see cref="MediaTypeFormatter"/> with which to do the formatting.</param>
        /// <param name="mediaType">The media type of the content.</param>
        public ObjectContent(T value, MediaTypeFormatter formatter, MediaTypeHeaderValue mediaType)
            : base(value, formatter, mediaType)
        {
        }

        /// <summary>
        /// Computes the length of the stream if possible.
        /// </summary>
        /// <param name="length">The computed length of the stream.</param>
        /// <returns><c>true</c> if the length has been computed; otherwise <c>false</c>.</returns>
        protected override bool TryComputeLength(out long length)
        {
            if (this.inTryComputeLength)
            {
                return base.TryComputeLength(out length);
            }

            this.inTryComputeLength = true;
            try
            {
                // The length is found by formatting the whole value into memory. Those bytes are
                // discarded and the value is formatted again when sent, so Content-Length and
                // upload totals are known beforehand.
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // This blocks until the formatter finishes and passes no transport context.
                    this.Formatter.WriteToStreamAsync(this.ObjectType, this.Value, memoryStream, this, null).Wait();
                    memoryStream.Flush();

                    length = memoryStream.Length;
                    return true;
                }
            }
            finally
            {
                // Reset in finally so a failed format does not send later calls straight to the
                // base.
                this.inTryComputeLength = false;
            }
        }
    }
}
