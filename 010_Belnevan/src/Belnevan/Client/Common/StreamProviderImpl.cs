/*
 * Holds the name, mime type and stream given to the constructor and returns them unchanged; it
 * hands back the same stream instance each time and never disposes it, so the creator keeps
 * ownership.
 */
using System.IO;

namespace Belnevan.Client.Common
{
    // Generic IStreamProvider wrapper holding a named stream together with its mime type.
    public class StreamProviderImpl<T> : IStreamProvider<T> where T : Stream
    {
        private string _name;
        private T _stream;
        private string _mimetype;

        public StreamProviderImpl(string name, string mimetype, T stream)
        {
            _name = name;
            _stream = stream;
            _mimetype = mimetype;
        }

        public string GetName()
        {
            return _name;
        }

        public string GetMimeType()
        {
            return _mimetype;
        }

        public T GetStream()
        {
            return _stream;
        }
    }
}
