using System;
using System.IO;
using System.Text;

namespace AriusDataServer
{
    // Defines the data protocol for reading and writing strings on our stream
    internal class StreamString
    {
        private readonly Stream ioStream;
        private readonly UTF8Encoding streamEncoding;

        public StreamString(Stream ioStream)
        {
            this.ioStream = ioStream;
            streamEncoding = new UTF8Encoding();
        }

        /// <summary>
        /// Frame is a two-byte big-endian length then that many UTF-8 bytes; returns null at end of
        /// stream or on any read error.
        /// </summary>
        public string ReadString()
        {
            try
            {
                var len = 0;
                int value;
                // High byte first: bytes 0x01, 0x2C give 256 + 44 = 300. A -1 here still
                // multiplies, so the sign check follows.
                len = (value = ioStream.ReadByte()) * 256;
                if (value < 0)
                    return null;
                len += value = ioStream.ReadByte();
                if (value < 0)
                    return null;
                var inBuffer = new byte[len];
                // A single Read may return fewer than len bytes, so reads repeat until the whole
                // frame has arrived; end of stream mid-frame returns null.
                var bytesRead = 0;
                while (bytesRead < len)
                {
                    var n = ioStream.Read(inBuffer, bytesRead, len - bytesRead);
                    if (n <= 0)
                        return null;
                    bytesRead += n;
                }
                return streamEncoding.GetString(inBuffer, 0, bytesRead);
            }
            catch
            {
                return null;
            }
        }

        public int WriteString(string outString)
        {
            var outBuffer = streamEncoding.GetBytes(outString);
            var len = outBuffer.Length;
            // Length is capped at 65535 to fit the two-byte prefix; longer payloads are truncated,
            // possibly mid-character.
            if (len > UInt16.MaxValue)
                len = UInt16.MaxValue;
            ioStream.WriteByte((byte)(len / 256));
            ioStream.WriteByte((byte)(len & 255));
            ioStream.Write(outBuffer, 0, len);
            ioStream.Flush();

            // Reports the untruncated byte count plus the 2-byte prefix, even when fewer bytes
            // were written.
            return outBuffer.Length + 2;
        }
    }
}
