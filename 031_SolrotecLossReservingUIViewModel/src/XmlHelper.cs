/*
 * Reads an XML attribute as type T.
 */
using System;
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public static class XmlHelper
    {
        public static T Value<T>(this XElement element, string attributeName)
        {
            var x = element?.Attribute(attributeName);
            // A null element, a missing attribute or an empty value all give default(T), for
            // example 0 for int.
            if ((x == null) || (String.IsNullOrEmpty(x.Value))) return default(T);

            // Enums are parsed by member name, case-sensitively.
            if (typeof(T).IsEnum) return (T)Enum.Parse(typeof(T), x.Value);

            return (T)Convert.ChangeType(x.Value, typeof(T));
        }
    }
}
