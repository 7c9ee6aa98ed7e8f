// Stand-in for the native half of 004's mixed-mode library (compiled into 004, Prirebex): the C
// runtime, Win32, COM, ATL and MFC functions and the native project-engine lookups that Module1's
// decompiled C++ glue calls. The managed jobs of 004 reach none of them. Memory and plain string
// functions do their work on unmanaged memory; everything else belongs to the native side that
// is not available and fails with a clear error.
using System;
using System.Runtime.InteropServices;

internal static unsafe partial class Module1
{
    private static NotSupportedException NoNative(string name) =>
        new NotSupportedException("The native function '" + name + "' belongs to Prirebex's native half, which is not available (stand-in).");

    #region Memory and C runtime

    internal static void* @new(uint size)
    {
        var p = (byte*)Marshal.AllocHGlobal((IntPtr)Math.Max(1u, size));
        memset(p, 0, size);
        return p;
    }

    internal static void delete(void* p)
    {
        if (p != null)
            Marshal.FreeHGlobal((IntPtr)p);
    }

    internal static void* malloc(uint size) => (void*)Marshal.AllocHGlobal((IntPtr)Math.Max(1u, size));

    internal static void free(void* p) => delete(p);

    internal static void* memcpy(void* destination, void* source, uint count)
    {
        Buffer.MemoryCopy(source, destination, count, count);
        return destination;
    }

    internal static void* memset(void* destination, int value, uint count)
    {
        var p = (byte*)destination;
        for (uint i = 0; i < count; i++)
            p[i] = (byte)value;
        return destination;
    }

    internal static uint strlen(sbyte* text)
    {
        uint n = 0;
        while (text[n] != 0)
            n++;
        return n;
    }

    internal static void* AllocateNativeArray(uint size) => malloc(size);

    internal static void FreeNativeArray(void* p) => free(p);

    internal static string MarshalNarrowString(sbyte* text, uint length) => Marshal.PtrToStringAnsi((IntPtr)text, (int)length);

    #endregion

    #region Win32, COM, ATL and MFC

    internal static int MultiByteToWideChar(uint codePage, uint flags, sbyte* source, int count, char* destination, int size) => throw NoNative(nameof(MultiByteToWideChar));
    internal static uint GetLastError() => throw NoNative(nameof(GetLastError));
    internal static char* A2WBSTR(sbyte* text, int length) => throw NoNative(nameof(A2WBSTR));
    internal static char* SysAllocString(char* text) => throw NoNative(nameof(SysAllocString));
    internal static char* SysAllocStringByteLen(sbyte* text, uint length) => throw NoNative(nameof(SysAllocStringByteLen));
    internal static void SysFreeString(char* bstr) => throw NoNative(nameof(SysFreeString));
    internal static uint SysStringByteLen(char* bstr) => throw NoNative(nameof(SysStringByteLen));
    internal static int VarBstrCmp(char* left, char* right, uint lcid, uint flags) => throw NoNative(nameof(VarBstrCmp));
    internal static int VariantClear(tagVARIANT* variant) => throw NoNative(nameof(VariantClear));
    internal static void _com_issue_error(int hr) => throw new COMException("COM error", hr);
    internal static void AfxThrowArchiveException(int cause, char* fileName) => throw NoNative(nameof(AfxThrowArchiveException));
    internal static void AfxThrowInvalidArgException() => throw new ArgumentException("Invalid argument (MFC).");
    internal static void AfxThrowMemoryException() => throw new OutOfMemoryException();
    internal static void AfxThrowOleException(int hr) => throw new COMException("OLE error", hr);
    internal static void AfxTryCleanup() => throw NoNative(nameof(AfxTryCleanup));
    internal static void* AfxGetModuleState() => throw NoNative(nameof(AfxGetModuleState));
    internal static void BeginWaitCursor(CWinApp* app) => throw NoNative(nameof(BeginWaitCursor));
    internal static uint ArchiveRead(CArchive* archive, void* buffer, uint count) => throw NoNative("CArchive::Read");
    internal static void ArchiveWrite(CArchive* archive, void* buffer, uint count) => throw NoNative("CArchive::Write");
    internal static void AssignNarrowString(NarrowString* target, NarrowString* source, uint offset, uint count) => throw NoNative("std::string::assign");
    internal static void AssignNarrowString(NarrowString* target, sbyte* source, uint count) => throw NoNative("std::string::assign");
    internal static int CompareNarrowString(ComStringBuffer* left, sbyte* right) => throw NoNative("CString::Compare");
    internal static void AssignOleVariantString(COleVariant* variant, sbyte* text) => throw NoNative("COleVariant::operator=");
    internal static char* ConvertNarrowToBstr(sbyte* text) => throw NoNative("_com_util::ConvertStringToBSTR");
    internal static void ReleaseBstrData(BstrWrapper.Data_t* data) => throw NoNative("_bstr_t::Data_t::Release");
    internal static void RemoveAllHashEntries(HashTable* table) => throw NoNative("CMap::RemoveAll");

    #endregion

    #region Native project engine

    internal static int currentProjectLoaded;
    internal static CProject* currentProject;

    internal static void UpdateCurrentProject(CMapRefToFS* map) => throw NoNative(nameof(UpdateCurrentProject));
    internal static void ParseMultiName(CObjectName* name) => throw NoNative(nameof(ParseMultiName));
    internal static sbyte* GetProjectName(CObjectName* name) => throw NoNative(nameof(GetProjectName));
    internal static int GetTableKey(CObjectName* name, CProject* project) => throw NoNative(nameof(GetTableKey));
    internal static CDataTable* LookupTableInProject(int key, CProject* project, sbyte* projectName) => throw NoNative(nameof(LookupTableInProject));
    internal static int LookupTableIndex(TableNameMap* map, sbyte* tableName) => throw NoNative(nameof(LookupTableIndex));
    internal static ushort LookupLayerIndex(LayerNameMap* map, sbyte* layerName) => throw NoNative(nameof(LookupLayerIndex));
    internal static CUMULATION_MODE LookupCumulationMode(ComplexNameMap* map, sbyte* name) => throw NoNative(nameof(LookupCumulationMode));

    #endregion
}
