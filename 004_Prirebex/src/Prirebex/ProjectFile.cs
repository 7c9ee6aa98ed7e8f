using System;
using System.Linq;
using System.Xml.Linq;
using Solrotec.ReservePro.ObjectModel;

namespace Prirebex
{
    /// <summary>
    /// One Arius project's XML, with its segments cached by trimmed BSTR name. The Null file has no
    /// map and gives Segment.Null for every name.
    /// </summary>
    internal class ProjectFile : AbstractSegmentCache
    {
        private XElement m_xelement;
        private StochasticMetaTable m_hMetaTable;

        protected ProjectFile()
            : base(false)
        {
        }
        public ProjectFile(XElement xelement, StochasticMetaTable hMetaTable)
            : base(true)
        {
            m_xelement = xelement;
            m_hMetaTable = hMetaTable;
        }

        public static readonly ProjectFile Null = new ProjectFile();

        public unsafe Segment GetSegment(char* segname)
        {
            return this.GetChildValue(segname);
        }

        /// <summary>
        /// The project XML as it stands, with the edits made through its segments: the document
        /// that AriusProjectProxy.WriteFile hands to the data server.
        /// </summary>
        public override string ToString()
        {
            return m_xelement.ToString();
        }

        /// <summary>
        /// Builds the segment from the Segment element of that name. Its layer is the "Layer"
        /// property of the segment's ReservePro_Project data object as a ReservePro layer id;
        /// files that do not store it are Net. An unknown name gives Segment.Null.
        /// </summary>
        protected override Segment CreateChild(object hKey)
        {
            var segname = hKey as string;
            var element = m_xelement.Elements("Segment").FirstOrDefault(e => (string)e.Attribute("Name") == segname);
            if (element == null)
                return Segment.Null;

            var layername = element.Elements("DataObject")
                .Where(e => (string)e.Attribute("eDataObjectType") == "ReservePro_Project")
                .Elements("SimpleProperty")
                .FirstOrDefault(e => (string)e.Attribute("Name") == "Layer");
            Layer layer;
            if (layername == null || !Enum.TryParse(layername.Value, true, out layer))
                layer = Layer.Net;

            return new Segment(new RuntimeDataDictionary(element, m_hMetaTable), m_hMetaTable, (int)layer);
        }
    }
}
