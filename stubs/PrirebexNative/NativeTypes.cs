// Stand-in for the native types of the C++ runtime (std), ATL, MFC, COM and the native project
// engine that 004's C++/CLI glue (Module1) names, compiled into 004 (Prirebex). The glue only holds
// pointers to them and reads or writes them at fixed offsets, so each is an empty struct.
internal struct BstrWrapper
{
    internal struct Data_t { }
}

internal struct HashTable
{
    internal struct CAssoc { }
}

internal struct HashTableAlt { }
internal struct HashTableWithHandle { }
internal struct NarrowString { }
internal struct NarrowStringBuffer { }
internal struct WideStringBuffer { }
internal struct ComBstr { }
internal struct ComStringBuffer { }
internal struct ComVariantHolder { }
internal struct ManagedBstrHolder { }
internal struct ManagedBstrHolderAlt { }
internal struct CObject { }
internal struct CArchive { }
internal struct CDumpContext { }
internal struct CException { }
internal struct AFX_EXCEPTION_LINK { }
internal struct CWinApp { }
internal struct CWaitCursor { }
internal struct COleVariant { }
internal struct COleSafeArray { }
internal struct tagVARIANT { }
internal struct CProject { }
internal struct CProjectManager { }
internal struct CDFLManager { }
internal struct CDataTable { }
internal struct DataTableMap { }
internal struct CObjectName { }
internal struct CMapRefToFS { }
internal struct CMapRefToTable { }
internal struct CNameResolver { }
internal struct LayerNameMap { }
internal struct TableNameMap { }
internal struct ComplexNameMap { }

internal enum CUMULATION_MODE { }

namespace std
{
    internal struct error_condition { }
    internal struct error_category { }
    internal struct error_code { }
}
