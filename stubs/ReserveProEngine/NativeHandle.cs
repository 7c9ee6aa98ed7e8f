// Stand-in for the native ReservePro engine (compiled into 037): the engine's objects are
// managed here, and the glue holds them through opaque native pointers (CProject*, CDataObject*,
// ...). Each pointer is a small unmanaged block whose first eight bytes hold a GC handle to the
// managed object, so blocks the glue allocates itself (@new, then a construct call) work too.
using System;
using System.Runtime.InteropServices;

namespace ReserveProEngine
{
    internal static unsafe class NativeHandle
    {
        public static void* Alloc(object target)
        {
            var mem = (void*)Marshal.AllocHGlobal(IntPtr.Size);
            Bind(mem, target);
            return mem;
        }

        /// <summary>
        /// Places a handle to target at the start of a block the caller allocated.
        /// </summary>
        public static void* Bind(void* mem, object target)
        {
            *(IntPtr*)mem = GCHandle.ToIntPtr(GCHandle.Alloc(target));
            return mem;
        }

        public static T Get<T>(void* p) where T : class
        {
            if (p == null)
                throw new ArgumentNullException(nameof(p), "Null native " + typeof(T).Name + " pointer.");
            var h = *(IntPtr*)p;
            if (h == IntPtr.Zero)
                throw new ObjectDisposedException(typeof(T).Name);
            return GCHandle.FromIntPtr(h).Target as T
                ?? throw new InvalidCastException("The native pointer does not hold a " + typeof(T).Name + ".");
        }

        /// <summary>
        /// Releases the handle only; the block stays for its allocator to free.
        /// </summary>
        public static void Unbind(void* p)
        {
            if (p == null)
                return;
            var h = *(IntPtr*)p;
            if (h != IntPtr.Zero)
            {
                GCHandle.FromIntPtr(h).Free();
                *(IntPtr*)p = IntPtr.Zero;
            }
        }

        public static void Free(void* p)
        {
            if (p == null)
                return;
            Unbind(p);
            Marshal.FreeHGlobal((IntPtr)p);
        }
    }
}
