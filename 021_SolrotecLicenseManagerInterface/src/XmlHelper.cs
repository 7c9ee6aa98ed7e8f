using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Solrotec.LicenseManager.Interface
{
    /// <summary>
    /// Provides helpful utility functions for working with XML serialization.
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// Serializes an object to an xml string.
        /// </summary>
        public static string ToXml(this object o, XmlSerializer xs)
        {
            // Writing through a StringWriter makes the XML declaration report UTF-16 encoding.
            StringBuilder sb = new StringBuilder();

            using (StringWriter sw = new StringWriter(sb))
            {
                xs.Serialize(sw, o);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Deserializes an xml string
        /// </summary>
        public static T FromXml<T>(this string strVal, XmlSerializer serializer)
        {
            // Null, empty or whitespace input gives default(T) rather than throwing; malformed XML
            // still throws from Deserialize.
            if (string.IsNullOrWhiteSpace(strVal))
            {
                return default(T);
            }
            using (var reader = new StringReader(strVal))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
