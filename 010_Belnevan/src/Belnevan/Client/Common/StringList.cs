/*
 * Builds a list of strings with + only: each + returns a new StringList holding a copy of the left
 * items followed by the right, so neither operand changes. For example, (new StringList() + "a" +
 * "b").ToString(", ") gives "a, b".
 */
using System.Collections.Generic;
using System.Linq;

namespace Belnevan.Client.Common
{
    public class StringList
    {
        #region Members
        private readonly List<string> _list = new List<string>();
        #endregion

        #region Methods
        /// <summary>
        /// A null left operand throws NullReferenceException at left._list.
        /// </summary>
        public static StringList operator +(StringList left, string right)
        {
            StringList result = new StringList();
            result._list.AddRange(left._list);
            result._list.Add(right);
            return result;
        }

        public static StringList operator +(StringList left, StringList right)
        {
            StringList result = new StringList();
            result._list.AddRange(left._list);
            result._list.AddRange(right._list);
            return result;
        }

        public string ToString(string separator)
        {
            return string.Join(separator, this._list);
        }
        #endregion
    }
}
