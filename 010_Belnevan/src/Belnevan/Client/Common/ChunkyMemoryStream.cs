/*
 * Implements an in-memory Stream that stores its bytes in a list of fixed-size arrays instead of
 * one contiguous buffer. Setting Position maps it to a chunk index and an offset inside that
 * chunk; Read and Write both go through InternalReadWrite, which moves chunk by chunk and
 * allocates arrays only when first touched. Disposing sets the chunk list to null, after which the
 * Can properties return false and most members throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Belnevan.Client.Common
{
    public class ChunkyMemoryStream : Stream
    {
        /// <summary>
        /// A struct, so after Allocate the changed copy must be written back into the list, as
        /// InternalReadWrite does only when writing.
        /// </summary>
        private struct Chunk
        {
            public byte[] StreamData;

            public bool IsAllocated => StreamData != null;

            public void Allocate(int chunkSize)
            {
                this.StreamData = new byte[chunkSize];
            }
        }

        /// <summary>
        /// chunkSize must be positive, because Position divides by it.
        /// </summary>
        public ChunkyMemoryStream(int chunkSize = 4096)
        {
            this.chunkSize = chunkSize;
        }

        private List<Chunk> chunks = new List<Chunk>();
        private int chunkSize;

        private long streamLength;
        private long streamPosition;

        private int currentChunkIndex;
        private int chunkPosition;

        public override bool CanRead => this.chunks != null;

        public override bool CanSeek => this.chunks != null;

        public override bool CanWrite => this.chunks != null;

        public override void Flush()
        {
        }

        public override long Length
        {
            get
            {
                this.ThrowIfDisposed();
                return this.streamLength;
            }
        }

        public override long Position
        {
            get
            {
                return this.streamPosition;
            }
            set
            {
                this.ThrowIfDisposed();
                // Negative positions clamp to 0. With 4096-byte chunks, position 10000 maps to
                // chunk 2, offset 1808.
                this.streamPosition = Math.Max(value, 0);
                this.currentChunkIndex = (int)(this.streamPosition / this.chunkSize);
                this.chunkPosition = (int)(this.streamPosition % this.chunkSize);
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            this.ThrowIfDisposed();
            this.ValidateReadWriteArguments(buffer, offset, count);

            return this.InternalReadWrite(buffer, offset, count, isReading: true);
        }

        /// <summary>
        /// Seeking past the end is allowed; Length grows only when data is written there.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            this.ThrowIfDisposed();
            switch (origin)
            {
                case SeekOrigin.Begin:
                    this.Position = offset;
                    break;

                case SeekOrigin.Current:
                    this.Position = this.Position + offset;
                    break;

                case SeekOrigin.End:
                    this.Position = this.streamLength + offset;
                    break;
            }

            return this.Position;
        }

        public override void SetLength(long value)
        {
            this.ThrowIfDisposed();

            // Only the recorded length changes; chunks are neither freed nor cleared.
            this.streamLength = value;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            this.ThrowIfDisposed();
            this.ValidateReadWriteArguments(buffer, offset, count);

            this.InternalReadWrite(buffer, offset, count, isReading: false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.chunks = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the number of bytes copied, which for reads stops at Length. Example with
        /// 4096-byte chunks: writing 200 bytes at position 4000 puts 96 bytes into chunk 0 and 104
        /// into chunk 1 at offset 0, and Length becomes 4200.
        /// </summary>
        private int InternalReadWrite(byte[] buffer, int offset, int count, bool isReading)
        {
            int bytesRemaining = count;
            int bytesProcessed = 0;

            while (bytesRemaining > 0)
            {
                // make sure there are chunks to read from
                if (isReading && this.Position > streamLength)
                {
                    break;
                }

                // prepare new chunks for writing
                while (this.currentChunkIndex >= this.chunks.Count)
                {
                    this.chunks.Add(new Chunk());
                }

                Chunk chunk = this.chunks[this.currentChunkIndex];

                // determine the number of bytes to read/write within the current chunk
                int bytesToReadWrite = Math.Min(this.chunkSize - this.chunkPosition, bytesRemaining);
                if (isReading)
                {
                    // For reads the count is also limited by the bytes left before Length, which
                    // is 0 at the end and ends the loop below.
                    bytesToReadWrite = Math.Min(bytesToReadWrite, (int)(this.streamLength - this.Position));
                }

                if (bytesToReadWrite == 0)
                {
                    break;
                }

                // Allocate a new chunk if needed
                if (!chunk.IsAllocated)
                {
                    // When reading a chunk never written, the array is allocated only in the local
                    // copy, so those bytes read as zeros.
                    chunk.Allocate(this.chunkSize);
                }

                bytesRemaining -= bytesToReadWrite;

                if (isReading)
                {
                    Buffer.BlockCopy(chunk.StreamData, this.chunkPosition, buffer, offset, bytesToReadWrite);
                }
                else
                {
                    Buffer.BlockCopy(buffer, offset, chunk.StreamData, this.chunkPosition, bytesToReadWrite);
                }

                // always write back when writing
                if (!isReading)
                {
                    this.chunks[this.currentChunkIndex] = chunk;

                    // Length moves only when a write goes past the previous end.
                    this.streamLength = Math.Max(this.Position + bytesToReadWrite, this.streamLength);
                }

                // Setting Position also recomputes the chunk index and offset for the next pass.
                this.Position = this.Position + bytesToReadWrite;
                offset += bytesToReadWrite;
                bytesProcessed += bytesToReadWrite;
            }

            return bytesProcessed;
        }

        private void ThrowIfDisposed()
        {
            if (this.chunks == null)
            {
                throw new ObjectDisposedException("Object was disposed");
            }
        }

        private void ValidateReadWriteArguments(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer is null.");
            }

            // The sum check runs before the negative check, so negative arguments may be reported
            // as an ArgumentException instead.
            if ((offset + count) > buffer.Length)
            {
                throw new ArgumentException("The sum of offset and count is larger than the buffer length.");
            }

            if ((offset < 0) || (count < 0))
            {
                throw new ArgumentOutOfRangeException("offset or count is negative.");
            }
        }
    }
}
