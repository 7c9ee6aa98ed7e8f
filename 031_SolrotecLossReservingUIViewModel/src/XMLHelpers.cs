/*
 * Text-search and LINQ to XML helpers that pull tagged values out of the XML strings composites
 * are stored in.
 */
using System.Linq;
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public static class XMLHelpers
    {

        /// <summary>
        /// Finds the ElementIndex-th exact "&lt;tag&gt;" by plain text search and returns that
        /// element with its tags, or only its inner text when IsAtomicValue is set; e.g. index 1 of
        /// "&lt;a&gt;1&lt;/a&gt;&lt;a&gt;2&lt;/a&gt;" gives "&lt;a&gt;2&lt;/a&gt;", or "2". A
        /// missing first or end tag returns DefaultValue; a missing later occurrence returns
        /// string.Empty.
        /// </summary>
        public static string FindTagInnerXML(int ElementIndex, string SearchTag, string XML, bool IsAtomicValue = false, string DefaultValue = "" )
        {

            var XMLStartToken = "<" + SearchTag + ">";
            var XMLEndToken = "</" + SearchTag + ">";

            int StartIndex;
            int EndIndex;
            int i;
            int lenStart;


            lenStart = XMLStartToken.Length;


            i = 0;
            StartIndex = XML.IndexOf(XMLStartToken);

            if(StartIndex == -1)
            {
                return DefaultValue;
            }
            
            while (i < ElementIndex)
            {
                StartIndex += lenStart;
                StartIndex = XML.IndexOf(XMLStartToken, StartIndex);
                if (StartIndex == -1)
                    return string.Empty;
                i++;
            }



            EndIndex = XML.IndexOf(XMLEndToken, StartIndex);

            if (EndIndex == -1)
            {
                return DefaultValue;

            }

            var res = XML.Substring(StartIndex, EndIndex + XMLEndToken.Length - StartIndex);

            if (IsAtomicValue)
            {
                res = res.Substring(lenStart, res.Length - (XMLEndToken.Length + lenStart));
            }

            return res;
        }

        public static XElement GetTagWithin(string tagname, string xml)
        {
            // Parses the fragment whole, so malformed XML throws; returns the single direct child
            // of its root named tagname, null if none.
            var el = XDocument.Parse(xml).Root;
            return el.Elements(tagname).SingleOrDefault();
        }



    }

}
