/*
 * Static helpers that sit between managed model code and native COM, ATL, MFC and container
 * memory. Most are thin pointer routines: they reinterpret an address as another type, read or
 * write the first 8-byte slot of a structure, step or index by a fixed stride, or allocate with an
 * overflow guard and a 4096-byte cutoff between AllocateLargeBlock and @new. The strides are 8
 * bytes for doubles, 12 for selections, and 2 and 24 in the indexed accessors; 24-byte blocks are
 * freed by size. A smaller group holds managed logic: decoding numeric ids into data object types
 * and categories by DO type and the last three decimal digits, converting between ValueShape and
 * VECTORTYPES, validating period lengths, and filtering and comparing selected ultimates. The
 * class keeps no state of its own, and its methods interact only by calling one another, as
 * ResetJz does through DestroyJz or the allocators do through the shared size routing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrotec.ReservePro.Services;
using Solrotec.ReservePro.ObjectModel;
using Belnevan.Client.Common;
using Prirebex.Model.Interface;
using Prirebex.Model;
using rp = Prirebex.Model.ReservePro;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Collections;
using Prirebex.Model.ReservePro;
using std;
using ATL;

internal partial class Module1
{
    /// <summary>
    /// Any negative HRESULT counts as failure, following the COM convention, and goes to
    /// _com_issue_error. Zero and positive success codes such as S_FALSE pass through silently.
    /// </summary>
    internal static void ThrowIfFailed(int hr)
    {
        if (hr < 0)
        {
            _com_issue_error(hr);
        }
    }

    /// <summary>
    /// Fills self with a copy of varSrc and returns self so calls can chain. VariantInit must run
    /// first because VariantCopy clears its destination before copying. Without it, whatever bytes
    /// self held would be treated as a live variant and released. A failed copy raises through
    /// _com_issue_error instead of returning.
    /// </summary>
    [SpecialName]
    internal unsafe static _variant_t* CopyVariant(_variant_t* self, _variant_t* varSrc)
    {
        VariantInit((tagVARIANT*)self);
        int hr = VariantCopy((tagVARIANT*)self, (tagVARIANT*)varSrc);
        if (hr < 0)
        {
            _com_issue_error(hr);
        }
        return self;
    }

    internal unsafe static void DestroyExceptionPtr(std.exception_ptr* self)
    {
        __ExceptionPtrDestroy(self);
    }

    /// <summary>
    /// Copies _Rhs into self through __ExceptionPtrCopy and returns self so calls can chain.
    /// </summary>
    [SpecialName]
    internal unsafe static std.exception_ptr* CopyExceptionPtr(std.exception_ptr* self, std.exception_ptr* _Rhs)
    {
        __ExceptionPtrCopy(self, _Rhs);
        return self;
    }

    internal static long MaxLongValue()
    {
        return long.MaxValue;
    }

    internal unsafe static void* AllocateBytes(ulong _Bytes)
    {
        return @new(_Bytes);
    }

    /// <summary>
    /// Copies exactly the first 8 bytes, one pointer-sized slot, from _Right into self.
    /// </summary>
    internal unsafe static std._Iterator_base12* CopyIteratorBase(std._Iterator_base12* self, std._Iterator_base12* _Right)
    {
        *(long*)self = *(long*)_Right;
        return self;
    }

    /// <summary>
    /// Returns self untouched; the allocator and container arguments are never read.
    /// </summary>
    internal unsafe static std._Fake_proxy_ptr_impl* InitFakeProxyPtr(std._Fake_proxy_ptr_impl* self, std._Fake_allocator* allocator, std._Container_base0* container)
    {
        return self;
    }

    /// <summary>
    /// Has an empty body, so calling it leaves self unchanged; the other Reset methods with empty
    /// bodies behave the same way.
    /// </summary>
    internal unsafe static void ResetFakeProxyPtr(std._Fake_proxy_ptr_impl* self)
    {
    }

    [SpecialName]
    internal unsafe static std.dq* CopyDqBase(std.dq* self, std.dq* other)
    {
        return self;
    }

    internal unsafe static void ResetNotify(CNotify* self)
    {
    }

    /// <summary>
    /// Creates a new SeriesEnumerator on every call, so two callers never share an enumeration
    /// position.
    /// </summary>
    internal static System.Collections.Generic.IEnumerator<double> GetSeriesEnumerator(Prirebex.Model.ReservePro.IDataSeriesAdapter series)
    {
        return new Solrotec.ReservePro.ObjectModel.SeriesEnumerator(series);
    }

    internal unsafe static void ResetEgBase(std.eg* self)
    {
    }

    internal unsafe static void ResetElBase(std.ElementRef* self)
    {
    }

    /// <summary>
    /// Reinterprets the same address as a different pointer type without reading or moving any
    /// data. The Alias, FromEg and AsSelection variants below work the same way.
    /// </summary>
    internal unsafe static std.ContainerBaseRef* AsEnBase(std.ContainerBase* self)
    {
        return (std.ContainerBaseRef*)self;
    }

    internal unsafe static std.ContainerBaseRef* AsEnBaseAlias(std.ContainerBase* self)
    {
        return (std.ContainerBaseRef*)self;
    }

    internal unsafe static void ResetElBxty(std.ElementRef._Bxty* self)
    {
    }

    internal unsafe static std.ContainerBaseRef* AssignEnAllocator(std.ContainerBaseRef* self, std.ContainerBaseRef* _Al)
    {
        return self;
    }

    /// <summary>
    /// Compares the 64-bit values that _Left and _Right point at as unsigned numbers and returns
    /// the pointer to the larger one. On a tie _Left wins: if both hold 7, _Left is returned.
    /// Because of the unsigned casts, a stored value with the top bit set counts as huge, not
    /// negative.
    /// </summary>
    internal unsafe static ulong* MaxPointer(ulong* _Left, ulong* _Right)
    {
        ulong* result;
        if ((ulong)(*(long*)_Left) >= (ulong)(*(long*)_Right))
        {
            result = _Left;
        }
        else
        {
            result = _Right;
        }
        return result;
    }

    internal unsafe static std.ContainerBaseRef* AsEnFromEg(std.eg* self)
    {
        return (std.ContainerBaseRef*)self;
    }

    internal unsafe static std.ContainerBaseRef* AsEnFromEgAlias(std.eg* self)
    {
        return (std.ContainerBaseRef*)self;
    }

    /// <summary>
    /// Returns 2^63 - 1, the long.MaxValue range expressed as a ulong, which is half of what
    /// MaxUlongValue returns.
    /// </summary>
    internal unsafe static ulong MaxSizeBytes(std.ContainerBase* self)
    {
        return 9223372036854775807uL;
    }

    internal unsafe static sbyte* AllocateCount(std.ContainerBaseRef* self, ulong _Count)
    {
        void* memory;
        if (_Count >= 4096uL)
        {
            memory = AllocateLargeBlock(_Count);
        }
        else if (_Count != 0)
        {
            memory = @new(_Count);
        }
        else
        {
            memory = null;
        }
        return (sbyte*)memory;
    }

    internal unsafe static ulong MaxUlongValue(std.ContainerBaseRef* allocator)
    {
        return ulong.MaxValue;
    }

    /// <summary>
    /// Returns the pointer to the smaller of the two unsigned values pointed at. On a tie it
    /// returns _Left, just as MaxPointer does.
    /// </summary>
    internal unsafe static ulong* MinPointer(ulong* _Left, ulong* _Right)
    {
        ulong* result;
        if ((ulong)(*(long*)_Right) >= (ulong)(*(long*)_Left))
        {
            result = _Left;
        }
        else
        {
            result = _Right;
        }
        return result;
    }

    /// <summary>
    /// Overwrites the pointer stored in _Obj with the one stored in _Val; the bytes they point at
    /// are not copied.
    /// </summary>
    internal unsafe static void CopyPointerSlot(sbyte** _Obj, sbyte** _Val)
    {
        *(long*)_Obj = *(long*)_Val;
    }

    internal unsafe static sbyte* IdentityBytePtr(sbyte* _Ptr)
    {
        return _Ptr;
    }

    internal static ulong IdentityCount(ulong _Count)
    {
        return _Count;
    }

    internal unsafe static void* AllocateRawBytes(ulong _Bytes)
    {
        if (_Bytes >= 4096uL)
        {
            return AllocateLargeBlock(_Bytes);
        }
        if (_Bytes != 0)
        {
            return @new(_Bytes);
        }
        return null;
    }

    /// <summary>
    /// Writes zero into the first 8 bytes of self and returns self. Nothing beyond those 8 bytes is
    /// cleared.
    /// </summary>
    internal unsafe static std.ElementRef._Bxty* ZeroElBxty(std.ElementRef._Bxty* self)
    {
        *(long*)self = 0L;
        return self;
    }

    internal unsafe static std.ContainerBaseRef* IdentityEn(std.ContainerBaseRef* _Arg)
    {
        return _Arg;
    }

    internal unsafe static sbyte** IdentityBytePtrSlot(sbyte** _Val)
    {
        return _Val;
    }

    internal unsafe static void* BytePtrSlotAsVoid(sbyte** _It)
    {
        return _It;
    }

    internal unsafe static sbyte** IdentityBytePtrArg(sbyte** _Arg)
    {
        return _Arg;
    }

    internal unsafe static ATL.IAtlStringMgr* GetStringManager()
    {
        return AfxGetStringManager();
    }

    /// <summary>
    /// Returns a new BSTR holding a copy of the string in self, or null when self holds none.
    /// Pairing SysAllocStringByteLen with SysStringByteLen copies the exact byte length, so
    /// embedded null characters survive instead of cutting the copy short. The caller owns the
    /// result and must release it with SysFreeString.
    /// </summary>
    internal unsafe static char* CopyBstrToChars(ATL.CComBSTR* self)
    {
        char* str = *(char**)self;
        if (str == null)
        {
            return null;
        }
        return SysAllocStringByteLen((sbyte*)str, SysStringByteLen(str));
    }

    /// <summary>
    /// Checks only whether the stored BSTR pointer is null. A non-null BSTR of zero length
    /// therefore yields false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsBstrEmpty(ATL.CComBSTR* self)
    {
        return *(long*)self == 0L;
    }

    internal unsafe static void* AllocateSized(ulong nSize)
    {
        return @new(nSize);
    }

    internal unsafe static void ResetCObject(CObject* self)
    {
    }

    internal unsafe static CObject* AsCObject(CObject* self)
    {
        return self;
    }

    /// <summary>
    /// One specific HRESULT goes to AfxThrowMemoryException, and any other value goes to
    /// AfxThrowOleException. The MFC throw helpers raise and do not return, so the memory case
    /// never reaches the OLE throw.
    /// </summary>
    internal static void ThrowOleError(int hr)
    {
        if (hr == -2147024882)
        {
            AfxThrowMemoryException();
        }
        AfxThrowOleException(hr);
    }

    internal unsafe static void FreeMemory(void* p)
    {
        delete(p);
    }

    /// <summary>
    /// The Serialize, AssertValid and Dump helpers for CObject have empty bodies, so calls to them
    /// write, check and print nothing.
    /// </summary>
    internal unsafe static void SerializeCObject(CObject* self, CArchive* ar)
    {
    }

    internal unsafe static void AssertValidCObject(CObject* self)
    {
    }

    internal unsafe static void DumpCObject(CObject* self, CDumpContext* dc)
    {
    }

    internal unsafe static void ResetContainerBase(std._Container_base0* self)
    {
    }

    internal unsafe static void ResetContainerAllocator(std._Container_base0* self, std._Fake_allocator* allocator)
    {
    }

    /// <summary>
    /// Returns val only when bit 0 of attr is set and bit 2 is clear; otherwise it returns NaN. For
    /// example, attr 1 or 3 returns val, and attr 0 or 5 returns NaN. A negative attr such as -1
    /// has bit 2 set, so it also returns NaN.
    /// </summary>
    internal static double ValueIfFlagged(double val, sbyte attr)
    {
        double result;
        if ((attr & 1) != 0 && (attr & 4) == 0)
        {
            result = val;
        }
        else
        {
            result = double.NaN;
        }
        return result;
    }

    /// <summary>
    /// Stores pCounter in the first 8 bytes of self, then increments the counter it points at, so a
    /// counter at 0 becomes 1.
    /// </summary>
    internal unsafe static __CScopeCounter__* EnterScopeCounter(__CScopeCounter__* self, int* pCounter)
    {
        *(int**)self = pCounter;
        *pCounter = *pCounter + 1;
        return self;
    }

    /// <summary>
    /// Reads the first 8 bytes of self as a CDataObject pointer, the same slot AssignDataObjectPtr
    /// writes.
    /// </summary>
    internal unsafe static CDataObject* GetDataObjectPtr(std.ip* self)
    {
        return *(CDataObject**)self;
    }

    internal unsafe static void AssignDoubleVector(std.iq* self, double* _Val)
    {
        bzz(self, _Val);
    }

    internal unsafe static void ClearDoubleVector(std.iq* self)
    {
        cah(self);
    }

    internal unsafe static std.it* AsItBase(std.ir* self)
    {
        return (std.it*)self;
    }

    internal unsafe static std.DoubleIterator* AsIuBase(std.iq* self)
    {
        return (std.DoubleIterator*)self;
    }

    internal unsafe static void ResetDoubleRange(std.iq* self, double* _First, double* _Last)
    {
    }

    internal unsafe static std.DoubleIterator* AsIuFromIv(std.iv* self)
    {
        return (std.DoubleIterator*)self;
    }

    internal unsafe static void InitDoubleRange(std.iq* self, double* _First, double* _Last)
    {
    }

    /// <summary>
    /// Writes _Ptr into the 8-byte slot at the start of self that GetDataObjectPtr reads, then
    /// returns self.
    /// </summary>
    internal unsafe static std.ip* AssignDataObjectPtr(std.ip* self, CDataObject* _Ptr)
    {
        *(CDataObject**)self = _Ptr;
        return self;
    }

    internal unsafe static double* IdentityDoublePtr(double* _Arg)
    {
        return _Arg;
    }

    internal unsafe static double* IdentityDoublePtrAlt(double* _Ptr)
    {
        return _Ptr;
    }

    internal unsafe static void AssignDoubleValue(std.DoubleIterator* allocator, double* _Ptr, double* _Val)
    {
        *_Ptr = *_Val;
    }

    internal unsafe static void DestroyDoubleRange(double* _First, double* _Last, std.DoubleIterator* _Al)
    {
    }

    /// <summary>
    /// Forwards to cbh with self reinterpreted as std.DoubleIterator* and discards cbh's result.
    /// CopyDoubleRangeResult makes the same call but returns the result.
    /// </summary>
    internal unsafe static void CopyDoubleRange(std.iq* self, double* _First, double* _Last, double* _Dest)
    {
        cbh(_First, _Last, _Dest, (std.DoubleIterator*)self);
    }

    internal unsafe static double* CopyDoubleRangeResult(std.iq* self, double* _First, double* _Last, double* _Dest)
    {
        return cbh(_First, _Last, _Dest, (std.DoubleIterator*)self);
    }

    /// <summary>
    /// 2305843009213693951 is 2^61 - 1, the largest count whose size at 8 bytes per double still
    /// fits in a ulong. AllocateDoubles, DoubleAllocBytes and MaxDoubleAllocCount share this bound.
    /// </summary>
    internal unsafe static ulong MaxDoubleCount(std.iq* self)
    {
        return 2305843009213693951uL;
    }

    internal unsafe static double* AllocateDoubles(std.DoubleIterator* self, ulong _Count)
    {
        // Guards the multiply below: above this count, count times 8 would overflow 64 bits, so
        // ThrowAllocationTooLarge is called instead of allocating a short block.
        if (_Count > 2305843009213693951uL)
        {
            ThrowAllocationTooLarge();
        }
        ulong bytes = _Count * 8;
        void* memory;
        // The byte size decides the allocator, as in AllocateCount. For example, 100 doubles are
        // 800 bytes and go to @new, 600 doubles are 4800 bytes and go to AllocateLargeBlock, and a
        // count of 0 returns null.
        if (bytes >= 4096uL)
        {
            memory = AllocateLargeBlock(bytes);
        }
        else if (bytes != 0)
        {
            memory = @new(bytes);
        }
        else
        {
            memory = null;
        }
        return (double*)memory;
    }

    internal unsafe static std.DoubleIterator* IdentityDoubleAllocator(std.DoubleIterator* self)
    {
        return self;
    }

    internal unsafe static std.DoubleIterator* AsDoubleAllocator(std.iq* self)
    {
        return (std.DoubleIterator*)self;
    }

    internal unsafe static void CopyDoubleRangeTagged(std.iq* self, double* _First, double* _Last, double* _Dest, std.TagUnused tag)
    {
        cbh(_First, _Last, _Dest, (std.DoubleIterator*)self);
    }

    internal unsafe static ulong MaxDoubleAllocCount(std.DoubleIterator* allocator)
    {
        return 2305843009213693951uL;
    }

    internal unsafe static std.DoubleIterator* AsDoubleAllocatorAlt(std.iv* self)
    {
        return (std.DoubleIterator*)self;
    }

    /// <summary>
    /// Copies the pointer held in *dataObject into the first 8 bytes of self; the tag argument is
    /// never read.
    /// </summary>
    internal unsafe static std.ir* InitItFromDataObject(std.ir* self, std._Zero_then_variadic_args_t tag, CDataObject** dataObject)
    {
        *(long*)self = *(long*)dataObject;
        return self;
    }

    internal unsafe static void* DoublePtrAsVoid(double* _It)
    {
        return _It;
    }

    internal unsafe static double* DereferenceDoublePtr(double** _It)
    {
        return *_It;
    }

    /// <summary>
    /// Returns the byte size for _Count doubles behind the same overflow guard as AllocateDoubles;
    /// for example, 10 gives 80.
    /// </summary>
    internal static ulong DoubleAllocBytes(ulong _Count)
    {
        if (_Count > 2305843009213693951uL)
        {
            ThrowAllocationTooLarge();
        }
        return _Count * 8;
    }

    internal unsafe static void ResetIyBase(std.iy* self)
    {
    }

    internal unsafe static CDataObject** IdentityDataObjectSlot(CDataObject** _Arg)
    {
        return _Arg;
    }

    internal unsafe static double* IdentityDoubleArg(double* _Arg)
    {
        return _Arg;
    }

    internal unsafe static double* LoadDoublePtr(double** _Val)
    {
        return *_Val;
    }

    internal unsafe static double* IdentityDoubleArgAlt(double* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void AssignDoubleValueAlt(std.DoubleIterator* allocator, double* _Ptr, double* _Val)
    {
        *_Ptr = *_Val;
    }

    /// <summary>
    /// Returns 1 only when GetIDDOType reports a DO type other than 2, 4 or 6 and the last three
    /// decimal digits of id lie between 23 and 27; otherwise it returns 0. The (uint) cast folds
    /// both bounds into one test. For id 12025, the suffix 25 gives 2, which passes. A suffix of 22
    /// gives -1, which becomes a huge unsigned value and fails. The same suffix range yields
    /// OutStat in AdjustInputCategory.
    /// </summary>
    internal static int ClassifyIdForCategory(int id)
    {
        if (2 != GetIDDOType(id) && 4 != GetIDDOType(id) && 6 != GetIDDOType(id))
        {
            int result;
            if ((uint)(id - id / 1000 * 1000 - 23) > 4u)
            {
                result = 0;
            }
            else
            {
                result = 1;
            }
            return result;
        }
        return 0;
    }

    internal unsafe static void ResetIteratorBase(std._Iterator_base0* self, void* container)
    {
    }

    /// <summary>
    /// Moves the stored address forward by 12 bytes, one step at the stride used by SelectionAt and
    /// AllocateSelections.
    /// </summary>
    internal unsafe static std.jb* AdvanceSelection(std.jb* self)
    {
        *(long*)self += 12;
        return self;
    }

    internal unsafe static CInterpolationOptions.CSelection* GetSelectionPtr(std.jb* self)
    {
        return *(CInterpolationOptions.CSelection**)self;
    }

    /// <summary>
    /// Orders two positions by comparing their stored addresses as unsigned 64-bit values.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsSelectionBefore(std.jc* self, std.jc* _Right)
    {
        return (ulong)(*(long*)self) < (ulong)(*(long*)_Right);
    }

    /// <summary>
    /// Finds the element at _Pos by byte arithmetic on the base address stored in self; for
    /// example, _Pos 3 lands 36 bytes past the base. There is no bounds check, so _Pos must be
    /// below the element count.
    /// </summary>
    internal unsafe static CInterpolationOptions.CSelection* SelectionAt(std.je* self, ulong _Pos)
    {
        return (CInterpolationOptions.CSelection*)(*(byte**)self + _Pos * 12);
    }

    /// <summary>
    /// Copies the 8-byte pointer slot of self into result and returns result.
    /// </summary>
    internal unsafe static std.jb* CopySelectionIterator(std.je* self, std.jb* result)
    {
        *(long*)result = *(long*)self;
        return result;
    }

    internal unsafe static void ClearSelections(std.je* self)
    {
        ccx(self);
    }

    internal unsafe static std.jb* InitSelectionIterator(std.jb* self, CInterpolationOptions.CSelection* selection, std._Container_base0* container)
    {
        *(CInterpolationOptions.CSelection**)self = selection;
        return self;
    }

    /// <summary>
    /// Reads the pointer stored at the start of self and passes it to ccx only when it is non-null,
    /// so an empty holder makes the call a no-op.
    /// </summary>
    internal unsafe static void ReleaseSelections(std.jf* self)
    {
        std.je* selections = *(std.je**)self;
        if (selections != null)
        {
            ccx(selections);
        }
    }

    internal unsafe static void AssignSelectionRange(std.jc* self, std.jc* _Right)
    {
    }

    internal unsafe static std.jc* AdvanceSelectionRange(std.jc* self)
    {
        *(long*)self += 12;
        return self;
    }

    internal unsafe static std.jc* InitSelectionRange(std.jc* self, CInterpolationOptions.CSelection* _Parg, std._Container_base0* _Pvector)
    {
        *(CInterpolationOptions.CSelection**)self = _Parg;
        return self;
    }

    internal unsafe static std.jh* AsSelectionBase(std.je* self)
    {
        return (std.jh*)self;
    }

    internal unsafe static std.jh* AssignSelectionAllocator(std.jh* self, std.jh* _Al)
    {
        return self;
    }

    internal unsafe static std.jh* AsSelectionAllocator(std.jj* self)
    {
        return (std.jh*)self;
    }

    internal unsafe static std.jh* AsSelectionAllocatorAlt(std.je* self)
    {
        return (std.jh*)self;
    }

    internal unsafe static void ResetSelectionRange(std.je* self, CInterpolationOptions.CSelection* _First, CInterpolationOptions.CSelection* _Last)
    {
    }

    internal unsafe static CInterpolationOptions.CSelection* AllocateSelections(std.jh* self, ulong _Count)
    {
        if (_Count > 1537228672809129301uL)
        {
            ThrowAllocationTooLarge();
        }
        ulong bytes = _Count * 12;
        void* memory;
        if (bytes >= 4096uL)
        {
            memory = AllocateLargeBlock(bytes);
        }
        else if (bytes != 0)
        {
            memory = @new(bytes);
        }
        else
        {
            memory = null;
        }
        return (CInterpolationOptions.CSelection*)memory;
    }

    internal unsafe static std.jh* AsSelectionAllocatorBase(std.jj* self)
    {
        return (std.jh*)self;
    }

    internal unsafe static CInterpolationOptions* GetInterpolationOptions(std.jd* self)
    {
        return *(CInterpolationOptions**)self;
    }

    internal unsafe static std.jk* IdentityJkValue(std.jk* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Forwards to cdt with self reinterpreted as std.jh* and returns its result.
    /// </summary>
    internal unsafe static CInterpolationOptions.CSelection* CopySelections(std.je* self, CInterpolationOptions.CSelection* _First, CInterpolationOptions.CSelection* _Last, CInterpolationOptions.CSelection* _Dest)
    {
        return cdt(_First, _Last, _Dest, (std.jh*)self);
    }

    internal unsafe static void DestroySelectionRange(CInterpolationOptions.CSelection* _First, CInterpolationOptions.CSelection* _Last, std.jh* _Al)
    {
    }

    internal static ulong SelectionAllocBytes(ulong _Count)
    {
        if (_Count > 1537228672809129301uL)
        {
            ThrowAllocationTooLarge();
        }
        return _Count * 12;
    }

    internal unsafe static CInterpolationOptions* GetInterpolationOptionsAlt(std.jg* self)
    {
        return *(CInterpolationOptions**)self;
    }

    internal unsafe static void ResetSelectionRangeAlt(std.je* self, CInterpolationOptions.CSelection* _First, CInterpolationOptions.CSelection* _Last)
    {
    }

    /// <summary>
    /// Forwards _Dest and _Count to cdv with self reinterpreted as std.jh*; the tag argument is
    /// never read.
    /// </summary>
    internal unsafe static CInterpolationOptions.CSelection* FillSelections(std.je* self, CInterpolationOptions.CSelection* _Dest, ulong _Count, std._Value_init_tag tag)
    {
        return cdv(_Dest, _Count, (std.jh*)self);
    }

    internal unsafe static std.jh* IdentitySelectionAllocator(std.jh* self)
    {
        return self;
    }

    internal unsafe static std.jh* IdentitySelectionAllocatorArg(std.jh* _Arg)
    {
        return _Arg;
    }

    internal unsafe static CInterpolationOptions.CSelection* LoadSelectionPtr(CInterpolationOptions.CSelection** _It)
    {
        return *_It;
    }

    internal unsafe static void ResetSelectionList(std.jl* self)
    {
    }

    /// <summary>
    /// Forwards to cem and drops its result; CopySelectionsTagged does the same and ignores its
    /// tag.
    /// </summary>
    internal unsafe static void CopySelectionsAlt(std.je* self, CInterpolationOptions.CSelection* _First, CInterpolationOptions.CSelection* _Last, CInterpolationOptions.CSelection* _Dest)
    {
        cem(_First, _Last, _Dest, (std.jh*)self);
    }

    internal unsafe static ulong MaxSelectionCount(std.je* self)
    {
        return 1537228672809129301uL;
    }

    internal unsafe static void CopySelectionsTagged(std.je* self, CInterpolationOptions.CSelection* _First, CInterpolationOptions.CSelection* _Last, CInterpolationOptions.CSelection* _Dest, std.TagUnused tag)
    {
        cem(_First, _Last, _Dest, (std.jh*)self);
    }

    internal unsafe static ulong MaxSelectionAllocCount(std.jh* allocator)
    {
        return 1537228672809129301uL;
    }

    internal unsafe static CInterpolationOptions.CSelection* IdentitySelectionPtr(CInterpolationOptions.CSelection* _Ptr)
    {
        return _Ptr;
    }

    internal unsafe static CInterpolationOptions.CSelection* LoadSelectionSlot(CInterpolationOptions.CSelection** _Val)
    {
        return *_Val;
    }

    internal unsafe static CInterpolationOptions.CSelection* IdentitySelectionArg(CInterpolationOptions.CSelection* _Arg)
    {
        return _Arg;
    }

    internal unsafe static CInterpolationOptions.CSelection* IdentitySelectionArgAlt(CInterpolationOptions.CSelection* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void* SelectionPtrAsVoid(CInterpolationOptions.CSelection* _It)
    {
        return _It;
    }

    internal unsafe static CInterpolationOptions.CSelection* IdentitySelectionArgBase(CInterpolationOptions.CSelection* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void ResetContainerPair(std._Container_base0* self, std._Container_base0* other)
    {
    }

    /// <summary>
    /// Reads the first 8 bytes of the CBinaryData as a byte pointer.
    /// </summary>
    internal unsafe static byte* GetBinaryDataBytes(CBinaryData* self)
    {
        return *(byte**)self;
    }

    /// <summary>
    /// Passes str to bxs with self reinterpreted as std.ContainerBase*, then returns self so calls
    /// can chain.
    /// </summary>
    internal unsafe static ToNetString* AssignNetString(ToNetString* self, sbyte* str)
    {
        bxs((std.ContainerBase*)self, str);
        return self;
    }

    /// <summary>
    /// Filters options.IncludedUltimates down to the entries whose Ultimate appears in
    /// current.AvailableUltimates, keeping their original order. With preserveWeights, each kept
    /// entry is replaced by current's entry for the same ultimate. Without it, the kept items are
    /// the original objects from options.
    /// </summary>
    internal static Prirebex.Model.ReservePro.SelectedUltimate[] BuildSelectedUltimates(Prirebex.Model.ReservePro.SummaryReportOptions options, Prirebex.Model.ReservePro.SummaryReportOptions current, [MarshalAs(UnmanagedType.U1)] bool preserveWeights)
    {
        Prirebex.Model.ReservePro.SelectedUltimate[] included;
        Prirebex.Model.ReservePro.SelectedUltimate item;
        int index;
        Prirebex.Model.ReservePro.SelectedUltimate match = null;
        List<rp::SelectedUltimate> result;
        IDictionary<CatalogItemReference, rp::SelectedUltimate> weights;
        // The availability set and the weights dictionary both use CatalogRefSimilarityComparer.
        // That way an ultimate counted as available is also looked up under the same notion of
        // equality.
        HashSet<CatalogItemReference> available = new HashSet<CatalogItemReference>(current.AvailableUltimates, new CatalogRefSimilarityComparer());
        if (preserveWeights)
        {
            weights = current.AsDictionary(new CatalogRefSimilarityComparer());
        }
        else
        {
            weights = null;
        }
        result = new List<Prirebex.Model.ReservePro.SelectedUltimate>();
        index = 0;
        included = options.IncludedUltimates;
        // The length check guards the do-while, so an empty array never reads index 0 and simply
        // yields an empty result.
        if (0 < included.Length)
        {
            do
            {
                match = null;
                item = included[index];
                if (available.Contains(item.Ultimate))
                {
                    if (weights != null)
                    {
                        // When current has no entry for this ultimate, a new SelectedUltimate with
                        // only Ultimate set is used, so its other properties keep their defaults.
                        if (!weights.TryGetValue(item.Ultimate, out match))
                        {
                            match = new Prirebex.Model.ReservePro.SelectedUltimate();
                            match.Ultimate = item.Ultimate;
                        }
                        item = match;
                    }
                    result.Add(item);
                }
                index = index + 1;
                // IncludedUltimates is read again on each pass instead of being cached, so the
                // loop bound and the next item come from what the property returns each time.
                included = options.IncludedUltimates;
            }
            while (index < included.Length);
        }
        // Without preserveWeights, if nothing was filtered out, the original IncludedUltimates
        // array itself is returned. For example, 5 included and 5 available returns the same array
        // instance, while 5 included and 3 available returns a new 3-element array. With
        // preserveWeights, a new array is always returned.
        if (!preserveWeights)
        {
            included = options.IncludedUltimates;
            if (result.Count == included.Length)
            {
                return included;
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// Reports a difference when the lengths differ or when any position holds an ultimate whose
    /// RPID is unequal under ReserverProIdComparer. The comparison goes position by position, so
    /// the same ultimates in a different order count as different. Two empty arrays count as equal,
    /// and entries that differ only in properties other than RPID also count as equal.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool SelectionsDiffer(Prirebex.Model.ReservePro.SelectedUltimate[] currentSelection, Prirebex.Model.ReservePro.SelectedUltimate[] newSelection)
    {
        int index;
        int count;
        ReserverProIdComparer comparer = new ReserverProIdComparer();
        count = currentSelection.Length;
        if (count != newSelection.Length)
        {
            return true;
        }
        index = 0;
        if (0 < count)
        {
            do
            {
                if (!comparer.Equals(currentSelection[index].Ultimate.RPID, newSelection[index].Ultimate.RPID))
                {
                    return true;
                }
                index = index + 1;
            }
            while (index < currentSelection.Length);
        }
        return false;
    }

    internal unsafe static void ResetStatInfo(CStatInfo* self)
    {
        cil((std.BlockAllocator*)self);
    }

    /// <summary>
    /// Walks every leaf under the catalog root. For each leaf the project reports as a summary
    /// report, it reads the options and writes them straight back through SetSummaryReportOptions,
    /// so that setter runs once per summary report with unchanged input. The finally block disposes
    /// the enumerator even if a get or set throws.
    /// </summary>
    internal static void RefreshSummaryReportOptions(Project p)
    {
        IEnumerator<CatalogItem> leafs = p.GetCatalogRoot().TraverseLeafs().GetEnumerator();
        try
        {
            while (leafs.MoveNext())
            {
                CatalogItem item = leafs.Current;
                if (p.IsSummaryReport(item.Id))
                {
                    rp::SummaryReportOptions options = p.GetSummaryReportOptions(item.Id);
                    p.SetSummaryReportOptions(item.Id, options);
                }
            }
        }
        finally
        {
            if (leafs != null)
            {
                ((IDisposable)leafs).Dispose();
            }
        }
    }

    /// <summary>
    /// Only Cumulative and Incremental have dedicated vector types. Unknown, Arbitrary,
    /// YearEndSnapshot, PaidAndReported and any unlisted value all become VECTYPE_GENERIC.
    /// </summary>
    internal static VECTORTYPES ToVectorType(ValueShape shape)
    {
        switch (shape)
        {
            case ValueShape.Unknown:
            {
                return VECTORTYPES.VECTYPE_GENERIC;
            }
            case ValueShape.Cumulative:
            {
                return VECTORTYPES.VECTYPE_CUMULATIVE;
            }
            case ValueShape.Incremental:
            {
                return VECTORTYPES.VECTYPE_INCREMENTAL;
            }
            case ValueShape.Arbitrary:
            {
                return VECTORTYPES.VECTYPE_GENERIC;
            }
            case ValueShape.YearEndSnapshot:
            {
                return VECTORTYPES.VECTYPE_GENERIC;
            }
            case ValueShape.PaidAndReported:
            {
                return VECTORTYPES.VECTYPE_GENERIC;
            }
            default:
            {
                return VECTORTYPES.VECTYPE_GENERIC;
            }
        }
    }

    /// <summary>
    /// This is not an exact inverse of ToVectorType. VECTYPE_GENERIC comes back as YearEndSnapshot,
    /// so Arbitrary sent through ToVectorType and back returns as YearEndSnapshot.
    /// VECTYPE_CUMULATIVE_POSITIVE maps to Arbitrary, and any other unlisted type maps to
    /// YearEndSnapshot.
    /// </summary>
    internal static ValueShape ToValueShape(VECTORTYPES rpType)
    {
        switch (rpType)
        {
            case VECTORTYPES.VECTYPE_GENERIC:
            {
                return ValueShape.YearEndSnapshot;
            }
            case VECTORTYPES.VECTYPE_CUMULATIVE:
            {
                return ValueShape.Cumulative;
            }
            case VECTORTYPES.VECTYPE_INCREMENTAL:
            {
                return ValueShape.Incremental;
            }
        }
        ValueShape shape;
        if (rpType == VECTORTYPES.VECTYPE_CUMULATIVE_POSITIVE)
        {
            shape = ValueShape.Arbitrary;
        }
        else
        {
            shape = ValueShape.YearEndSnapshot;
        }
        return shape;
    }

    /// <summary>
    /// Accepts exactly 1, 3, 6 and 12; any other value, 0 included, returns false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool validPeriodLength(ushort length)
    {
        switch ((int)length)
        {
            case 1:
            case 3:
            case 6:
            case 12:
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Resolves a category in a fixed order. DO types 2, 4 and 6 from GetIDDOType give Belnevan
    /// first, then a CalculatedOutputData table gives SummaryReport, and only then do the last
    /// three decimal digits of tokenId decide. Take tokenId 5035 with any other DO type and a
    /// non-calculated table: its suffix 35 gives 35 - 33 = 2, which passes the InpStat test, while
    /// a suffix of 30 misses both ranges and becomes SummaryReport.
    /// </summary>
    internal static DataObjectCategory AdjustInputCategory(DataObjectType tableType, int tokenId)
    {
        if (2 == GetIDDOType(tokenId) || 4 == GetIDDOType(tokenId) || 6 == GetIDDOType(tokenId))
        {
            return DataObjectCategory.Belnevan;
        }
        if (tableType == DataObjectType.CalculatedOutputData)
        {
            return DataObjectCategory.SummaryReport;
        }
        // A negative tokenId gives a negative suffix. That suffix fails both unsigned range tests
        // and the suffix >= 23 test, so it ends as Belnevan.
        int suffix = tokenId - tokenId / 1000 * 1000;
        if ((uint)(suffix - 23) <= 4u)
        {
            return DataObjectCategory.OutStat;
        }
        if ((uint)(suffix - 33) <= 4u)
        {
            return DataObjectCategory.InpStat;
        }
        // Suffixes of 23 and above not caught earlier go to SummaryReport, except 32, 40 and 41,
        // which fall through to Belnevan like every suffix below 23.
        if (suffix >= 23 && suffix != 32 && suffix != 40 && suffix != 41)
        {
            return DataObjectCategory.SummaryReport;
        }
        return DataObjectCategory.Belnevan;
    }

    /// <summary>
    /// Any nonzero rc throws, negative values included. The code is appended with no space before
    /// it, so rc 5 with error "Load failed" gives "Load failed(Error code: 5)".
    /// </summary>
    internal static void ThrowOnError(int rc, string error)
    {
        if (rc != 0)
        {
            throw new InvalidOperationException(error + "(Error code: " + rc + ")");
        }
    }

    /// <summary>
    /// The checks run in order and the first match wins. Data types 1, 2 and 3 with DO type 3 or 4
    /// give FactorWeightedData, PaidAndIncurredData and IncurredData. Data types 0 or 8 with DO
    /// type 1 or 2 give GenericData, and DO type 5 or 6 gives CalculatedOutputData whatever the
    /// data type. For example, data type 1 with DO type 5 returns CalculatedOutputData, and data
    /// type 4 with DO type 3 returns Unknown.
    /// </summary>
    internal static Prirebex.Model.DataObjectType GetDataObjectType(int id)
    {
        if (1 == GetIDDataType(id))
        {
            if (3 == GetIDDOType(id) || 4 == GetIDDOType(id))
            {
                return Prirebex.Model.DataObjectType.FactorWeightedData;
            }
        }
        if (2 == GetIDDataType(id))
        {
            if (3 == GetIDDOType(id) || 4 == GetIDDOType(id))
            {
                return Prirebex.Model.DataObjectType.PaidAndIncurredData;
            }
        }
        if (3 == GetIDDataType(id))
        {
            if (3 == GetIDDOType(id) || 4 == GetIDDOType(id))
            {
                return Prirebex.Model.DataObjectType.IncurredData;
            }
        }
        if (0 == GetIDDataType(id) || 8 == GetIDDataType(id))
        {
            if (1 == GetIDDOType(id) || 2 == GetIDDOType(id))
            {
                return Prirebex.Model.DataObjectType.GenericData;
            }
        }
        if (5 == GetIDDOType(id) || 6 == GetIDDOType(id))
        {
            return Prirebex.Model.DataObjectType.CalculatedOutputData;
        }
        return Prirebex.Model.DataObjectType.Unknown;
    }

    /// <summary>
    /// Reads the pointer stored in self and returns the address 16 bytes into the block it points
    /// at; GetJrFromJs applies the same offset.
    /// </summary>
    internal unsafe static std.IteratorValue* GetJrFromJq(std.jq* self)
    {
        return (std.IteratorValue*)(*(byte**)self + 16);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsNotEqualJs(std.js* self, std.js* _Right)
    {
        return *(long*)self != *(long*)_Right;
    }

    /// <summary>
    /// Indexes at a 2-byte stride from the base stored in self; for example, _Pos 10 lands 20 bytes
    /// past it.
    /// </summary>
    internal unsafe static short* ShortAt(std.StringAllocator* self, ulong _Pos)
    {
        return (short*)(*(byte**)self + _Pos * 2);
    }

    /// <summary>
    /// Indexes at a 24-byte stride from the base stored in self; for example, _Pos 2 lands 48 bytes
    /// past it.
    /// </summary>
    internal unsafe static std.StringAllocator* JuAt(std.BlockAllocator* self, ulong _Pos)
    {
        return (std.StringAllocator*)(*(byte**)self + _Pos * 24);
    }

    internal unsafe static void ResetJy(std.BlockAllocator* self)
    {
        cil(self);
    }

    /// <summary>
    /// Copies the 8-byte slot of self into result; CopyJzToJo does the same for a std.NodeCursor
    /// result.
    /// </summary>
    internal unsafe static std.jq* CopyJzToJq(std.jz* self, std.jq* result)
    {
        *(long*)result = *(long*)self;
        return result;
    }

    internal unsafe static void ResetJz(std.jz* self)
    {
        DestroyJz(self);
    }

    internal unsafe static std.jq* InitJqNode(std.jq* self, std.NodePointer* node, std.kb* list)
    {
        *(std.NodePointer**)self = node;
        return self;
    }

    internal unsafe static std.js* InitJsNode(std.js* self, std.NodePointer* node, std.kb* list)
    {
        *(std.NodePointer**)self = node;
        return self;
    }

    /// <summary>
    /// Passes the stored pointer to cah only when it is non-null, the same guard ReleaseSelections
    /// uses with ccx.
    /// </summary>
    internal unsafe static void ReleaseKc(std.kc* self)
    {
        std.iq* values = *(std.iq**)self;
        if (values != null)
        {
            cah(values);
        }
    }

    internal unsafe static std.DoubleIterator* IdentityIuAllocator(std.DoubleIterator* self, std.DoubleIterator* _Al)
    {
        return self;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsEqualJs(std.js* self, std.js* _Right)
    {
        return *(long*)self == *(long*)_Right;
    }

    internal unsafe static std.IteratorValue* GetJrFromJs(std.js* self)
    {
        return (std.IteratorValue*)(*(byte**)self + 16);
    }

    internal unsafe static std.NodeCursor* InitJoNode(std.NodeCursor* self, std.NodePointer* _Pnode, std.kb* _Plist)
    {
        *(std.NodePointer**)self = _Pnode;
        return self;
    }

    internal unsafe static std.NodeBlockAllocator* AsKg(std.jz* self)
    {
        return (std.NodeBlockAllocator*)self;
    }

    /// <summary>
    /// cku receives the stored pointer before the sized delete frees the 24-byte block it points
    /// at. Swapping the two calls would hand cku freed memory. ResetJz also goes through here.
    /// </summary>
    internal unsafe static void DestroyJz(std.jz* self)
    {
        cku((std.NodeBlockAllocator*)self, *(std.NodePointer**)self);
        delete(*(void**)self, 24uL);
    }

    internal unsafe static std.NodeCursor* CopyJzToJo(std.jz* self, std.NodeCursor* result)
    {
        *(long*)result = *(long*)self;
        return result;
    }

    internal unsafe static std.NodeBlockAllocator* IdentityKgAllocator(std.NodeBlockAllocator* self, std.NodeBlockAllocator* _Al)
    {
        return self;
    }

    internal unsafe static std.NodeAllocator* AsKi(std.BlockAllocator* self)
    {
        return (std.NodeAllocator*)self;
    }

    internal unsafe static std.NodeBlockAllocator* AsKgFromKj(std.kj* self)
    {
        return (std.NodeBlockAllocator*)self;
    }

    internal unsafe static std.NodeBlockAllocator* AsKgFromJz(std.jz* self)
    {
        return (std.NodeBlockAllocator*)self;
    }

    internal unsafe static void AssignByte(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    /// <summary>
    /// Uses memmove, so the source and destination ranges may overlap; the destination is returned.
    /// </summary>
    internal unsafe static sbyte* MoveBytes(sbyte* _First1, sbyte* _First2, ulong _Count)
    {
        memmove(_First1, _First2, _Count);
        return _First1;
    }

    internal unsafe static std.NodeAllocator* AsKi2(std.kk* self)
    {
        return (std.NodeAllocator*)self;
    }

    internal unsafe static std.NodeBlockAllocator* AsKgFromKjAlt(std.kj* self)
    {
        return (std.NodeBlockAllocator*)self;
    }

    internal unsafe static void ResetFm(fm* self)
    {
        cjm(self, 0L, -1L);
    }

    internal unsafe static void ResetAtlJw(ATL.jw* self)
    {
        chj(self);
    }

    internal unsafe static CStatInfo* GetStatInfo(std.jv* self)
    {
        return *(CStatInfo**)self;
    }

    internal unsafe static CProjectNodeInfo* GetProjectNodeInfo(std.jt* self)
    {
        return *(CProjectNodeInfo**)self;
    }

    /// <summary>
    /// Wraps dict in a new StringDictionaryWriter and passes that writer to cmq together with coll.
    /// </summary>
    internal unsafe static void BuildDictionaryCollection(std.kp* coll, Dictionary<int, string> dict)
    {
        StringDictionaryWriter writer = new StringDictionaryWriter(dict);
        cmq(coll, writer);
    }

    internal unsafe static std.NodeIterator* GetJxFromJp(std.jp* self)
    {
        return *(std.NodeIterator**)self;
    }

    internal unsafe static std.NodeIterator* GetJxFromJpAlt(std.jp* self)
    {
        return *(std.NodeIterator**)self;
    }

    internal unsafe static std.DoubleIterator* IdentityIuArg(std.DoubleIterator* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Writes the new pointer into *_Val and returns the one it replaced. The old target is neither
    /// freed nor copied, and the read and write are two separate steps.
    /// </summary>
    internal unsafe static double* ExchangeDoublePtr(double** _Val, void** _New_val)
    {
        double* old = *_Val;
        *_Val = (double*)*_New_val;
        return old;
    }

    /// <summary>
    /// Uses the same forwarding shape as CopyDoubleRangeResult, but calls cmt and returns its
    /// result.
    /// </summary>
    internal unsafe static double* CopyDoubleRangeBackward(std.iq* self, double* _First, double* _Last, double* _Dest)
    {
        return cmt(_First, _Last, _Dest, (std.DoubleIterator*)self);
    }

    internal unsafe static std.kb* IdentityKbValue(std.kb* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Frees _Ptr as a 24-byte block, the same size DestroyJz uses; _Al is never read.
    /// </summary>
    internal unsafe static void DestroyKgNode(std.NodeBlockAllocator* _Al, std.NodePointer* _Ptr)
    {
        delete(_Ptr, 24uL);
    }
}
