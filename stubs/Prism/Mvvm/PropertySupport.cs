// Stand-in for Prism 6's Prism.Mvvm.PropertySupport (Prism is not served): the name of the
// property a lambda reads.
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Prism.Mvvm
{
    public static class PropertySupport
    {
        /// <summary>
        /// The name of the property the expression reads, e.g. "Name" for () => x.Name.
        /// </summary>
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));
            var property = (propertyExpression.Body as MemberExpression)?.Member as PropertyInfo;
            if (property == null)
                throw new ArgumentException("The expression must read a property.", nameof(propertyExpression));
            return property.Name;
        }
    }
}
