/*
 * Contract for an open project file: loading its content as named in-memory streams, saving
 * streams back, closing and disposal.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Belnevan.Client.Common
{
    public interface IAriusProject:IDisposable
    {
        IList<IStreamProvider<MemoryStream>> LoadStreams();
        void Save(IEnumerable<IStreamProvider<Stream>> streams);
        bool IsReadOnly { get; }
        string FilePath { get; }
        void Close();
        bool CheckIfShouldUpdateSalvageAndSubrogationSign();

    }
}
