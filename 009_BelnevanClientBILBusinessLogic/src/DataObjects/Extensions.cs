using System.Linq.Expressions;
using System.Xml;
using System.Windows;

namespace Belnevan.Client.BIL.BusinessLogic.DataObjects
{
    public static class Extensions
    {
        public static void WriteSimpleItem (this XmlWriter writer, string ItemName, string ItemValue )
        {
            writer.WriteStartElement ( ItemName );
            writer.WriteValue ( ItemValue );                    
            writer.WriteEndElement ();
        }

        /// <summary>
        /// An empty or self-closing element yields an empty Value; the end tag of an empty element
        /// is consumed. Non-empty values consume both the content and the end tag.
        /// </summary>
        public static string ReadSimpleItem ( this XmlReader reader, string ItemName )
        {
            reader.ReadStartElement ( ItemName );

            string Retval = reader.Value;

            if ( !string.IsNullOrEmpty ( Retval ) )
            {
                reader.ReadContentAsString ();
                reader.ReadEndElement ();                                
            }
            else if ( reader.NodeType == XmlNodeType.EndElement && reader.Name == ItemName )
            {
                reader.ReadEndElement ();
            }

            return Retval;
        }

    }
}
