/*
 * Base for tokens that round-trip through XML. ToXML writes a "token" element with Name, the
 * runtime class name as Type, the subclass's attributes, and one child element per parameter.
 * FromXML creates the class named by Type from Token's own assembly and namespace, then sets Name
 * and Parameters from the element. It calls InitFromElement last so the subclass can read the
 * rest. A subclass needs a public parameterless constructor and must live in that namespace to
 * load back.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml.Linq;

namespace Belnevan.Client.Common
{
    public abstract class Token
    {
        public abstract int Id { get; }
        /// <summary>
        /// Only FromXML sets this, so a token built in code has null Parameters and ToXML writes no
        /// child elements for it.
        /// </summary>
        public NameValueCollection Parameters { get; private set; }
        public string Name { get; set; }

        protected Token() { }

        public XElement ToXML()
        {
            XElement element;

            element = new XElement("token");
            element.Add(new XAttribute("Name", this.Name ?? string.Empty));
            element.Add(new XAttribute("Type", this.GetType().Name));

            foreach (XAttribute attribute in this.GetAttributes())
            {
                element.Add(attribute);
            }

            if (this.Parameters != null)
            {
                foreach (string key in this.Parameters.AllKeys)
                {
                    // The key becomes an element name, so it must be a valid XML name; a key
                    // holding several values writes them comma-joined.
                    element.Add(new XElement(key, Parameters[key]));
                }
            }

            return element;
        }
        protected abstract IEnumerable<XAttribute> GetAttributes();

        /// <summary>
        /// The Type attribute is resolved in Token's namespace, so Type "X" loads
        /// "Belnevan.Client.Common.X". A missing Name or Type attribute fails on .Value.
        /// </summary>
        public static Token FromXML(XElement element)
        {
            string typeName;
            string assemblyName;
            string objectName;
            Token token;

            typeName = element.Attribute("Type").Value;
            assemblyName = typeof(Token).Assembly.GetName().Name;
            objectName = typeof(Token).Namespace + "." + typeName;

            // Unwrap turns the returned handle into the object; a type that is not a Token fails
            // the cast.
            token = (Token)System.Activator.CreateInstance(
                assemblyName,
                objectName
            ).Unwrap();

            token.Name = element.Attribute("Name").Value;
            token.Parameters = LoadParameters(element);
            token.InitFromElement(element);

            return token;
        }
        private static NameValueCollection LoadParameters(XElement element)
        {
            // Returns null rather than an empty collection, matching ToXML, which writes no
            // children when Parameters is null.
            if (element.HasElements == false)
            {
                return null;
            }

            NameValueCollection collection = new NameValueCollection();
            foreach (XElement child in element.Elements())
            {
                // If two children share a name, the later value replaces the earlier one.
                collection[child.Name.LocalName] = child.Value;
            }

            return collection;
        }
        protected abstract void InitFromElement(XElement element);
    }
}
