/*
 * Adapts an IStreamProvider<MemoryStream> into an IStreamProvider<Stream>, taking its name from
 * the wrapped provider and returning a stream that starts as the wrapped one's and can be swapped
 * with SetStream.
 */
using Belnevan.Client.Common;
using System;
using System.IO;

namespace Solrotec.LossReserving.UI.ViewModel
{
    class ImplementIStringProvider : IStreamProvider<Stream>
    {
        IStreamProvider<MemoryStream> _part;
        MemoryStream _stream;

        public ImplementIStringProvider(IStreamProvider<MemoryStream> part)
        {
            _part = part;
            // The stream is fetched once here; later changes in the wrapped provider are not seen
            // unless SetStream is called.
            _stream = _part.GetStream();

            try
            {
               new Guid(_part.GetName());
            }
            catch (Exception)
            {

            }
        }

        public string GetName()
        {
            return _part.GetName();
        }

        /// <summary>
        /// Names that parse as a Guid get the generic binary type; anything else, including names
        /// Guid rejects by throwing, gets AriusProject.AriusMimeType.
        /// </summary>
        public string GetMimeType()
        {
            try
            {
                new Guid(_part.GetName());
                return "application/octet-stream";
            }
            catch (Exception)
            {

                return AriusProject.AriusMimeType;
            }

         
        }

        public void SetStream(MemoryStream stream)
        {
            _stream = stream;
        }

        public IStreamProvider<MemoryStream> GetProvider()
        {
            return _part;
        }

        /// <summary>
        /// Explicit implementation, so the current stream is reachable only through the interface;
        /// it returns whatever SetStream last stored, or the constructor's stream.
        /// </summary>
        Stream IStreamProvider<Stream>.GetStream()
        {
            return _stream;
        }
    }
}
