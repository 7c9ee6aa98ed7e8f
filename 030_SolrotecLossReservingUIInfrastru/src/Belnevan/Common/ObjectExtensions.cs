using System.Reflection;

namespace Belnevan.Common
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// The value of the public instance property <paramref name="propertyName"/> of
        /// <paramref name="source"/> when it holds a <typeparamref name="T"/>; null when the source
        /// or name is null, there is no such property, or its value is not a T.
        /// </summary>
        public static T? GetPropertyValue<T>(this object source, string propertyName) where T : struct
        {
            if (source == null || propertyName == null)
                return null;
            PropertyInfo property = source.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (property == null || property.GetIndexParameters().Length != 0)
                return null;
            return property.GetValue(source, null) as T?;
        }
    }
}
