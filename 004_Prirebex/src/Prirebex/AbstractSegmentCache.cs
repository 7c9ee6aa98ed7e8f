/*
 * Caches Segment objects by name, where each name arrives as a BSTR pointer from an unmanaged
 * caller. GetChildValue returns the cached entry or asks the derived class's CreateChild to build
 * one and stores it, and RemoveChild drops an entry so the next lookup builds it again. The map
 * exists only when the constructor gets true; otherwise lookups return Segment.Null and removals
 * do nothing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Prirebex
{
    internal abstract class AbstractSegmentCache
    {
        private Dictionary<object, Segment> m_hMap;

        protected abstract Segment CreateChild(object hKey);
        /// <summary>
        /// Passing false leaves the map null, so this instance acts as an empty placeholder.
        /// </summary>
        protected AbstractSegmentCache([MarshalAs(UnmanagedType.U1)] bool bInit)
        {
            if (bInit)
            {
                this.m_hMap = new Dictionary<object, Segment>();

            }
        }
        protected unsafe Segment GetChildValue(char* input)
        {
            object key;
            Segment result = null;

            if (this.IsNull())
            {
                return Segment.Null;
            }
            // Trim makes names that differ only by surrounding whitespace share one entry. A null
            // pointer is not converted and maps to the placeholder key.
            var objkey = input == null ? null : Marshal.PtrToStringBSTR((IntPtr)((void*)input)).Trim();

            if (objkey == null)
                key = Segment.Null;
            else
                key = objkey;

            // On a miss, CreateChild gets the trimmed string, or null, rather than the stored key.
            // Whatever it returns is kept, so it runs once per name until RemoveChild.
            if (!this.m_hMap.TryGetValue(key, out result))
            {
                result = this.CreateChild(objkey);
                this.m_hMap[key] = result;
            }

            return result;
        }
        protected unsafe void RemoveChild(char* input)
        {
            if (this.m_hMap != null)
            {
                var objkey = input == null ? null : Marshal.PtrToStringBSTR((IntPtr)((void*)input)).Trim();

                object key;

                if (objkey == null)
                    key = Segment.Null;
                else
                    key = objkey;

                this.m_hMap.Remove(key);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsNull()
        {
            return this.m_hMap == null;
        }
        private object GetMapKey(object objkey)
        {
            object key;

            if (objkey == null)
                key = Segment.Null;
            else
                key = objkey;

            return key;
        }
    }

}
