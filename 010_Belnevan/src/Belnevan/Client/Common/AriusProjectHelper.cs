/*
 * Extension methods that pick parts out of a loaded list of stream providers by MIME type: a
 * single project part, or every binary part.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Belnevan.Client.Common
{
    public static class AriusProjectHelper
    {
	    public static IStreamProvider<MemoryStream> GetProjectStream(this IList<IStreamProvider<MemoryStream>> streams)
        {
            // The text/xml fallback lets a legacy plain XML file, which LoadStreams wraps as one
            // text/xml part, still yield a project part; when both kinds exist the Arius type
            // wins.
            var projectStreamProvider = streams.FirstOrDefault(s => s.GetMimeType() == AriusProject.AriusMimeType)
                                        ?? streams.FirstOrDefault(s => s.GetMimeType() == "text/xml");

            if (projectStreamProvider == null)
                throw new System.Exception("The file does contain project data part");

            return projectStreamProvider;
        }

        public static IEnumerable<IStreamProvider<MemoryStream>> GetXEngineStreams(this IList<IStreamProvider<MemoryStream>> streams)
        {
            // Where is lazy, so the MIME filter runs again each time the result is enumerated.
            return streams.Where(p => p.GetMimeType() == "application/octet-stream");
        }
    }
}
