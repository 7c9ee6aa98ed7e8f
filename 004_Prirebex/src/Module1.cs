/*
 * Supports a native document model with two kinds of helpers: pointer-level routines and managed
 * conversion and XML routines. The pointer routines build, copy and release wide and narrow
 * strings by reading and writing fields at fixed byte offsets, and they manage the bucket arrays
 * and free lists of hash tables. They also move element arrays through an archive in bounded
 * chunks. Allocation failures go through ThrowForHResult, which chooses between a memory exception
 * and an OLE exception. The managed routines convert between display values and doubles, ints and
 * trend rates, parse delimited matrices, and flatten property elements into keyed dictionaries.
 * GetProjectFromFileMap reads the static currentProject and refreshes it lazily.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Prirebex;

internal static partial class Module1
{
    /// <summary>
    /// Builds a 12-byte block: the wide-string pointer at offset 0, a zeroed field at 4 and a third
    /// field that starts at 1. The block's address is stored in the wrapper's first slot even when
    /// allocation failed, so the wrapper holds null before the out-of-memory HRESULT is raised.
    /// </summary>
    internal static unsafe BstrWrapper* AllocateBstrData(BstrWrapper* _this, sbyte* s)
    {
        var pdata = (BstrWrapper.Data_t*)@new(12u);
        bool completed = false;
        BstrWrapper.Data_t* result;
        // The completed flag is set only after ConvertNarrowToBstr returns, so the finally block
        // deletes the block only when that conversion throws.
        try
        {
            if (pdata != null)
            {
                *(int*)((nint)pdata + 4) = 0;
                *(int*)((nint)pdata + 8) = 1;
                *(int*)pdata = (int)ConvertNarrowToBstr(s);
                result = pdata;
            }
            else
            {
                result = null;
            }
            completed = true;
        }
        finally
        {
            if (!completed)
            {
                delete(pdata);
            }
        }
        *(int*)_this = (int)result;
        if (result == null)
        {
            _com_issue_error(-2147024882);
        }
        return _this;
    }

    internal static unsafe void FreeBstr(BstrWrapper* _this)
    {
        // The slot is cleared after release so that a second call finds zero and does nothing.
        uint data = (uint)(*(int*)_this);
        if (data != 0u)
        {
            ReleaseBstrData((BstrWrapper.Data_t*)data);
            *(int*)_this = 0;
        }
    }

    /// <summary>
    /// Frees the wide string at offset 0 and the narrow buffer at offset 4 independently, zeroing
    /// each, so a block with only one of them set is handled and repeat calls are harmless.
    /// </summary>
    internal static unsafe void FreeBstrData(BstrWrapper.Data_t* _this)
    {
        uint wideText = (uint)(*(int*)_this);
        if (wideText != 0u)
        {
            SysFreeString((char*)wideText);
            *(int*)_this = 0;
        }
        uint narrowText = (uint)(*(int*)((nint)_this + 4));
        if (narrowText != 0u)
        {
            FreeNativeArray((void*)narrowText);
            *(int*)((nint)_this + 4) = 0;
        }
    }

    internal static unsafe bool ErrorConditionEquals(std.error_condition* _this, std.error_condition* _Right)
    {
        // Two conditions match only when both the value at offset 0 and the category pointer at
        // offset 4 agree, mirroring the layout written by MakeErrorCondition.
        return *(int*)((nint)_this + 4) == *(int*)((nint)_Right + 4) && *(int*)_this == *(int*)_Right;
    }

    internal static unsafe std.error_condition* MakeErrorCondition(
        std.error_category* _Cat,
        std.error_condition* _this,
        int _Errval
    )
    {
        *(int*)_this = _Errval;
        *(int*)((nint)_this + 4) = (int)_Cat;
        return _this;
    }

    internal static unsafe bool ErrorCodeMatches(
        std.error_category* _Cat,
        std.error_code* _Code,
        int _Errval
    )
    {
        // Compares the category by address against the code's offset-4 field, then compares the
        // stored value.
        return (nint)_Cat == *(int*)((nint)_Code + 4) && *(int*)_Code == _Errval;
    }

    /// <summary>
    /// Returns the buffer size, in wide characters, that the converted text needs, including one
    /// slot for the terminator; for example, three single-byte characters give 3 + 1 = 4.
    /// </summary>
    internal static unsafe uint GetWideCharLength(sbyte* _str, uint _count)
    {
        if (_count > 2147483647u)
        {
            throw new ArgumentOutOfRangeException("Size of string exceeds INT_MAX.");
        }
        uint wideLength = (uint)MultiByteToWideChar(3u, 0u, _str, (int)_count, null, 0);
        // A zero result is an error only for nonempty input, because converting an empty span
        // legitimately yields zero.
        if (wideLength == 0u && _count != 0u)
        {
            throw new ArgumentException(
                    "Conversion from MultiByte to WideChar failed.  Please check the content of the string and/or locale settings."
                );
        }
        return wideLength + 1u;
    }

    /// <summary>
    /// Requires _size to include room for the terminator: with _size 4 and three converted
    /// characters, index 3 receives the zero; with _size 3 the same input gives 3, which is not
    /// below 3, so the call throws.
    /// </summary>
    internal static unsafe void ConvertMultiByteToWide(char* _dest, uint _size, sbyte* _src, uint _count)
    {
        if (_size <= 2147483647u && _count <= 2147483647u)
        {
            uint convertedLength = (uint)MultiByteToWideChar(3u, 0u, _src, (int)_count, _dest, (int)_size);
            // The _size == 1 case lets an empty conversion write only the terminator into a
            // one-slot buffer.
            if (convertedLength < _size && (convertedLength != 0u || _size == 1u))
            {
                *(short*)((int)(convertedLength * 2u) + (nint)_dest) = 0;
            }
            else
            {
                throw new ArgumentException(
                    "Conversion from MultiByte to WideChar failed.  Please check the content of the string and/or locale settings."
                );
            }
        }
        else
        {
            throw new ArgumentOutOfRangeException("Size of string exceeds INT_MAX.");
        }
    }

    /// <summary>
    /// Size (offset 16) and capacity (offset 20) are zeroed so that SetNarrowStringSize sees a
    /// string with no heap buffer and does not try to free one.
    /// </summary>
    internal static unsafe NarrowString* ConstructNarrowString(NarrowString* _this, NarrowString* _Right)
    {
        *(int*)((nint)_this + 16) = 0;
        *(int*)((nint)_this + 20) = 0;
        SetNarrowStringSize(_this, false, 0u);
        AssignNarrowString(_this, _Right, 0u, uint.MaxValue);
        return _this;
    }

    internal static unsafe NarrowString* ConstructNarrowString(NarrowString* _this, sbyte* _Ptr)
    {
        *(int*)((nint)_this + 16) = 0;
        *(int*)((nint)_this + 20) = 0;
        SetNarrowStringSize(_this, false, 0u);
        uint length;
        // An empty source skips strlen and assigns zero characters.
        if (*_Ptr == 0)
        {
            length = 0u;
        }
        else
        {
            length = strlen(_Ptr);
        }
        AssignNarrowString(_this, _Ptr, length);
        return _this;
    }

    internal static unsafe void ReleaseNarrowString(NarrowString* _this)
    {
        SetNarrowStringSize(_this, true, 0u);
    }

    internal static unsafe void ReleaseManagedBstr(ManagedBstrHolder* __that)
    {
        FreeNativeArray((void*)*(int*)__that);
    }

    internal static unsafe void ReleaseManagedBstrAlt(ManagedBstrHolderAlt* __that)
    {
        FreeNativeArray((void*)*(int*)__that);
    }

    /// <summary>
    /// The layout is a 16-byte inline buffer at offset 0, or a heap pointer there when capacity is
    /// 16 or more, followed by the size at 16 and the capacity at 20. When _Built is set, the first
    /// _Newsize bytes are copied back inline before the heap block is deleted, so _Newsize must fit
    /// the 15 inline characters.
    /// </summary>
    internal static unsafe void SetNarrowStringSize(NarrowString* _this, bool _Built, uint _Newsize)
    {
        if (_Built && 16u <= (uint)(*(int*)((nint)_this + 20)))
        {
            sbyte* p = (sbyte*)*(int*)_this;
            if (0u < _Newsize)
            {
                memcpy(_this, p, _Newsize);
            }
            delete(p);
        }
        *(int*)((nint)_this + 20) = 15;
        *(int*)((nint)_this + 16) = (int)_Newsize;
        *(sbyte*)((int)_Newsize + (nint)_this) = 0;
    }

    internal static unsafe void FreeComVariant(ComVariantHolder* _this)
    {
        SysFreeString((char*)*(int*)_this);
    }

    /// <summary>
    /// Reports whether _Ptr lies in the half-open range from the first character up to the size,
    /// reading the heap or the inline start by the same capacity rule as SetNarrowStringSize; for
    /// example, size 5 accepts start+0 through start+4.
    /// </summary>
    internal static unsafe bool IsPointerInsideString(NarrowString* _this, sbyte* _Ptr)
    {
        if (_Ptr != null)
        {
            uint capacity = (uint)(*(int*)((nint)_this + 20));
            sbyte* start;
            if (16u <= capacity)
            {
                start = (sbyte*)*(int*)_this;
            }
            else
            {
                start = (sbyte*)_this;
            }
            if ((nuint)_Ptr >= (nuint)start && (nuint)(*(int*)((nint)_this + 16) + (nint)start) > (nuint)_Ptr)
            {
                return true;
            }
        }
        return false;
    }

    internal static unsafe ComVariantHolder* ClearComVariant(ComVariantHolder* _this)
    {
        *(int*)_this = 0;
        return _this;
    }

    /// <summary>
    /// Table fields: bucket array at 4, bucket count at 8, element count at 12 and free list at 16;
    /// each association holds its key BSTR at 0, its next link at 8 and its cached hash at 12.
    /// Returns 1 when an entry was removed and 0 otherwise, including when no bucket array exists.
    /// </summary>
    internal static unsafe int RemoveHashEntry(HashTable* _this, ComBstr* key)
    {
        if (*(int*)((nint)_this + 4) == 0)
        {
            return 0;
        }
        uint hash = HashComBstrKey(key);
        // Picks the bucket by hash modulo the bucket count, times 4 bytes per slot; for example,
        // hash 100 with 17 buckets gives bucket 15 at byte offset 60.
        HashTable.CAssoc** link = (HashTable.CAssoc**)((int)(hash % (uint)(*(int*)((nint)_this + 8)) * 4u) + *(int*)((nint)_this + 4));
        HashTable.CAssoc* assoc = (HashTable.CAssoc*)*(int*)link;
        while (assoc != null)
        {
            // The cheap cached-hash check runs before the string comparison.
            if (*(int*)((nint)assoc + 12) == (int)hash && BstrEqualsElement((ComVariantHolder*)assoc, key) != 0)
            {
                *(int*)link = *(int*)((nint)assoc + 8);
                ReleaseHashEntry(_this, assoc);
                return 1;
            }
            link = (HashTable.CAssoc**)((nint)assoc + 8);
            assoc = (HashTable.CAssoc*)*(int*)link;
        }
        return 0;
    }

    internal static unsafe string ConvertNarrowToString(sbyte* _from_object)
    {
        string result;
        if (_from_object == null)
        {
            result = null;
        }
        else
        {
            result = MarshalNarrowString(_from_object, strlen(_from_object));
        }
        return result;
    }

    /// <summary>
    /// Makes up to 10 attempts with a 250 ms sleep before each one, including the first, so giving
    /// up takes at least 2.5 seconds. Every exception from Package.Open is swallowed until the
    /// attempts run out, and then InvalidOperationException is thrown.
    /// </summary>
    internal static unsafe void OpenPackageWithRetry(
        ref ManagedPackage package,
        char* filename,
        FileMode packageMode,
        FileAccess packageAccess
    )
    {
        int attempts = 0;
        while (true)
        {
            if (attempts >= 10)
            {
                throw new InvalidOperationException();
            }
            try
            {
                Thread.Sleep(250);
                // A null filename is passed to Package.Open as a null path.
                string path = filename == null ? null : new string(filename);
                package = new ManagedPackage(Package.Open(path, packageMode, packageAccess));
                break;
            }
            catch (Exception)
            {
            }
            attempts++;
        }
    }

    /// <summary>
    /// Bit 0 of the archive's flags at offset 24 selects the direction: clear writes the elements,
    /// set reads them. Each element is moved as its raw 4-byte slot, so only the stored handle
    /// values are transferred, not the string text.
    /// </summary>
    internal static unsafe void ReadBstrArchive(CArchive* ar, ComVariantHolder* pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((nint)ar + 24) & 1) == 0)
        {
            uint remaining = (uint)nCount;
            ComVariantHolder* ptr = pElements;
            if (remaining > 0u)
            {
                do
                {
                    // Chunks are capped at 536870911 elements so that chunk * 4 (2147483644) stays
                    // within both uint and int.
                    uint chunk = remaining >= 536870911u ? 536870911u : remaining;
                    ArchiveWrite(ar, ptr, chunk * 4u);
                    remaining -= chunk;
                    ptr = (ComVariantHolder*)((int)(chunk * 4u) + (nint)ptr);
                }
                while (remaining > 0u);
            }
        }
        else
        {
            uint remaining = (uint)nCount;
            ComVariantHolder* ptr = pElements;
            if (remaining > 0u)
            {
                do
                {
                    uint chunk = remaining >= 536870911u ? 536870911u : remaining;
                    uint bytes = chunk * 4u;
                    // A short read raises an archive exception, and the loop stops there.
                    if (ArchiveRead(ar, ptr, bytes) != bytes)
                    {
                        AfxThrowArchiveException(3, null);
                        break;
                    }
                    remaining -= chunk;
                    ptr = (ComVariantHolder*)((int)(chunk * 4u) + (nint)ptr);
                }
                while (remaining > 0u);
            }
        }
    }

    /// <summary>
    /// Frees the key BSTR, pushes the association onto the free list by pointing its next link at
    /// the old head, and decrements the count. When the count reaches zero, RemoveAllHashEntries is
    /// called.
    /// </summary>
    internal static unsafe void ReleaseHashEntry(HashTable* _this, HashTable.CAssoc* pAssoc)
    {
        SysFreeString((char*)*(int*)pAssoc);
        *(int*)((nint)pAssoc + 8) = *(int*)((nint)_this + 16);
        *(int*)((nint)_this + 16) = (int)pAssoc;
        *(int*)((nint)_this + 12) = *(int*)((nint)_this + 12) + -1;
        if (*(int*)((nint)_this + 12) == 0)
        {
            RemoveAllHashEntries(_this);
        }
    }

    internal static unsafe int BstrEqualsElement(ComVariantHolder* pElement1, ComBstr* pElement2)
    {
        if (pElement1 == null || pElement2 == null)
        {
            AfxThrowInvalidArgException();
        }
        // VarBstrCmp returns 1 for equal strings, so this yields 1 only on equality; both element
        // pointers must be non-null.
        return VarBstrCmp((char*)*(int*)pElement1, (char*)*(int*)pElement2, 1024u, 0u) == 1 ? 1 : 0;
    }

    /// <summary>
    /// Same chunked read and write scheme as ReadBstrArchive, applied to an array of 4-byte object
    /// pointers.
    /// </summary>
    internal static unsafe void ReadProjectManagerArchive(CArchive* ar, CProjectManager** pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((nint)ar + 24) & 1) == 0)
        {
            uint remaining = (uint)nCount;
            CProjectManager** ptr = pElements;
            if (remaining > 0u)
            {
                do
                {
                    uint chunk = remaining >= 536870911u ? 536870911u : remaining;
                    ArchiveWrite(ar, ptr, chunk * 4u);
                    remaining -= chunk;
                    ptr = (CProjectManager**)((int)(chunk * 4u) + (nint)ptr);
                }
                while (remaining > 0u);
            }
        }
        else
        {
            uint remaining = (uint)nCount;
            CProjectManager** ptr = pElements;
            if (remaining > 0u)
            {
                do
                {
                    uint chunk = remaining >= 536870911u ? 536870911u : remaining;
                    uint bytes = chunk * 4u;
                    if (ArchiveRead(ar, ptr, bytes) != bytes)
                    {
                        AfxThrowArchiveException(3, null);
                        break;
                    }
                    remaining -= chunk;
                    ptr = (CProjectManager**)((int)(chunk * 4u) + (nint)ptr);
                }
                while (remaining > 0u);
            }
        }
    }

    /// <summary>
    /// Frees any previous bucket array, then optionally allocates hashSize 4-byte slots and zeroes
    /// them; for example, 17 buckets take 68 bytes. The bucket count is stored even when nothing is
    /// allocated.
    /// </summary>
    internal static unsafe void InitializeHashTable(HashTable* _this, uint hashSize, int bAllocNow)
    {
        uint oldBlock = (uint)(*(int*)((nint)_this + 4));
        if (oldBlock != 0u)
        {
            FreeNativeArray((void*)oldBlock);
            *(int*)((nint)_this + 4) = 0;
        }
        if (bAllocNow != 0)
        {
            uint blockSize;
            // When hashSize * 4 would exceed uint, the request is raised to uint.MaxValue rather
            // than wrapping to a small size.
            if (hashSize <= 1073741823u)
            {
                blockSize = hashSize << 2;
            }
            else
            {
                blockSize = uint.MaxValue;
            }
            void* pvBlock = AllocateNativeArray(blockSize);
            *(int*)((nint)_this + 4) = (int)pvBlock;
            if (pvBlock == null)
            {
                AfxThrowInvalidArgException();
            }
            memset(pvBlock, 0, hashSize << 2);
        }
        *(int*)((nint)_this + 8) = (int)hashSize;
    }

    /// <summary>
    /// Same bucket-array setup as InitializeHashTable, for a table type with the same field
    /// offsets.
    /// </summary>
    internal static unsafe void InitializeHashTableWithHandle(HashTableWithHandle* _this, uint hashSize, int bAllocNow)
    {
        uint oldBlock = (uint)(*(int*)((nint)_this + 4));
        if (oldBlock != 0u)
        {
            FreeNativeArray((void*)oldBlock);
            *(int*)((nint)_this + 4) = 0;
        }
        if (bAllocNow != 0)
        {
            uint blockSize;
            if (hashSize <= 1073741823u)
            {
                blockSize = hashSize << 2;
            }
            else
            {
                blockSize = uint.MaxValue;
            }
            void* pvBlock = AllocateNativeArray(blockSize);
            *(int*)((nint)_this + 4) = (int)pvBlock;
            if (pvBlock == null)
            {
                AfxThrowInvalidArgException();
            }
            memset(pvBlock, 0, hashSize << 2);
        }
        *(int*)((nint)_this + 8) = (int)hashSize;
    }

    /// <summary>
    /// This two-argument delete has an empty body, so calling it frees nothing.
    /// </summary>
    internal static unsafe void delete(void* memory, void* place)
    {
    }

    internal static unsafe bool BstrLessThan(ComBstr* _this, ComBstr* bstrSrc)
    {
        // VarBstrCmp returns 0 when the first string sorts before the second, so this is a strict
        // less-than.
        return VarBstrCmp((char*)*(int*)_this, (char*)*(int*)bstrSrc, 1024u, 0u) == 0;
    }

    /// <summary>
    /// When both wrappers already hold the same BSTR pointer, nothing happens, so the old string is
    /// never freed before it is copied. Otherwise the old string is freed, src is copied, and a
    /// null copy of a non-null source raises the out-of-memory HRESULT.
    /// </summary>
    internal static unsafe ComBstr* AssignComBstr(ComBstr* _this, ComBstr* src)
    {
        uint oldBstr = (uint)(*(int*)_this);
        if ((int)oldBstr != *(int*)src)
        {
            SysFreeString((char*)oldBstr);
            char* copy = CopyComBstrToBstr(src);
            *(int*)_this = (int)copy;
            if (*(int*)src != 0 && copy == null)
            {
                ThrowForHResult(-2147024882);
            }
        }
        return _this;
    }

    internal static unsafe int MatchNarrowKey(ComStringBuffer* pElement1, sbyte** pElement2)
    {
        if (pElement1 == null || pElement2 == null)
        {
            AfxThrowInvalidArgException();
        }
        sbyte* ptr = (sbyte*)*(int*)pElement2;
        // Returns 1 when CompareNarrowString reports a match (0) against the string that pElement2
        // points to.
        return CompareNarrowString(pElement1, ptr) == 0 ? 1 : 0;
    }

    internal static unsafe void FreeNarrowBuffer(NarrowStringBuffer* _this)
    {
        free((void*)*(int*)_this);
    }

    /// <summary>
    /// The buffer's pointer at offset 0 either targets the inline storage at offset 4 or a malloc
    /// block, and only the malloc case is freed.
    /// </summary>
    internal static unsafe void ReleaseNarrowBufferIfHeap(NarrowStringBuffer* _this)
    {
        if (!(*(int*)_this == (nint)_this + 4))
        {
            FreeNarrowBuffer(_this);
        }
    }

    internal static unsafe void AllocateNarrowBuffer(NarrowStringBuffer* _this, uint nBytes)
    {
        sbyte* p = (sbyte*)malloc(nBytes);
        if (p == null)
        {
            ThrowForHResult(-2147024882);
        }
        *(int*)_this = (int)p;
    }

    /// <summary>
    /// Requests above 128 bytes go to the heap; 128 bytes or fewer use the inline storage. For
    /// example, 200 bytes are allocated with malloc and 100 bytes stay inline.
    /// </summary>
    internal static unsafe sbyte* GetNarrowBuffer(NarrowStringBuffer* _this, uint nBytes)
    {
        if (nBytes > 128u)
        {
            AllocateNarrowBuffer(_this, nBytes);
        }
        else
        {
            *(int*)_this = (int)((nint)_this + 4);
        }
        return (sbyte*)*(int*)_this;
    }

    internal static unsafe void FreeWideBuffer(WideStringBuffer* _this)
    {
        free((void*)*(int*)_this);
    }

    internal static unsafe void ReleaseWideBufferIfHeap(WideStringBuffer* _this)
    {
        if (!(*(int*)_this == (nint)_this + 4))
        {
            FreeWideBuffer(_this);
        }
    }

    internal static unsafe void AllocateWideBuffer(WideStringBuffer* _this, uint nBytes)
    {
        char* p = (char*)malloc(nBytes);
        if (p == null)
        {
            ThrowForHResult(-2147024882);
        }
        *(int*)_this = (int)p;
    }

    /// <summary>
    /// Multiplies in 64 bits and raises an overflow HRESULT when the product exceeds uint; for
    /// example, 0x80000000 * 2 overflows, while 1000 * 2 returns 2000.
    /// </summary>
    internal static uint MultiplyChecked(uint tLeft, uint tRight)
    {
        ulong product = (ulong)tLeft * tRight;
        uint result = 0;
        if (product <= uint.MaxValue)
        {
            result = (uint)product;
        }
        else
        {
            ThrowForHResult(-2147024362);
        }
        return result;
    }

    /// <summary>
    /// The element count is converted to bytes with an overflow check before the 128-byte inline
    /// limit is applied: 64 characters (128 bytes) stay inline, and 65 (130 bytes) go to the heap.
    /// </summary>
    internal static unsafe char* GetWideBuffer(WideStringBuffer* _this, uint nElements)
    {
        uint nBytes = MultiplyChecked(nElements, 2u);
        if (nBytes > 128u)
        {
            AllocateWideBuffer(_this, nBytes);
        }
        else
        {
            *(int*)_this = (int)((nint)_this + 4);
        }
        return (char*)*(int*)_this;
    }

    internal static int GetLastWin32ErrorHResult()
    {
        uint dwErrCode = GetLastError();
        uint hr;
        // Values that are zero or negative as an int, including ones that already look like
        // HRESULTs, pass through unchanged; positive codes keep their low 16 bits under
        // 0x80070000, so code 5 becomes 0x80070005.
        if ((int)dwErrCode <= 0)
        {
            hr = dwErrCode;
        }
        else
        {
            hr = (dwErrCode & 65535u) | 2147942400u;
        }
        return (int)hr;
    }

    /// <summary>
    /// A null source leaves the wrapper null; otherwise a failed SysAllocString raises the
    /// out-of-memory HRESULT.
    /// </summary>
    internal static unsafe ComBstr* InitializeComBstr(ComBstr* _this, char* pSrc)
    {
        if (pSrc == null)
        {
            *(int*)_this = 0;
        }
        else
        {
            char* ptr = SysAllocString(pSrc);
            *(int*)_this = (int)ptr;
            if (ptr == null)
            {
                ThrowForHResult(-2147024882);
            }
        }
        return _this;
    }

    internal static unsafe ComBstr* InitializeComBstr(ComBstr* _this, sbyte* pSrc)
    {
        if (pSrc != null)
        {
            // A length of -1 converts the whole zero-terminated narrow string.
            char* ptr = A2WBSTR(pSrc, -1);
            *(int*)_this = (int)ptr;
            if (ptr == null)
            {
                ThrowForHResult(-2147024882);
                *(int*)_this = 0;
            }
        }
        else
        {
            *(int*)_this = 0;
        }
        return _this;
    }

    internal static unsafe void FreeComBstr(ComBstr* _this)
    {
        SysFreeString((char*)*(int*)_this);
    }

    /// <summary>
    /// The copy is made by byte length rather than by character, so embedded zero characters and
    /// odd byte counts are preserved; a null BSTR gives null.
    /// </summary>
    internal static unsafe char* CopyComBstrToBstr(ComBstr* _this)
    {
        uint bstr = (uint)(*(int*)_this);
        if (bstr == 0u)
        {
            return null;
        }
        return SysAllocStringByteLen((sbyte*)bstr, SysStringByteLen((char*)bstr));
    }

    /// <summary>
    /// Same copy-and-check as AssignComBstr, but with no old value to free, so _this is treated as
    /// uninitialized.
    /// </summary>
    internal static unsafe ComBstr* InitializeComBstr(ComBstr* _this, ComBstr* src)
    {
        char* copy = CopyComBstrToBstr(src);
        *(int*)_this = (int)copy;
        if (*(int*)src != 0 && copy == null)
        {
            ThrowForHResult(-2147024882);
        }
        return _this;
    }

    internal static unsafe void* AllocateObjectMemory(uint nSize)
    {
        return @new(nSize);
    }

    internal static unsafe void DisposeObjectStub(CObject* _this)
    {
    }

    /// <summary>
    /// The out-of-memory HRESULT is routed to the memory exception, and every other HRESULT goes to
    /// AfxThrowOleException.
    /// </summary>
    internal static void ThrowForHResult(int hr)
    {
        if (hr == -2147024882)
        {
            AfxThrowMemoryException();
        }
        AfxThrowOleException(hr);
    }

    internal static unsafe void FreeMemory(void* p)
    {
        delete(p);
    }

    internal static unsafe void SerializeObjectStub(CObject* _this, CArchive* ar)
    {
    }

    internal static unsafe void ReleaseObjectStub(CObject* _this)
    {
    }

    internal static unsafe void DumpObjectStub(CObject* _this, CDumpContext* dc)
    {
    }

    /// <summary>
    /// Rows are split on ';' and columns on ','. Short rows are padded with zeros up to the widest
    /// row, so "1,2;3" becomes the 2x2 matrix [[1,2],[3,0]].
    /// </summary>
    internal static MatrixDataObject ParseMatrix(string strValue)
    {
        string[] rows = strValue.Split(new char[1] { ';' });
        int rowCount = rows.Length;
        List<double[]> list = new List<double[]>();
        int columnCount = 0;
        for (int i = 0; i < rows.Length; i++)
        {
            double[] row = ParseVector(rows[i]);
            list.Add(row);
            if (row.Length > columnCount)
            {
                columnCount = row.Length;
            }
        }
        double[,] matrix = new double[rowCount, columnCount];
        for (int r = 0; r < rowCount; r++)
        {
            int count = list[r].Length;
            for (int c = 0; c < count; c++)
            {
                matrix[r, c] = list[r][c];
            }
        }
        return new MatrixDataObject(matrix);
    }

    internal static double[] ParseVector(string strValue)
    {
        // An empty string still splits into one empty part, so every row yields at least one
        // element, which is handed to the converter.
        string[] parts = strValue.Split(new char[1] { ',' });
        Func<string, double> converter = new Func<string, double>(new StringToDoubleConverter().Select);
        return parts.Select(converter).ToArray();
    }

    /// <summary>
    /// Matches the enum's text case-insensitively: "Input1" maps to "Yes", "None" maps to "No", and
    /// anything else maps to an empty string. YesNoToTrendRate performs the reverse mapping.
    /// </summary>
    internal static object TrendRateToYesNo(TrendRate input)
    {
        if (string.Compare(input.ToString(), "Input1", true) == 0)
        {
            return "Yes";
        }
        if (string.Compare(input.ToString(), "None", true) == 0)
        {
            return "No";
        }
        return string.Empty;
    }

    /// <summary>
    /// NaN becomes an empty string and infinities become text; every other value is returned as a
    /// boxed double. ObjectToDouble maps an empty string back to NaN.
    /// </summary>
    internal static object DoubleToDisplayValue(double input)
    {
        if (double.IsNaN(input))
        {
            return string.Empty;
        }
        if (double.IsPositiveInfinity(input))
        {
            return "Infinity";
        }
        if (double.IsNegativeInfinity(input))
        {
            return "-Infinity";
        }
        return input;
    }

    internal static bool AllFieldsPresent(string s, string m, string t, string p, string sh, string et)
    {
        bool result;
        // Each of the six values must be both non-null and nonempty.
        if (!string.IsNullOrEmpty(s) && !string.IsNullOrEmpty(m) && !string.IsNullOrEmpty(t) && !string.IsNullOrEmpty(p) && !string.IsNullOrEmpty(sh) && !string.IsNullOrEmpty(et))
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Looks at the direct SimpleProperty and ComplexProperty children, with the simple ones
    /// enumerated first; Union drops any element listed twice. The target is removed only if some
    /// RPID property's value equals rpid_.
    /// </summary>
    internal static void RemoveMatchingProperty(XElement xdo, string propname_, string rpid_)
    {
        IEnumerable<XElement> simpleProperties = xdo.Elements("SimpleProperty");
        IEnumerable<XElement> complexProperties = xdo.Elements("ComplexProperty");
        IEnumerable<XElement> properties = simpleProperties.Union<XElement>(complexProperties);
        string foundRpid = null;
        XElement foundProperty = null;
        using (IEnumerator<XElement> enumerator = properties.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                XElement property = enumerator.Current;
                // Every property element must carry a Name attribute, because its Value is read
                // unconditionally.
                string name = property.Attribute("Name").Value;
                if (name == "RPID")
                {
                    foundRpid = property.Value;
                }
                else if (name == propname_)
                {
                    foundProperty = property;
                }
                // The check runs after every element, so the RPID property and the target can
                // appear in either order. If several RPID properties exist, the most recent value
                // seen is the one compared.
                if (foundRpid != null && foundProperty != null && foundRpid == rpid_)
                {
                    foundProperty.Remove();
                    // The loop stops right after Remove, so the enumeration does not continue over
                    // a tree that has just changed.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// An empty or null prefix returns the suffix alone; otherwise the result is prefix + sep +
    /// suffix, so ("A", "B", " ") gives "A B".
    /// </summary>
    internal static string JoinPrefix(string prefix, string suffix, string sep)
    {
        string result;
        if (string.IsNullOrEmpty(prefix))
        {
            result = suffix;
        }
        else
        {
            result = prefix + sep + suffix;
        }
        return result;
    }

    internal static void AddIfAbsent(Dictionary<string, XElement> dict, string name, XElement data)
    {
        if (!dict.ContainsKey(name))
        {
            dict.Add(name, data);
        }
    }

    /// <summary>
    /// Complex property names are joined with spaces, and simple property names are appended with "
    /// | ". For example, Outer, then Inner, then simple X gives the key "Outer Inner | X".
    /// </summary>
    internal static void CollectPropertiesRecursive(XElement xelement, Dictionary<string, XElement> dict, string prefix)
    {
        if (xelement != null)
        {
            // Nested complex properties are walked before the direct simple ones, and AddIfAbsent
            // keeps the first entry for a key, so a key reached first through a nested path wins.
            foreach (XElement current in xelement.Elements("ComplexProperty"))
            {
                string value = current.Attribute("Name").Value;
                string prefix2 = JoinPrefix(prefix, value, " ");
                CollectPropertiesRecursive(current, dict, prefix2);
            }
            foreach (XElement current2 in xelement.Elements("SimpleProperty"))
            {
                string value2 = current2.Attribute("Name").Value;
                AddIfAbsent(dict, JoinPrefix(prefix, value2, " | "), current2);
            }
        }
    }

    /// <summary>
    /// Only direct SimpleProperty children of typed DataObject elements are collected, under the
    /// key "type | name"; objects of type "Not_Set" are skipped and nesting is not followed.
    /// </summary>
    internal static void CollectDataObjectProperties(XElement xelement, Dictionary<string, XElement> dict)
    {
        if (xelement != null)
        {
            foreach (XElement current in xelement.Elements("DataObject"))
            {
                string value = current.Attribute("eDataObjectType").Value;
                if (value != "Not_Set")
                {
                    foreach (XElement current2 in current.Elements("SimpleProperty"))
                    {
                        string value2 = current2.Attribute("Name").Value;
                        AddIfAbsent(dict, JoinPrefix(value, value2, " | "), current2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Null and empty strings give NaN, and other strings are parsed with double.Parse. Any other
    /// object must be a boxed double, because the cast only unboxes.
    /// </summary>
    internal static double ObjectToDouble(object obj)
    {
        double result;
        if (obj == null)
        {
            result = double.NaN;
        }
        else if (obj.GetType() == typeof(string))
        {
            string text = (string)obj;
            if (text == string.Empty)
            {
                result = double.NaN;
            }
            else
            {
                result = double.Parse(text);
            }
        }
        else
        {
            result = (double)obj;
        }
        return result;
    }

    /// <summary>
    /// obj must be non-null. A double is truncated toward zero, so 3.9 gives 3 and -3.9 gives -3;
    /// an int is unboxed, and anything else is parsed from its ToString text.
    /// </summary>
    internal static int ObjectToInt(object obj)
    {
        int result;
        if (obj.GetType() == typeof(double))
        {
            result = (int)(double)obj;
        }
        else if (obj.GetType() == typeof(int))
        {
            result = (int)obj;
        }
        else
        {
            result = int.Parse(obj.ToString());
        }
        return result;
    }

    internal static TrendRate YesNoToTrendRate(object obj)
    {
        string value;
        // obj must be a string or null; null matches neither word and becomes an empty TrendRate
        // value.
        string text = (string)obj;
        if (string.Compare(text, "Yes", true) == 0)
        {
            value = "Input1";
        }
        else if (string.Compare(text, "No", true) == 0)
        {
            value = "None";
        }
        else
        {
            value = string.Empty;
        }
        TrendRate result = new TrendRate(value);
        return result;
    }

    /// <summary>
    /// value must be non-null; only boxed doubles can report NaN, so every other type returns
    /// false.
    /// </summary>
    internal static bool IsNaNObject(object value)
    {
        bool result;
        if (value.GetType() == typeof(double))
        {
            result = double.IsNaN((double)value);
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// A 2-D array fills dobj at zero-based (row, column) positions whatever its lower bounds are;
    /// for example, a 1-based 2x3 array lands at (0,0) through (1,2). Any other rank is read with a
    /// single index and written into row 0 across columns.
    /// </summary>
    internal static void FillDataObjectFromArray(Array arr, DataObject dobj)
    {
        if (arr != null)
        {
            int rank = arr.Rank;
            if (rank != 0)
            {
                int lowerBound = arr.GetLowerBound(0);
                int upperBound = arr.GetUpperBound(0);
                int index = lowerBound;
                if (lowerBound <= upperBound)
                {
                    int row = 0;
                    do
                    {
                        if (rank == 2)
                        {
                            int lowerBound2 = arr.GetLowerBound(1);
                            int upperBound2 = arr.GetUpperBound(1);
                            int index2 = lowerBound2;
                            if (lowerBound2 <= upperBound2)
                            {
                                int column = 0;
                                do
                                {
                                    dobj.SetAt(row, column, arr.GetValue(index, index2));
                                    index2++;
                                    column++;
                                }
                                while (index2 <= upperBound2);
                            }
                        }
                        else
                        {
                            dobj.SetAt(0, row, arr.GetValue(index));
                        }
                        index++;
                        row++;
                    }
                    while (index <= upperBound);
                }
            }
        }
    }

    internal static unsafe void ClearOleVariant(COleVariant* _this)
    {
        VariantClear((tagVARIANT*)_this);
    }

    /// <summary>
    /// The variant type field is set to 0 before assignment, so the assignment does not treat
    /// uninitialized memory as a value to release.
    /// </summary>
    internal static unsafe COleVariant* InitOleVariantFromString(COleVariant* _this, sbyte* lpszSrc)
    {
        *(short*)_this = 0;
        AssignOleVariantString(_this, lpszSrc);
        return _this;
    }

    internal static unsafe void ClearOleSafeArray(COleSafeArray* _this)
    {
        VariantClear((tagVARIANT*)_this);
    }

    /// <summary>
    /// The file map is embedded at offset 4 of the manager.
    /// </summary>
    internal static unsafe CProject* GetProjectFromDfl(CDFLManager* _this)
    {
        return GetProjectFromFileMap((CMapRefToFS*)((nint)_this + 4));
    }

    internal static unsafe CDataTable* GetDataTableByKey(DataTableMap* _this, CObjectName* key)
    {
        ParseMultiName(key);
        return null;
    }

    /// <summary>
    /// Same chunked read and write scheme as ReadBstrArchive, applied to an array of table
    /// pointers.
    /// </summary>
    internal static unsafe void ReadDataTableArchive(CArchive* ar, CDataTable** pElements, int nCount)
    {
        if (nCount != 0 && pElements == null)
        {
            AfxThrowInvalidArgException();
        }
        if ((*(int*)((nint)ar + 24) & 1) == 0)
        {
            uint remaining = (uint)nCount;
            CDataTable** ptr = pElements;
            if (remaining > 0u)
            {
                do
                {
                    uint chunk = remaining >= 536870911u ? 536870911u : remaining;
                    ArchiveWrite(ar, ptr, chunk * 4u);
                    remaining -= chunk;
                    ptr = (CDataTable**)((int)(chunk * 4u) + (nint)ptr);
                }
                while (remaining > 0u);
            }
        }
        else
        {
            uint remaining = (uint)nCount;
            CDataTable** ptr = pElements;
            if (remaining > 0u)
            {
                do
                {
                    uint chunk = remaining >= 536870911u ? 536870911u : remaining;
                    uint bytes = chunk * 4u;
                    if (ArchiveRead(ar, ptr, bytes) != bytes)
                    {
                        AfxThrowArchiveException(3, null);
                        break;
                    }
                    remaining -= chunk;
                    ptr = (CDataTable**)((int)(chunk * 4u) + (nint)ptr);
                }
                while (remaining > 0u);
            }
        }
    }

    /// <summary>
    /// Same bucket-array setup as InitializeHashTable, for another table type with the same
    /// offsets.
    /// </summary>
    internal static unsafe void InitializeHashTableAlt(HashTableAlt* _this, uint hashSize, int bAllocNow)
    {
        uint oldBlock = (uint)(*(int*)((nint)_this + 4));
        if (oldBlock != 0u)
        {
            FreeNativeArray((void*)oldBlock);
            *(int*)((nint)_this + 4) = 0;
        }
        if (bAllocNow != 0)
        {
            uint blockSize;
            if (hashSize <= 1073741823u)
            {
                blockSize = hashSize << 2;
            }
            else
            {
                blockSize = uint.MaxValue;
            }
            void* pvBlock = AllocateNativeArray(blockSize);
            *(int*)((nint)_this + 4) = (int)pvBlock;
            if (pvBlock == null)
            {
                AfxThrowInvalidArgException();
            }
            memset(pvBlock, 0, hashSize << 2);
        }
        *(int*)((nint)_this + 8) = (int)hashSize;
    }

    internal static unsafe CWinApp* AfxGetApp()
    {
        // Reads the application pointer from offset 4 of the module state.
        return (CWinApp*)*(int*)((nint)AfxGetModuleState() + 4);
    }

    internal static unsafe CWaitCursor* StartWaitCursor(CWaitCursor* _this)
    {
        BeginWaitCursor(AfxGetApp());
        return _this;
    }

    internal static unsafe void DisposeExceptionStub(CException* _this)
    {
    }

    /// <summary>
    /// Hashes the BSTR by starting at 5381 and computing hash * 33 + ch for each character until
    /// the terminator, wrapping mod 2^32. For example, "ab" gives 5381*33+97 = 177670, then
    /// 177670*33+98 = 5863208. The key's BSTR must be non-null.
    /// </summary>
    internal static unsafe uint HashComBstrKey(ComBstr* key)
    {
        char* ptr = (char*)*(int*)key;
        uint hash = 5381u;
        uint ch = *(ushort*)ptr;
        if (ch != 0u)
        {
            do
            {
                ptr = (char*)((nint)ptr + 2);
                hash = hash * 33u + ch;
                ch = *(ushort*)ptr;
            }
            while (ch != 0u);
        }
        return hash;
    }

    internal static unsafe void CleanUpExceptionLink(AFX_EXCEPTION_LINK* _this)
    {
        AfxTryCleanup();
    }

    internal static unsafe CDataTable* LookupDataTableByName(CMapRefToTable* _this, CObjectName* objKey)
    {
        // The project pointer at offset 28 is passed both to build the table key and as the
        // project to search.
        return LookupTableInProject(
            GetTableKey(objKey, (CProject*)*(int*)((nint)_this + 28)),
            (CProject*)*(int*)((nint)_this + 28),
            GetProjectName(objKey)
        );
    }

    internal static unsafe CProject* GetProjectFromFileMap(CMapRefToFS* _this)
    {
        // The static currentProject is refreshed through UpdateCurrentProject only while
        // currentProjectLoaded is 0; otherwise the cached value is returned.
        if (currentProjectLoaded == 0)
        {
            UpdateCurrentProject(_this);
        }
        return currentProject;
    }

    internal static unsafe ushort GetLayerNameIndex(CNameResolver* _this, sbyte* layerName)
    {
        // The resolver holds three lookup maps, at offsets 4 (layers), 32 (tables) and 60
        // (cumulation modes).
        return LookupLayerIndex((LayerNameMap*)((nint)_this + 4), layerName);
    }

    internal static unsafe int GetTableNameIndex(CNameResolver* _this, sbyte* tableName)
    {
        return LookupTableIndex((TableNameMap*)((nint)_this + 32), tableName);
    }

    internal static unsafe CUMULATION_MODE GetCumulationMode(CNameResolver* _this, sbyte* name)
    {
        return LookupCumulationMode((ComplexNameMap*)((nint)_this + 60), name);
    }
}
