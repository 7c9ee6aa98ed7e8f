/*
 * Token that points at a view by data path and view type. It keeps the type either as a resolved
 * Type or, when it could not be resolved, as its stored name, so the reference still round-trips
 * through XML. The type is written as full name plus simple assembly name, and loading resolves it
 * with Type.GetType. Equality compares DataPath and ViewType only.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Belnevan.Client.Common
{
    public class ViewReference : Token, IViewReference
    {
        public System.Type ViewType { get; private set; }
        public string DataPath { get; private set; }
        public string Tag { get; set; }
        public bool IsCompilation { get; set; }

        /// <summary>
        /// Fallback name used by GetAttributes and GetViewTypeAsString whenever ViewType is null.
        /// </summary>
        private string ViewTypeString { get; set; }

        public ViewReference()
        {
            DataPath = string.Empty;
            // The default constructor uses typeof(object) rather than null, so a default instance
            // serializes a real type name.
            ViewType = typeof(object);
            IsAggregation = false;
            ViewTypeString = string.Empty;
        }

        public ViewReference(string dataPath, System.Type viewType)
        {
            if (viewType == null)
            {
                throw new System.ArgumentNullException("viewType");
            }

            DataPath = dataPath;
            ViewType = viewType;
            ViewTypeString = string.Empty;
        }

        public ViewReference(string dataPath, string viewTypeString)
        {
            DataPath = dataPath;
            ViewType = null;
            ViewTypeString = viewTypeString;
        }

        protected override IEnumerable<XAttribute> GetAttributes()
        {
            yield return new XAttribute("DataPath", DataPath);

            if (ViewType != null)
            {
                // For example "MyNs.MyView, MyAssembly": no version or culture is included, so
                // Type.GetType resolves it against whatever assembly of that name can be loaded.
                yield return new XAttribute("ViewType", ViewType.FullName + ", " + ViewType.Assembly.GetName().Name);
            }
            else
            {
                yield return new XAttribute("ViewType", ViewTypeString);
            }

            if (!string.IsNullOrWhiteSpace(Tag))
            {
                yield return new XAttribute("Tag", Tag);
            }
        }

        protected override void InitFromElement(XElement element)
        {
            DataPath = element.Attribute("DataPath").Value;
            ViewTypeString = element.Attribute("ViewType").Value;
            // Type.GetType returns null when the name cannot be resolved; ViewTypeString keeps the
            // raw text so it is written back unchanged on the next save.
            ViewType = Type.GetType(ViewTypeString);

            var tagAttribute = element.Attribute("Tag");
            if (tagAttribute != null)
            {
                Tag = tagAttribute.Value;
            }
        }

        public override int Id
        {
            get
            {
                // This value is the same for every instance, and GetHashCode returns it too, so
                // all ViewReferences hash alike and equal ones always agree.
                return int.MinValue;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            if (ReferenceEquals(this, obj)) { return true; }
            if (obj.GetType() != GetType()) { return false; }

            var other = (ViewReference)obj;

            // Tag, IsAggregation and IsCompilation are not compared, and two references whose
            // types did not resolve compare equal on DataPath alone, whatever their type strings.
            if (DataPath == other.DataPath && ViewType == other.ViewType) { return true; }
            return false;
        }

        public override int GetHashCode()
        {
            return Id;
        }

        public bool IsAggregation { get; set; }

        public string GetViewTypeAsString()
        {
            if (ViewType == null)
            {
                // A null or empty stored name yields an empty string.
                if (!string.IsNullOrEmpty(ViewTypeString))
                    return ViewTypeString;
                else
                    return string.Empty;
            }

            return ViewType.FullName + ", " + ViewType.Assembly.GetName().Name;
        }
    }
}
