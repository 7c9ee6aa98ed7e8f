// Stand-in for the F# PowerPack's Microsoft.FSharp.Math.Vector<T> and RowVector<T> (not served):
// an indexed, enumerable sequence of values.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.FSharp.Math
{
    public class Vector<T> : IEnumerable<T>
    {
        private readonly T[] _values;

        internal Vector(T[] values)
        {
            _values = values;
        }

        public int Length => _values.Length;

        public T this[int index]
        {
            get { return _values[index]; }
            set { _values[index] = value; }
        }

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)_values).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RowVector<T> : IEnumerable<T>
    {
        private readonly T[] _values;

        internal RowVector(T[] values)
        {
            _values = values;
        }

        public int Length => _values.Length;

        /// <summary>
        /// This indexer is read-only, unlike the PowerPack's RowVector, whose cells can also be
        /// set.
        /// </summary>
        public T this[int index] => _values[index];

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)_values).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
