// Stand-in for the C runtime, C++ standard library, ATL, MFC and Win32 functions that 037's
// Module1 (the glue's inline C++ helpers, compiled into 037) calls. Memory functions allocate and
// free unmanaged memory for real; the others belong to code the managed glue never reaches
// (std containers, archives, COM variants, critical sections) and fail with a clear error.
using System;
using System.Runtime.InteropServices;
using ATL;
using std;

internal unsafe partial class Module1
{
    private static NotSupportedException NoRuntime(string name) =>
        new NotSupportedException("The native runtime function '" + name + "' is not part of the ReservePro engine stand-in.");

    #region Memory

    /// <summary>
    /// Unlike C++ operator new, which leaves the block uninitialized and throws std::bad_alloc when
    /// memory runs out, this stub zero-fills every byte and fails with the OutOfMemoryException of
    /// AllocHGlobal; a size of 0 still gets a distinct one-byte block.
    /// </summary>
    internal static void* @new(ulong size)
    {
        var p = (byte*)Marshal.AllocHGlobal((IntPtr)(long)Math.Max(1UL, size));
        for (ulong i = 0; i < size; i++)
            p[i] = 0;
        return p;
    }

    internal static void delete(void* p)
    {
        if (p != null)
            Marshal.FreeHGlobal((IntPtr)p);
    }

    internal static void delete(void* p, ulong size) => delete(p);

    /// <summary>Large-block allocation of the standard library.</summary>
    internal static void* AllocateLargeBlock(ulong size) => @new(size);

    internal static void* memmove(void* destination, void* source, ulong count)
    {
        Buffer.MemoryCopy(source, destination, count, count);
        return destination;
    }

    #endregion

    #region C runtime and Win32

    internal static void ThrowAllocationTooLarge() => throw new OutOfMemoryException("vector too long");
    /// <summary>
    /// These throw NotSupportedException instead of doing the CRT or Win32 work; GetLastError, for
    /// one, throws rather than returning the thread's last error code.
    /// </summary>
    internal static void _invalid_parameter_noinfo() => throw NoRuntime(nameof(_invalid_parameter_noinfo));
    internal static int* _errno() => throw NoRuntime(nameof(_errno));
    internal static int memmove_s(void* destination, ulong destinationSize, void* source, ulong count) => throw NoRuntime("memmove_s");
    internal static int _atexit_m(delegate*<void> function) => throw NoRuntime(nameof(_atexit_m));
    internal static void csn() => throw NoRuntime(nameof(csn));
    internal static void czj() => throw NoRuntime(nameof(czj));
    internal static void czr() => throw NoRuntime(nameof(czr));
    internal static void RaiseException(uint code, uint flags, uint argumentCount, ulong* arguments) => throw NoRuntime(nameof(RaiseException));
    internal static uint GetLastError() => throw NoRuntime(nameof(GetLastError));
    internal static int InitializeCriticalSectionEx(_RTL_CRITICAL_SECTION* section, uint spinCount, uint flags) => throw NoRuntime("InitializeCriticalSectionEx");
    internal static void DeleteCriticalSection(_RTL_CRITICAL_SECTION* section) => throw NoRuntime(nameof(DeleteCriticalSection));
    internal static int CloseHandle(void* handle) => throw NoRuntime(nameof(CloseHandle));
    internal static void __ExceptionPtrDestroy(exception_ptr* p) => throw NoRuntime(nameof(__ExceptionPtrDestroy));
    internal static void __ExceptionPtrCopy(exception_ptr* p, exception_ptr* other) => throw NoRuntime(nameof(__ExceptionPtrCopy));

    #endregion

    #region COM, ATL and MFC

    /// <summary>
    /// The real function throws a _com_error holding the HRESULT; this stub throws a COMException
    /// whose HResult is hr.
    /// </summary>
    internal static void _com_issue_error(int hr) => throw new COMException("COM error", hr);
    internal static int VariantCopy(tagVARIANT* destination, tagVARIANT* source) => throw NoRuntime(nameof(VariantCopy));
    internal static void VariantInit(tagVARIANT* variant) => throw NoRuntime(nameof(VariantInit));
    internal static uint SysStringByteLen(char* bstr) => throw NoRuntime(nameof(SysStringByteLen));
    internal static char* SysAllocStringByteLen(sbyte* text, uint length) => throw NoRuntime(nameof(SysAllocStringByteLen));
    internal static IAtlStringMgr* AfxGetStringManager() => throw NoRuntime(nameof(AfxGetStringManager));
    /// <summary>
    /// MFC throws CMemoryException, CInvalidArgException and COleException objects here; the stub
    /// throws OutOfMemoryException, ArgumentException and a COMException carrying hr instead.
    /// </summary>
    internal static void AfxThrowMemoryException() => throw new OutOfMemoryException();
    internal static void AfxThrowInvalidArgException() => throw new ArgumentException("Invalid argument (MFC).");
    internal static void AfxThrowOleException(int hr) => throw new COMException("OLE error", hr);
    internal static void AfxThrowArchiveException(int cause, char* fileName) => throw NoRuntime(nameof(AfxThrowArchiveException));
    internal static uint ReadArchive(CArchive* archive, void* buffer, uint count) => throw NoRuntime("CArchive::Read");
    internal static void chj(jw* self) => throw NoRuntime("CHandle::Close");

    #endregion

    #region Out-of-line standard library templates

    /// <summary>
    /// These template routines throw NotSupportedException rather than copying, moving,
    /// constructing, appending, erasing or freeing any element.
    /// </summary>
    internal static double* cbh(double* first, double* last, double* destination, DoubleIterator* allocator) => throw NoRuntime("std::_Uninitialized_copy<double>");
    internal static double* cmt(double* first, double* last, double* destination, DoubleIterator* allocator) => throw NoRuntime("std::_Uninitialized_move<double>");
    internal static void bzz(iq* self, double* value) => throw NoRuntime("std::vector<double>::push_back");
    internal static void cah(iq* self) => throw NoRuntime("std::vector<double>::_Tidy");
    internal static CInterpolationOptions.CSelection* cdt(CInterpolationOptions.CSelection* first, CInterpolationOptions.CSelection* last, CInterpolationOptions.CSelection* destination, jh* allocator) => throw NoRuntime("std::_Uninitialized_copy<CSelection>");
    internal static CInterpolationOptions.CSelection* cdv(CInterpolationOptions.CSelection* destination, ulong count, jh* allocator) => throw NoRuntime("std::_Uninitialized_value_construct_n<CSelection>");
    internal static void cem(CInterpolationOptions.CSelection* first, CInterpolationOptions.CSelection* last, CInterpolationOptions.CSelection* destination, jh* allocator) => throw NoRuntime("std::_Uninitialized_move<CSelection>");
    internal static void ccx(je* self) => throw NoRuntime("std::vector<CSelection>::_Tidy");
    internal static short* cng(short* destination, ulong count, CharAllocator* allocator) => throw NoRuntime("std::_Uninitialized_value_construct_n<wchar_t>");
    internal static void cqf(short* first, short* last, short* destination, CharAllocator* allocator) => throw NoRuntime("std::_Uninitialized_move<wchar_t>");
    internal static void cpa(StringAllocator* self) => throw NoRuntime("std::wstring::_Tidy_deallocate");
    internal static StringAllocator* cni(StringAllocator* destination, ulong count, NodeAllocator* allocator) => throw NoRuntime("std::_Uninitialized_value_construct_n<wstring>");
    internal static void cqh(StringAllocator* first, StringAllocator* last, StringAllocator* destination, NodeAllocator* allocator) => throw NoRuntime("std::_Uninitialized_move<wstring>");
    internal static void cqw(StringAllocator* destination, StringAllocator* value) => throw NoRuntime("std::wstring::wstring(wstring&&)");
    internal static void cil(BlockAllocator* self) => throw NoRuntime("std::vector<wstring>::_Tidy");
    internal static int* cvj(int* destination, ulong count, IntBlockAllocator* allocator) => throw NoRuntime("std::_Uninitialized_value_construct_n<int>");
    internal static void cwf(int* first, int* last, int* destination, IntBlockAllocator* allocator) => throw NoRuntime("std::_Uninitialized_move<int>");
    internal static void ctb(IntAllocator* self) => throw NoRuntime("std::vector<int>::_Tidy");
    internal static void cte(ContainerBase* self, ContainerBase* other) => throw NoRuntime("std::vector::_Assign");
    internal static void cir(ContainerBase* self) => throw NoRuntime("std::vector::_Tidy");
    internal static void cku(NodeBlockAllocator* self, NodePointer* head) => throw NoRuntime("std::list::_Free_non_head");
    internal static void cjm(fm* self, long position, long count) => throw NoRuntime("std::string::erase");
    internal static void cmq(kp* collection, StringDictionaryWriter writer) => throw NoRuntime("std::for_each<map<int, wstring>>");
    internal static void bxs(ContainerBase* self, sbyte* text) => throw NoRuntime("std::string::assign");

    #endregion
}
