/*
 * Token that identifies an item by its RPID, optionally with a graph type, and round-trips both
 * through XML attributes. Every RPID assignment, whether from the constructor or from XML, goes
 * through ReserveproHelper.GetLayerNeutralId, so Id, equality and the hash all use the normalized
 * value.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Solrotec.ReservePro.ObjectModel;

namespace Belnevan.Client.Common
{
    public class RPToken : Token
    {
        private int _rpid;

        public RPToken()
        {
        }

        public RPToken(int rpid, string name)
        {
            RPID = rpid;
            Name = name;
        }

        public int RPID
        {
            get
            {
                return _rpid;
            }
            set
            {
                _rpid = ReserveproHelper.GetLayerNeutralId(value);
            }
        }

        public string GraphType { get; set; }

        public override int Id
        {
            get
            {
                return RPID;
            }
        }

        protected override IEnumerable<XAttribute> GetAttributes()
        {
            yield return new XAttribute("RPID", RPID);

            // Null or whitespace-only graph types are left out, and others are written trimmed, so
            // " Chart " is stored as "Chart".
            if (!string.IsNullOrWhiteSpace(GraphType))
            {
                yield return new XAttribute("graphType", GraphType.Trim());
            }
        }

        protected override void InitFromElement(XElement element)
        {
            // RPID is required here: a missing attribute or non-integer text throws.
            RPID = int.Parse(element.Attribute("RPID").Value);

            var graphTypeAttribute = element.Attribute("graphType");
            if (graphTypeAttribute != null)
            {
                // An absent graphType attribute leaves GraphType as it was.
                GraphType = graphTypeAttribute.Value;
            }
        }

        protected bool Equals(RPToken other)
        {
            // Null, empty and whitespace-only graph types all match each other, but non-blank
            // values compare exactly, so "Chart" and " Chart" differ until a save and reload trims
            // them.
            return RPID == other.RPID &&
                (GraphType == other.GraphType ||
                    (string.IsNullOrWhiteSpace(GraphType) && string.IsNullOrWhiteSpace(other.GraphType)));
        }

        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            if (ReferenceEquals(this, obj)) { return true; }
            if (obj.GetType() != GetType()) { return false; }
            return Equals((RPToken)obj);
        }

        public override int GetHashCode()
        {
            return RPID;
        }
    }
}
