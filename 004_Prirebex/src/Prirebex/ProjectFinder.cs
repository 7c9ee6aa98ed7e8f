using System;
using System.IO;
using System.IO.Packaging;
using System.Xml.Linq;

namespace Prirebex
{
    internal partial class ProjectFinder
    {
        private StochasticMetaTable m_hMetaTable;

        /// <summary>
        /// Opens the project package (.APJ) read-only and loads its XML part, Novus.xml. The meta
        /// table is read once, from StochasticMetaData.txt beside this assembly (where it was
        /// loaded from, also when shadow-copied). An empty name gives ProjectFile.Null.
        /// </summary>
        protected override unsafe ProjectFile CreateChild(object hKey)
        {
            var filename = hKey as string;
            if (string.IsNullOrEmpty(filename))
                return ProjectFile.Null;

            if (m_hMetaTable == null)
                m_hMetaTable = StochasticMetaTable.Load(Path.Combine(Path.GetDirectoryName(new Uri(typeof(ProjectFinder).Assembly.CodeBase).LocalPath), "StochasticMetaData.txt"));

            ManagedPackage package = null;
            fixed (char* name = filename)
            {
                Module1.OpenPackageWithRetry(ref package, name, FileMode.Open, FileAccess.Read);
            }
            using (package)
            {
                var part = package.Package.GetPart(PackUriHelper.CreatePartUri(new Uri("Novus.xml", UriKind.Relative)));
                using (var stream = part.GetStream())
                {
                    return new ProjectFile(XDocument.Load(stream).Root, m_hMetaTable);
                }
            }
        }
    }
}
