using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Belnevan.Client.Common;
using Solrotec.ReservePro.ObjectModel;

namespace UDOCU
{
    /// <summary>
    /// Reads and writes the .apj project files the tool copies between. An .apj is the package the
    /// main program saves: the project XML ("Novus.xml") and one engine project per segment
    /// ("{tag}.bin").
    /// </summary>
    public class ProjectManager
    {
        private const string _XML_PART = "Novus.xml";
        private const string _BINARY_TYPE = "application/octet-stream";
        private const string _BINARY_EXT = ".bin";

        /// <summary>
        /// The engine projects of the file, one per segment, in the order the package holds them.
        /// Each is tagged with its part name; the caller disposes them.
        /// </summary>
        public List<Project> OpenProjectAndReturnProjectList(string path)
        {
            var projects = new List<Project>();
            try
            {
                foreach (var part in this.LoadStreams(path).GetXEngineStreams())
                {
                    projects.Add(Project.LoadFileFromBinary(part.GetName(), part.GetStream().ToArray()));
                }
            }
            catch
            {
                projects.ForEach(p => p.Dispose());
                throw;
            }
            return projects;
        }

        public XDocument OpenProjectAndReturnNovusXml(string path)
        {
            return XDocument.Load(this.LoadStreams(path).GetProjectStream().GetStream());
        }

        /// <summary>
        /// The file can be written, and saving it keeps it loadable as it was: it is not read-only
        /// or held by another program, and it needs no salvage and subrogation sign update, which
        /// only the main program makes when it opens a file saved before that scalar was added
        /// (saving here would stamp the current version and lose that update).
        /// </summary>
        public bool CanUpdate(string path)
        {
            if (!File.Exists(path) || new FileInfo(path).IsReadOnly)
            {
                return false;
            }
            using (var project = AriusProject.Open(path, false))
            {
                if (project.IsReadOnly)
                {
                    return false;
                }
                try
                {
                    project.LoadStreams();
                }
                catch (ProjectFormatException)
                {
                    return false;
                }
                return !project.CheckIfShouldUpdateSalvageAndSubrogationSign();
            }
        }

        /// <summary>
        /// Writes the project XML and every segment's engine project back into the file, as the
        /// main program saves them.
        /// </summary>
        public void SaveProjectList(IList<Project> projects, string path, XDocument novusXml)
        {
            if (!this.CanUpdate(path))
            {
                throw new InvalidOperationException(string.Format("{0} cannot be updated.", path));
            }
            var xml = new MemoryStream();
            novusXml.Save(xml);
            var streams = new List<IStreamProvider<Stream>>
            {
                new StreamProviderImpl<Stream>(_XML_PART, AriusProject.AriusMimeType, xml)
            };
            streams.AddRange(projects.Select(p => new StreamProviderImpl<Stream>(p.Tag + _BINARY_EXT, _BINARY_TYPE, new MemoryStream(p.GetBinary()))));
            using (var project = AriusProject.Open(path, false))
            {
                project.Save(streams);
            }
        }

        private IList<IStreamProvider<MemoryStream>> LoadStreams(string path)
        {
            using (var project = AriusProject.Open(path, true))
            {
                return project.LoadStreams();
            }
        }
    }
}
