/*
 * Tree of nodes addressed by any sequence of object keys, each node holding an optional
 * DataAdapter.
 */
using System.Collections.Generic;

namespace AriusDataServer
{
    internal class MagicNode
    {
        /// <summary>
        /// Reading a missing key creates and stores an empty child, so any key path yields a node.
        /// Keys compare by object equality, so the string "1" and the integer 1 are different
        /// children.
        /// </summary>
        public MagicNode this[object key]
        {
            get
            {
                if (this._dict == null)
                    this._dict = new Dictionary<object, MagicNode>();

                if (this._dict.ContainsKey(key))
                    return this._dict[key];
                else
                {
                    var node = new MagicNode();
                    this._dict[key] = node;
                    return node;
                }
            }

            set
            {
                if (this._dict == null)
                    this._dict = new Dictionary<object, MagicNode>();

                this._dict[key] = value;
            }
        }

        public DataAdapter Value
        {
            get { return this._data; }
            set { this._data = value; }
        }

        Dictionary<object, MagicNode> _dict;
        DataAdapter _data;
    }
}
