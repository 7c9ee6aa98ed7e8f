/*
 * Token naming a stochastic item by serial path and segment id, written as the SerialPath and
 * SegmentID attributes. A null SegmentID is written as an empty string, and loading requires both
 * attributes.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Belnevan.Client.Common
{
    public class StochasticToken : Token
    {
        public StochasticToken()
        {
        }

        public StochasticToken(string serialPath, string segmentID, string name)
        {
            SerialPath = serialPath;
            SegmentID = segmentID;
            Name = name;
        }

        public string SerialPath { get; private set; }

        public string SegmentID { get; private set; }

        protected override IEnumerable<XAttribute> GetAttributes()
        {
            yield return new XAttribute("SerialPath", SerialPath);
            yield return new XAttribute("SegmentID", SegmentID ?? string.Empty);
        }

        protected override void InitFromElement(XElement element)
        {
            SerialPath = element.Attribute("SerialPath").Value;
            SegmentID = element.Attribute("SegmentID").Value;
        }

        public override int Id
        {
            get
            {
                // Every instance reports the same Id, int.MaxValue, so Id cannot tell two of these
                // tokens apart.
                return int.MaxValue;
            }
        }
    }
}
