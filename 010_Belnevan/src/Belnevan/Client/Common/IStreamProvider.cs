/*
 * Supplies a stream of type T together with its name and MIME type.
 */
using System.IO;

namespace Belnevan.Client.Common
{
    public interface IStreamProvider<T> where T : Stream
    {
        string GetName();
        string GetMimeType();
        T GetStream();
    }
}
