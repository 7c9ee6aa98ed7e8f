// Stand-in for the native types of the ReservePro engine and of the C++ runtime (std), ATL and
// MFC that 037's C++/CLI glue names (compiled into 037). The glue only holds pointers to them and
// hands them back to the engine, so each is an empty struct; the engine's enums keep the names
// the glue uses.
public struct CProject { }
public struct CDataObject { }
public struct CExhibit { }
public struct CMethod { }
public struct CFormula { }
public struct CBinaryData { }
public struct CNotify { }
public struct CScalar { }
public struct CObject { }
public struct CInterpolationHelper { }
public struct CDumpContext { }
public struct _variant_t { }
public struct CStatInfo { }
public struct __CScopeCounter__ { }
public struct ToNetString { }
public struct CProjectNodeInfo { }
public struct CMemFile { }
public struct CArchive { }
public struct type_info { }
public struct tagVARIANT { }
public struct fm { }
public struct _RTL_CRITICAL_SECTION { }

public struct CInterpolationOptions
{
    public struct CSelection { }
}

public enum METHODTYPES { UNKNOWN = 0, CHAINLADDER = 1, CAPECOD = 2, BORNHUET = 3, BFCAPEDCOD = 4 }

public enum EXHIBITTYPE { UNDEFINED = -1, DEVELOPMENT = 0, RATIO = 1 }

public enum ENUM_CURVE_TYPE { Undefined = 0, Linear = 1, LogLinear = 2, Logarithmic = 3 }

public enum ENUM_INPUT_TYPE { Undefined = 0, UsingFactors = 1, IncurredLoss = 2 }

/// <summary>Period lengths in months.</summary>
public enum PRDLENGTH : ushort { MONTH = 1, QUARTER = 3, HALFYEAR = 6, YEAR = 12 }

public enum VECTORTYPES { VECTYPE_GENERIC = 0, VECTYPE_CUMULATIVE = 1, VECTYPE_INCREMENTAL = 2, VECTYPE_CUMULATIVE_POSITIVE = 3 }

namespace std
{
    public struct BinaryDataHolder { }
    public struct BinaryDataSlot { }
    public struct BlockAllocator { }
    public struct CharAllocator { }
    public struct ContainerBase { }
    public struct ContainerBaseRef { }
    public struct ControlBlock { }
    public struct DoubleIterator { }
    public struct ElementRef
    {
        public struct _Bxty { }
    }
    public struct HolderBase { }
    public struct IntAllocator { }
    public struct IntAllocatorBase { }
    public struct IntBlockAllocator { }
    public struct IteratorPointer { }
    public struct IteratorValue { }
    public struct ListHead { }
    public struct ListIterator { }
    public struct NodeAllocator { }
    public struct NodeAllocatorOwner { }
    public struct NodeBlockAllocator { }
    public struct NodeCursor { }
    public struct NodeHead { }
    public struct NodeHeadRef { }
    public struct NodeIterator { }
    public struct NodePointer { }
    public struct NodeValue { }
    public struct NodeValueData { }
    public struct NodeValueSource { }
    public struct PairValue { }
    public struct ProjectNodeRef { }
    public struct StatInfoRef { }
    public struct StringAllocator { }
    public struct StringIterator { }
    public struct TagUnused { }
    public struct ValueHolder { }
    public struct VectorAllocator { }
    public struct _Container_base0 { }
    public struct _Equal_allocators { }
    public struct _Fake_allocator { }
    public struct _Fake_proxy_ptr_impl { }
    public struct _Iterator_base0 { }
    public struct _Iterator_base12 { }
    public struct _Ref_count_base { }
    public struct _Value_init_tag { }
    public struct _Zero_then_variadic_args_t { }
    public struct dq { }
    public struct eg { }
    public struct exception_ptr { }
    public struct ip { }
    public struct iq { }
    public struct ir { }
    public struct it { }
    public struct iv { }
    public struct iy { }
    public struct jb { }
    public struct jc { }
    public struct jd { }
    public struct je { }
    public struct jf { }
    public struct jg { }
    public struct jh { }
    public struct jj { }
    public struct jk { }
    public struct jl { }
    public struct jp { }
    public struct jq { }
    public struct js { }
    public struct jt { }
    public struct jv { }
    public struct jz { }
    public struct kb { }
    public struct kc { }
    public struct kj { }
    public struct kk { }
    public struct kp { }
}

namespace ATL
{
    public struct CAtlReleaseManagedClassFactories { }
    public struct CAtlStringMgr { }
    public struct CComBSTR { }
    public struct CComCriticalSection { }
    public struct CComVariant { }
    public struct CFileTimeSpan { }
    public struct CHandle { }
    public struct CNilStringData { }
    public struct CategoryRegistrarPo { }
    public struct CategoryRegistrarPq { }
    public struct CategoryRegistrarPs { }
    public struct CategoryRegistrarPu { }
    public struct CategoryRegistrarPw { }
    public struct CategoryRegistrarPy { }
    public struct CategoryRegistrarQa { }
    public struct CategoryRegistrarQc { }
    public struct CategoryRegistrarQe { }
    public struct CategoryRegistrarQg { }
    public struct CategoryRegistrarQi { }
    public struct CategoryRegistrarQk { }
    public struct CategoryRegistrarQm { }
    public struct CategoryRegistrarQo { }
    public struct CategoryRegistrarQq { }
    public struct CategoryRegistrarQs { }
    public struct CategoryRegistrarQu { }
    public struct CategoryRegistrarQw { }
    public struct CategoryRegistrarQy { }
    public struct CategoryRegistrarRa { }
    public struct CategoryRegistrarRd { }
    public struct CategoryRegistrarRf { }
    public struct CategoryRegistrarRh { }
    public struct IAtlStringMgr { }
    public struct jw { }
}

namespace ATL.ATLImplementationDetails
{
    public struct CAtlStringMgrStaticInitializer { }
}
