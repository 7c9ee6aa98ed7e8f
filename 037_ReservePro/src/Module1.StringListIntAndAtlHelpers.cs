/*
 * Low-level helpers that work on raw pointers for containers, allocators, archives, Win32 handles
 * and ATL or MFC objects, plus one routine that builds statistics options for a Project. Iterator
 * and node helpers keep their position in the object's first 8-byte word. They step by a fixed 32
 * bytes and find node values 16 bytes past a node's start. Allocation helpers check the element
 * count against a cap before multiplying by the element size. They then pick AllocateLargeBlock or
 * @new at a 4096-byte threshold. The checked arithmetic helpers return 0 on success or the
 * negative code -2147024362 on overflow, and the copy helpers pass CRT-style error codes to
 * AfxCrtErrorCheck, which turns them into AFX exceptions.
 */
using Prirebex.Model.Interface;
using Solrotec.ReservePro.ObjectModel;

using System.Collections.Generic;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal static unsafe void DestroyRawPointer(sbyte** _Obj)
    {
    }

    /// <summary>
    /// Returns its argument unchanged, so the count it gets is the count it reports.
    /// </summary>
    internal static ulong IdentityCount2(ulong _Len) => _Len;

    /// <summary>
    /// Steps the iterator by adding 32 to its first 8-byte word, which holds the current element
    /// address. For example, 1000 becomes 1032. It returns the same iterator so calls can be
    /// chained.
    /// </summary>
    internal static unsafe std.StringIterator* AdvanceIterator(std.StringIterator* self)
    {
        *(long*)self += 32;
        return self;
    }

    /// <summary>
    /// Reads the pointer stored in the iterator's first word and does not change the iterator.
    /// </summary>
    internal static unsafe std.ContainerBase* GetIteratorTarget(std.StringIterator* self) => *(std.ContainerBase**)self;

    /// <summary>
    /// Two iterators compare unequal only when their first 8-byte words differ; anything stored
    /// after that word is not compared.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IteratorNotEquals(std.IteratorPointer* self, std.IteratorPointer* _Right) => *(long*)self != *(long*)_Right;

    internal static unsafe std.NodeIterator* GetNodeHead(std.NodeHeadRef* self) => *(std.NodeIterator**)self;

    internal static unsafe CProjectNodeInfo* GetProjectNode(std.ProjectNodeRef* self) => *(CProjectNodeInfo**)self;

    internal static unsafe void FillStringRange(std.StringAllocator* self, short* _First, short* _Last)
    {
    }

    internal static unsafe void DestroyStringRange(std.StringAllocator* self, short* _First, short* _Last)
    {
    }

    /// <summary>
    /// Delegates to cng after reinterpreting the allocator as a CharAllocator; the tag argument
    /// only selects this overload and is not read.
    /// </summary>
    internal static unsafe short* UninitializedFillString(std.StringAllocator* self, short* _Dest, ulong _Count, std._Value_init_tag tag) => cng(_Dest, _Count, (std.CharAllocator*)self);

    internal static unsafe CStatInfo* GetStatInfo(std.StatInfoRef* self) => *(CStatInfo**)self;

    /// <summary>
    /// Copies only the first 8-byte word of the node iterator into target, so target then points at
    /// the same position, and returns target.
    /// </summary>
    internal static unsafe std.StringIterator* CopyIteratorFrom(std.NodeIterator* self, std.StringIterator* target)
    {
        *(long*)target = *(long*)self;
        return target;
    }

    internal static unsafe void ClearRange(std.BlockAllocator* self, std.StringAllocator* _First, std.StringAllocator* _Last)
    {
    }

    /// <summary>
    /// Same pattern as UninitializedFillString, but for 24-byte blocks: delegates to cni with the
    /// allocator reinterpreted as a NodeAllocator.
    /// </summary>
    internal static unsafe std.StringAllocator* UninitializedFillBlock(std.BlockAllocator* self, std.StringAllocator* _Dest, ulong _Count, std._Value_init_tag tag) => cni(_Dest, _Count, (std.NodeAllocator*)self);

    internal static unsafe std.NodeAllocator* GetAllocatorRef(std.NodeAllocator* self) => self;

    internal static unsafe std.ContainerBaseRef* GetBaseRef(std.ContainerBaseRef* self) => self;

    /// <summary>
    /// Stores _Parg as the iterator's position; _Pvector is not read.
    /// </summary>
    internal static unsafe std.StringIterator* InitIteratorFromContainer(std.StringIterator* self, std.ContainerBase* _Parg, std._Container_base0* _Pvector)
    {
        *(std.ContainerBase**)self = _Parg;
        return self;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IteratorEquals(std.IteratorPointer* self, std.IteratorPointer* _Right) => *(long*)self == *(long*)_Right;

    /// <summary>
    /// Uses the same 32-byte step as AdvanceIterator, so both iterator types walk elements at the
    /// same stride.
    /// </summary>
    internal static unsafe std.IteratorPointer* AdvanceIteratorForward(std.IteratorPointer* self)
    {
        *(long*)self += 32;
        return self;
    }

    internal static unsafe std.ContainerBase* GetIteratorContainer(std.IteratorPointer* self) => *(std.ContainerBase**)self;

    /// <summary>
    /// Like InitIteratorFromContainer, it keeps only _Parg and ignores _Pvector.
    /// </summary>
    internal static unsafe std.IteratorPointer* InitIteratorFromParent(std.IteratorPointer* self, std.ContainerBase* _Parg, std._Container_base0* _Pvector)
    {
        *(std.ContainerBase**)self = _Parg;
        return self;
    }

    internal static unsafe std.CharAllocator* CastToStringAllocator(std.StringAllocator* self) => (std.CharAllocator*)self;

    internal static unsafe void ResetIterator(std.IteratorPointer* self, std.IteratorPointer* _Right)
    {
    }

    internal static unsafe std.CharAllocator* CastToVectorAllocator(std.VectorAllocator* self) => (std.CharAllocator*)self;

    internal static unsafe std.DoubleIterator* ForwardPointer(std.DoubleIterator* _Arg) => _Arg;

    internal static unsafe double** ForwardDoublePointerRef(double** _Arg) => _Arg;

    internal static unsafe std.NodeBlockAllocator* ForwardAllocator(std.NodeBlockAllocator* _Arg) => _Arg;

    /// <summary>
    /// Frees the node by passing 24 to delete; AllocateNodes sizes nodes at 24 bytes each, so the
    /// two must stay in step. The allocator argument is not read.
    /// </summary>
    internal static unsafe void DeallocateNode(std.NodeBlockAllocator* _Al, std.NodePointer* _Ptr) => delete(_Ptr, 24ul);

    internal static unsafe void ReleaseNodePointer(std.NodePointer** _Obj)
    {
    }

    internal static unsafe std.StringAllocator* ForwardStringPointer(std.StringAllocator* _Ptr) => _Ptr;

    /// <summary>
    /// Hands the buffer to cpa; the allocator argument is not read.
    /// </summary>
    internal static unsafe void DeallocateBuffer(std.NodeAllocator* allocator, std.StringAllocator* _Ptr) => cpa(_Ptr);

    /// <summary>
    /// Copies the pointer value only; the node it points to is not copied.
    /// </summary>
    internal static unsafe void CopyNodePointer(std.NodePointer** _Obj, std.NodePointer** _Val) => *_Obj = *_Val;

    /// <summary>
    /// Stores the new pointer and returns the one it replaced, so the caller takes over the old
    /// value.
    /// </summary>
    internal static unsafe std.NodePointer* ExchangeNodePointer(std.NodePointer** _Val, std.NodePointer** _New_val)
    {
        var result = *_Val;
        *_Val = *_New_val;
        return result;
    }

    internal static unsafe void DestroyStringRangeAlloc(short* _First, short* _Last, std.CharAllocator* _Al)
    {
    }

    internal static unsafe std.ValueHolder* ForwardValue(std.ValueHolder* _Val) => _Val;

    /// <summary>
    /// The cap keeps the doubling from wrapping: 9223372036854775807 × 2 = 18446744073709551614,
    /// which still fits in a ulong. Larger counts go to ThrowAllocationTooLarge.
    /// </summary>
    internal static ulong CalculateStringBytes(ulong _Count)
    {
        if (_Count > 9223372036854775807ul)
        {
            ThrowAllocationTooLarge();
        }
        return _Count * 2;
    }

    /// <summary>
    /// Always runs cpa on the object. It then also passes the object with 24 to delete only when
    /// bit 0 of flags is set; other flag bits are ignored.
    /// </summary>
    internal static unsafe void* ReleaseBuffer(std.StringAllocator* self, uint flags)
    {
        cpa(self);
        if ((flags & 1u) != 0)
        {
            delete(self, 24ul);
        }
        return self;
    }

    internal static unsafe void ResetControlBlock(std.ControlBlock* self)
    {
    }

    /// <summary>
    /// The node pointer sits in the first word, and its value lies 16 bytes past the node's start.
    /// For example, a node at address 2000 gives 2016.
    /// </summary>
    internal static unsafe std.NodeValueData* GetNodeValueAddress(std.NodeValue* self) => (std.NodeValueData*)(*(byte**)self + 16);

    /// <summary>
    /// Pairs compare by the node address in their first word, not by the values they hold.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool PairNotEquals(std.PairValue* self, std.PairValue* _Right) => *(long*)self != *(long*)_Right;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NodeNotEquals(std.NodeCursor* self, std.NodeCursor* _Right) => *(long*)self != *(long*)_Right;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NodeEquals(std.NodeCursor* self, std.NodeCursor* _Right) => *(long*)self == *(long*)_Right;

    /// <summary>
    /// Uses the same 16-byte offset as GetNodeValueAddress, so both return the same address for the
    /// same node.
    /// </summary>
    internal static unsafe std.IteratorValue* GetNodeValueRef(std.NodeCursor* self) => (std.IteratorValue*)(*(byte**)self + 16);

    /// <summary>
    /// Delegates the copy of [_First, _Last) to _Dest to cqf with the allocator reinterpreted as a
    /// CharAllocator.
    /// </summary>
    internal static unsafe void CopyStringRange(std.StringAllocator* self, short* _First, short* _Last, short* _Dest) => cqf(_First, _Last, _Dest, (std.CharAllocator*)self);

    /// <summary>
    /// Returns the same cap that AllocateStringBuffer and CalculateStringBytes enforce before
    /// multiplying by 2.
    /// </summary>
    internal static unsafe ulong GetMaxStringCount(std.StringAllocator* self) => 9223372036854775807ul;

    internal static unsafe void FreeStringBuffer(std.StringAllocator* self) => cpa(self);

    /// <summary>
    /// Checks the element count against the cap before doubling it, so the byte count cannot wrap.
    /// </summary>
    internal static unsafe short* AllocateStringBuffer(std.CharAllocator* self, ulong _Count)
    {
        if (_Count > 9223372036854775807ul)
        {
            ThrowAllocationTooLarge();
        }
        var bytes = _Count * 2;
        // Requests of 4096 bytes or more go through AllocateLargeBlock and smaller ones through @new. A zero
        // count gives null rather than a zero-byte block. For example, 100 elements of 2 bytes is
        // 200 bytes and uses @new, while 2048 elements is exactly 4096 bytes and uses AllocateLargeBlock.
        void* result;
        if (bytes >= 4096)
        {
            result = AllocateLargeBlock(bytes);
        }
        else
        {
            result = (bytes != 0) ? @new(bytes) : null;
        }
        return (short*)result;
    }

    internal static unsafe void CopyBlockRange(std.BlockAllocator* self, std.StringAllocator* _First, std.StringAllocator* _Last, std.StringAllocator* _Dest) => cqh(_First, _Last, _Dest, (std.NodeAllocator*)self);

    /// <summary>
    /// Matches the cap enforced by AllocateBlockBuffer, AllocateNodes and CalculateBlockBytes.
    /// </summary>
    internal static unsafe ulong GetMaxBlockCount(std.BlockAllocator* self) => 768614336404564650ul;

    internal static unsafe std.StringAllocator* AllocateBlockBuffer(std.NodeAllocator* self, ulong _Count)
    {
        // The cap is ulong.MaxValue / 24, rounded down, so the byte count at line 195 cannot wrap.
        // Larger counts go to ThrowAllocationTooLarge instead.
        if (_Count > 768614336404564650ul)
        {
            ThrowAllocationTooLarge();
        }
        var bytes = _Count * 24;
        void* result;
        if (bytes >= 4096)
        {
            result = AllocateLargeBlock(bytes);
        }
        else
        {
            result = (bytes != 0) ? @new(bytes) : null;
        }
        return (std.StringAllocator*)result;
    }

    /// <summary>
    /// Copies only the node pointer in the first word into target and returns target.
    /// </summary>
    internal static unsafe std.NodeValue* CopyNodeValue(std.NodeValueSource* self, std.NodeValue* target)
    {
        *(long*)target = *(long*)self;
        return target;
    }

    /// <summary>
    /// Keeps only _Pnode as the position; _Plist is not read. InitPairWithHead and InitListIterator
    /// below work the same way.
    /// </summary>
    internal static unsafe std.NodeValue* InitNodeWithHead(std.NodeValue* self, std.NodeHead* _Pnode, std.ListHead* _Plist)
    {
        *(std.NodeHead**)self = _Pnode;
        return self;
    }

    internal static unsafe std.PairValue* InitPairWithHead(std.PairValue* self, std.NodeHead* _Pnode, std.ListHead* _Plist)
    {
        *(std.NodeHead**)self = _Pnode;
        return self;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool PairEquals(std.PairValue* self, std.PairValue* _Right) => *(long*)self == *(long*)_Right;

    internal static unsafe std.NodeValueData* GetPairValueAddress(std.PairValue* self) => (std.NodeValueData*)(*(byte**)self + 16);

    internal static unsafe std.ListIterator* InitListIterator(std.ListIterator* self, std.NodeHead* _Pnode, std.ListHead* _Plist)
    {
        *(std.NodeHead**)self = _Pnode;
        return self;
    }

    internal static unsafe std.CharAllocator* AsStringAllocator(std.StringAllocator* self) => (std.CharAllocator*)self;

    internal static unsafe void CopyStringRangeTagged(std.StringAllocator* self, short* _First, short* _Last, short* _Dest, std.TagUnused tag) => cqf(_First, _Last, _Dest, (std.CharAllocator*)self);

    internal static unsafe ulong GetMaxStringAllocCount(std.CharAllocator* allocator) => 9223372036854775807ul;

    internal static unsafe std.NodeAllocator* AsBlockAllocator(std.BlockAllocator* self) => (std.NodeAllocator*)self;

    internal static unsafe void CopyBlockRangeTagged(std.BlockAllocator* self, std.StringAllocator* _First, std.StringAllocator* _Last, std.StringAllocator* _Dest, std.TagUnused tag) => cqh(_First, _Last, _Dest, (std.NodeAllocator*)self);

    internal static unsafe ulong GetMaxBlockAllocCount(std.NodeAllocator* allocator) => 768614336404564650ul;

    /// <summary>
    /// Uses the same cap, 24-byte size and 4096-byte split as AllocateBlockBuffer. For example, 200
    /// nodes is 4800 bytes and uses AllocateLargeBlock. Blocks from here are freed through
    /// DeallocateNode.
    /// </summary>
    internal static unsafe std.NodePointer* AllocateNodes(std.NodeBlockAllocator* self, ulong _Count)
    {
        if (_Count > 768614336404564650ul)
        {
            ThrowAllocationTooLarge();
        }
        var bytes = _Count * 24;
        void* result;
        if (bytes >= 4096)
        {
            result = AllocateLargeBlock(bytes);
        }
        else
        {
            result = (bytes != 0) ? @new(bytes) : null;
        }
        return (std.NodePointer*)result;
    }

    internal static unsafe std.CharAllocator* AsVectorAllocator(std.VectorAllocator* self) => (std.CharAllocator*)self;

    internal static unsafe std.NodeAllocator* AsNodeAllocator(std.NodeAllocatorOwner* self) => (std.NodeAllocator*)self;

    internal static unsafe std.IteratorValue* ForwardIterator(std.IteratorValue* _Val) => _Val;

    internal static unsafe std.NodePointer* ExchangeNodeHead(std.NodePointer** _Val, std.NodePointer** _New_val)
    {
        var result = *_Val;
        *_Val = *_New_val;
        return result;
    }

    internal static unsafe void CopyNodeHead(std.NodePointer** _Obj, std.NodePointer** _Val) => *_Obj = *_Val;

    /// <summary>
    /// Writes the new value and returns the old one.
    /// </summary>
    internal static unsafe ulong ExchangeUlong(ulong* _Val, ulong* _New_val)
    {
        var result = *_Val;
        *_Val = *_New_val;
        return result;
    }

    internal static unsafe void CopyNodeLink(std.NodePointer** _Obj, std.NodePointer** _Val) => *_Obj = *_Val;

    internal static unsafe void DestroyIterator(std.NodeBlockAllocator* allocator, std.IteratorValue* _Ptr)
    {
    }

    internal static unsafe std.NodePointer** ForwardNodeRef(std.NodePointer** _Val) => _Val;

    internal static unsafe void* NodeRefToVoid(std.NodePointer** _It) => _It;

    internal static unsafe std.NodePointer** ForwardNodeLink(std.NodePointer** _Arg) => _Arg;

    internal static unsafe short* ForwardShortPointer(short* _Ptr) => _Ptr;

    internal static unsafe short* GetStringPointerValue(short** _Val) => *_Val;

    /// <summary>
    /// Same exchange as ExchangeNodePointer, except the new value is read through a void pointer
    /// and reinterpreted as a node pointer.
    /// </summary>
    internal static unsafe std.NodePointer* ExchangeNodeWithRaw(std.NodePointer** _Val, void** _New_val)
    {
        var result = *_Val;
        *_Val = (std.NodePointer*)*_New_val;
        return result;
    }

    /// <summary>
    /// 768614336404564650 × 24 = 18446744073709551600, just under ulong.MaxValue, so any count that
    /// passes the check multiplies without wrapping.
    /// </summary>
    internal static ulong CalculateBlockBytes(ulong _Count)
    {
        if (_Count > 768614336404564650ul)
        {
            ThrowAllocationTooLarge();
        }
        return _Count * 24;
    }

    internal static unsafe std.ListHead* ForwardListAllocator(std.ListHead* _Val) => _Val;

    internal static unsafe short* GetStringIteratorTarget(short** _It) => *_It;

    internal static unsafe std.StringAllocator* GetStringBufferTarget(std.StringAllocator** _It) => *_It;

    internal static unsafe double* ForwardDoubleValue(double* _Arg) => _Arg;

    /// <summary>
    /// Copies the double value into *_Ptr; the allocator argument is not read.
    /// </summary>
    internal static unsafe void AssignDouble(std.DoubleIterator* allocator, double* _Ptr, double* _Val) => *_Ptr = *_Val;

    internal static unsafe void* IteratorToVoid(std.IteratorValue* _It) => _It;

    internal static unsafe std.IteratorValue* ForwardIteratorRef(std.IteratorValue* _Arg) => _Arg;

    internal static unsafe std.NodePointer** ForwardNodeHeadRef(std.NodePointer** _Arg) => _Arg;

    internal static unsafe std.NodePointer** ForwardNodeTailRef(std.NodePointer** _Arg) => _Arg;

    internal static unsafe short* ForwardShortRef(short* _Arg) => _Arg;

    internal static unsafe std.StringAllocator* ForwardStringRef(std.StringAllocator* _Arg) => _Arg;

    internal static unsafe void* ShortToVoid(short* _It) => _It;

    internal static unsafe void* StringToVoid(std.StringAllocator* _It) => _It;

    internal static unsafe short* ForwardShortAlt(short* _Arg) => _Arg;

    internal static unsafe void AssignShort(std.CharAllocator* allocator, short* _Ptr, short* _Val) => *_Ptr = *_Val;

    internal static unsafe std.StringAllocator* ForwardBufferRef(std.StringAllocator* _Arg) => _Arg;

    /// <summary>
    /// Delegates the element assignment to cqw; the allocator argument is not read.
    /// </summary>
    internal static unsafe void AssignBlock(std.NodeAllocator* allocator, std.StringAllocator* _Ptr, std.StringAllocator* _Val) => cqw(_Ptr, _Val);

    internal static unsafe std.CharAllocator* ForwardStringAllocRef(std.CharAllocator* self) => self;

    internal static unsafe std.CharAllocator* ForwardStringAllocAlt(std.CharAllocator* _Arg) => _Arg;

    /// <summary>
    /// Returns the previous string pointer after storing the new one, which is read through a void
    /// pointer.
    /// </summary>
    internal static unsafe short* ExchangeShortPointer(short** _Val, void** _New_val)
    {
        var result = *_Val;
        *_Val = (short*)*_New_val;
        return result;
    }

    internal static unsafe std.CharAllocator* ForwardStringAllocThird(std.CharAllocator* _Arg) => _Arg;

    internal static unsafe short** ForwardShortPointerRef(short** _Arg) => _Arg;

    /// <summary>
    /// Treats any short read as an error. If ReadArchive returns fewer than nCount bytes,
    /// AfxThrowArchiveException is called with cause 3, so callers never see a partial buffer as
    /// success.
    /// </summary>
    internal static unsafe void ReadArchiveChecked(CArchive* archive, void* lpBuf, uint nCount)
    {
        if (ReadArchive(archive, lpBuf, nCount) != nCount)
        {
            AfxThrowArchiveException(3, null);
        }
    }

    /// <summary>
    /// Runs CopyBytesSafely and passes its code to AfxCrtErrorCheck. A failed copy therefore
    /// surfaces as an AFX exception rather than a return value.
    /// </summary>
    internal static unsafe void CopyMemoryChecked(void* _S1, ulong _S1max, void* _S2, ulong _N) => AfxCrtErrorCheck(CopyBytesSafely(_S1, _S1max, _S2, _N));

    /// <summary>
    /// Same as CopyMemoryChecked, but uses memmove_s's result.
    /// </summary>
    internal static unsafe void MoveMemoryChecked(void* _S1, ulong _S1max, void* _S2, ulong _N) => AfxCrtErrorCheck(memmove_s(_S1, _S1max, _S2, _N));

    /// <summary>
    /// Raises the exception with no arguments: the argument count is 0 and the argument array is
    /// null.
    /// </summary>
    internal static unsafe void RaiseSehException(uint dwExceptionCode, uint dwExceptionFlags) => RaiseException(dwExceptionCode, dwExceptionFlags, 0u, null);

    /// <summary>
    /// Copies _SourceSize bytes and returns 0 on success, or a nonzero code that is also stored in
    /// errno. The checks run in a fixed order, and a zero size returns 0 before the pointers are
    /// checked. So two null pointers with size 0 succeed.
    /// </summary>
    internal static unsafe int CopyBytesSafely(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
    {
        if (_SourceSize == 0)
        {
            return 0;
        }
        // A null destination or source sets errno to 22, calls _invalid_parameter_noinfo and
        // returns 22 without copying.
        if (_Destination == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        }
        if (_Source == null)
        {
            *_errno() = 22;
            _invalid_parameter_noinfo();
            return 22;
        }
        // The copy must fit: a destination of 10 bytes with a source size of 12 returns 34 and
        // copies nothing.
        if (_DestinationSize < _SourceSize)
        {
            *_errno() = 34;
            _invalid_parameter_noinfo();
            return 34;
        }
        // memmove copies correctly even when the two ranges overlap.
        memmove(_Destination, _Source, _SourceSize);
        return 0;
    }

    /// <summary>
    /// Returns 0 and 80 unchanged. Codes 22 and 34 go to AfxThrowInvalidArgException, and code 12
    /// falls through to AfxThrowMemoryException. CopyMemoryChecked and MoveMemoryChecked rely on
    /// this to turn copy errors into exceptions.
    /// </summary>
    internal static int AfxCrtErrorCheck(int error)
    {
        switch (error)
        {
            case 0:
            case 80:
                return error;
            case 12:
                break;
            case 22:
            case 34:
                AfxThrowInvalidArgException();
                break;
            default:
                AfxThrowInvalidArgException();
                AfxThrowInvalidArgException();
                break;
        }
        AfxThrowMemoryException();
        return error;
    }

    internal static unsafe void ResetRefCount(std._Ref_count_base* self)
    {
    }

    /// <summary>
    /// Returns null whatever type is asked for.
    /// </summary>
    internal static unsafe void* GetRefCountTypeInfo(std._Ref_count_base* self, type_info* type) => null;

    /// <summary>
    /// Returns true when every element equals the first. An empty array has nothing to compare and
    /// returns true. For example, {3, 3, 3} gives true, while {3, 4} gives false at index 1.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IDS_ARE_CONSISTENT(int[] ids)
    {
        // A null array throws NullReferenceException here, because Length is read before any
        // check.
        var count = ids.Length;
        if (count > 0)
        {
            var first = ids[0];
            // Starting at index 0 compares the first element with itself; that comparison always
            // passes.
            for (var index = 0; index < count; index++)
            {
                if (ids[index] != first)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Registers csn through _atexit_m, so it runs when the process exits.
    /// </summary>
    internal static unsafe void RegisterExitHandler() => _atexit_m(&csn);

    /// <summary>
    /// Copies each argument onto the matching property of a new StatItem and returns it.
    /// </summary>
    internal static StatItem CreateStatItem(StatTypeEnum statType, StatWeightEnum weight, int useLast, [MarshalAs(UnmanagedType.U1)] bool exclHiLow, int exclFirst, int exclLast, [MarshalAs(UnmanagedType.U1)] bool inclZeros)
    {
        var item = new StatItem();
        item.StatType = statType;
        item.Weight = weight;
        item.UseLast = useLast;
        item.ExclHiLow = exclHiLow;
        item.ExclFirst = exclFirst;
        item.ExclLast = exclLast;
        item.InclZeros = inclZeros;
        return item;
    }

    /// <summary>
    /// Builds five weighted averages and installs them on the project through SetStatOptions. The
    /// list keeps the order in which the items are added.
    /// </summary>
    internal static void ConfigureStatOptions(Project p)
    {
        var stats = new List<StatItem>(5);
        stats.Add(CreateStatItem(StatTypeEnum.Average, StatWeightEnum.Weighted, 0, false, 0, 0, false));
        // The UseLast values run 0, 7, 5, 5 and 3 across the five entries.
        stats.Add(CreateStatItem(StatTypeEnum.Average, StatWeightEnum.Weighted, 7, false, 0, 0, false));
        stats.Add(CreateStatItem(StatTypeEnum.Average, StatWeightEnum.Weighted, 5, false, 0, 0, false));
        // This is the only entry with ExclHiLow set, which sets it apart from the other entry that
        // uses the last 5.
        stats.Add(CreateStatItem(StatTypeEnum.Average, StatWeightEnum.Weighted, 5, true, 0, 0, false));
        stats.Add(CreateStatItem(StatTypeEnum.Average, StatWeightEnum.Weighted, 3, false, 0, 0, false));
        // Label abbreviation and ExcludeAPInStats are both switched on along with the list.
        var options = new StatOptions();
        options.AbbreviateLabels = true;
        options.ExcludeAPInStats = true;
        options.Stats = stats;
        p.SetStatOptions(options);
    }

    /// <summary>
    /// Reads the buffer start from the allocator's first word and offsets it by _Pos ints, so _Pos
    /// 3 lands 12 bytes in. _Pos is not checked against any size.
    /// </summary>
    internal static unsafe int* GetIntElementAddress(std.IntAllocator* self, ulong _Pos) => *(int**)self + _Pos;

    internal static unsafe void ClearIntBuffer(std.IntAllocator* self) => ctb(self);

    /// <summary>
    /// Skips the work when assigning an object to itself. Otherwise it runs cir on self and then
    /// cte with _Right, in that order.
    /// </summary>
    internal static unsafe std.ContainerBase* AssignContainer(std.ContainerBase* self, std.ContainerBase* _Right)
    {
        if (self != _Right)
        {
            cir(self);
            cte(self, _Right);
        }
        return self;
    }

    /// <summary>
    /// Runs the same cir-then-cte steps as AssignContainer but has no self-assignment check; the
    /// tag is not read.
    /// </summary>
    internal static unsafe void AssignContainerAlloc(std.ContainerBase* self, std.ContainerBase* _Right, std._Equal_allocators tag)
    {
        cir(self);
        cte(self, _Right);
    }

    internal static unsafe std.IntBlockAllocator* AsIntAllocator(std.IntAllocator* self) => (std.IntBlockAllocator*)self;

    internal static unsafe void FillIntRange(std.IntAllocator* self, int* _First, int* _Last)
    {
    }

    internal static unsafe void ResetContainer(std.ContainerBase* self, std.ContainerBase* _Right)
    {
    }

    internal static unsafe std.IntBlockAllocator* AsIntAllocatorAlt(std.IntAllocatorBase* self) => (std.IntBlockAllocator*)self;

    internal static unsafe CBinaryData* GetBinaryDataPointer(std.BinaryDataHolder* self) => *(CBinaryData**)self;

    /// <summary>
    /// Checks whether the holder's first 8-byte word is zero; nullValue is not read.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsBinaryDataNull(std.BinaryDataHolder* _Left, void* nullValue) => *(long*)_Left == 0;

    internal static unsafe std.BinaryDataHolder* ForwardBinaryDataRef(std.BinaryDataHolder* _Arg) => _Arg;

    internal static unsafe std.ContainerBase* ForwardContainerRef(std.ContainerBase* _Val) => _Val;

    internal static unsafe std.ContainerBaseRef* ForwardBaseRef(std.ContainerBaseRef* _Arg) => _Arg;

    internal static unsafe void CopySbytePointer(sbyte** _Obj, sbyte** _Val) => *_Obj = *_Val;

    internal static unsafe void ResetBaseRef(std.ContainerBaseRef* _Left, std.ContainerBaseRef* _Right)
    {
    }

    internal static unsafe void DestroyIntRange(int* _First, int* _Last, std.IntBlockAllocator* _Al)
    {
    }

    /// <summary>
    /// Swaps through a temporary, so both slots end up holding the other's original pointer.
    /// </summary>
    internal static unsafe void SwapBinaryDataPointers(CBinaryData** _Left, CBinaryData** _Right)
    {
        var ptr = *_Left;
        *_Left = *_Right;
        *_Right = ptr;
    }

    internal static unsafe void SwapRefCountPointers(std._Ref_count_base** _Left, std._Ref_count_base** _Right)
    {
        var ptr = *_Left;
        *_Left = *_Right;
        *_Right = ptr;
    }

    internal static unsafe std.ElementRef* ForwardElement(std.ElementRef* _Val) => _Val;

    internal static unsafe std.ElementRef* ForwardElementAlt(std.ElementRef* _Val) => _Val;

    internal static unsafe void ResetIntBuffer(std.IntAllocator* self, int* _First, int* _Last)
    {
    }

    /// <summary>
    /// Delegates to cvj with the allocator reinterpreted as an IntBlockAllocator; the tag is not
    /// read.
    /// </summary>
    internal static unsafe int* UninitializedFillInts(std.IntAllocator* self, int* _Dest, ulong _Count, std._Value_init_tag tag) => cvj(_Dest, _Count, (std.IntBlockAllocator*)self);

    internal static unsafe std.IntBlockAllocator* GetIntAllocatorRef(std.IntBlockAllocator* self) => self;

    internal static unsafe CBinaryData* GetBinaryDataSlot(std.BinaryDataSlot* self) => *(CBinaryData**)self;

    internal static unsafe uint* ForwardUintPointer(uint* _Arg) => _Arg;

    internal static unsafe CBinaryData* ForwardBinaryData(CBinaryData* _Val) => _Val;

    internal static unsafe CMemFile* ForwardMemFile(CMemFile* _Arg) => _Arg;

    internal static unsafe sbyte** ForwardSbytePointer(sbyte** _Arg) => _Arg;

    internal static unsafe CBinaryData** ForwardBinaryDataPointer(CBinaryData** _Arg) => _Arg;

    internal static unsafe std._Ref_count_base** ForwardRefCountPointer(std._Ref_count_base** _Arg) => _Arg;

    /// <summary>
    /// The cap is ulong.MaxValue / 4, rounded down, so 4611686018427387903 × 4 =
    /// 18446744073709551612 still fits in a ulong.
    /// </summary>
    internal static ulong CalculateIntBytes(ulong _Count)
    {
        if (_Count > 4611686018427387903ul)
        {
            ThrowAllocationTooLarge();
        }
        return _Count * 4;
    }

    internal static unsafe void ResetHolder(std.HolderBase* self)
    {
    }

    internal static unsafe void CopyIntRange(std.IntAllocator* self, int* _First, int* _Last, int* _Dest) => cwf(_First, _Last, _Dest, (std.IntBlockAllocator*)self);

    internal static unsafe ulong GetMaxIntCount(std.IntAllocator* self) => 4611686018427387903ul;

    /// <summary>
    /// Shares its cap with CalculateIntBytes and GetMaxIntCount, so a count accepted there also
    /// allocates here. A zero count gives null.
    /// </summary>
    internal static unsafe int* AllocateIntBuffer(std.IntBlockAllocator* self, ulong _Count)
    {
        if (_Count > 4611686018427387903ul)
        {
            ThrowAllocationTooLarge();
        }
        var bytes = _Count * 4;
        void* result;
        // The same 4096-byte split applies as in the other allocators. For example, 1023 ints
        // (4092 bytes) use @new and 1024 ints (4096 bytes) use AllocateLargeBlock.
        if (bytes >= 4096)
        {
            result = AllocateLargeBlock(bytes);
        }
        else
        {
            result = (bytes != 0) ? @new(bytes) : null;
        }
        return (int*)result;
    }

    internal static unsafe std.IntBlockAllocator* AsIntAllocatorThird(std.IntAllocator* self) => (std.IntBlockAllocator*)self;

    internal static unsafe void CopyIntRangeTagged(std.IntAllocator* self, int* _First, int* _Last, int* _Dest, std.TagUnused tag) => cwf(_First, _Last, _Dest, (std.IntBlockAllocator*)self);

    internal static unsafe ulong GetMaxIntAllocCount(std.IntBlockAllocator* allocator) => 4611686018427387903ul;

    internal static unsafe std.IntBlockAllocator* AsIntAllocatorFourth(std.IntAllocatorBase* self) => (std.IntBlockAllocator*)self;

    internal static unsafe int* ForwardIntPointer(int* _Ptr) => _Ptr;

    internal static unsafe int* GetIntPointerValue(int** _Val) => *_Val;

    internal static unsafe int* GetIntIteratorTarget(int** _It) => *_It;

    internal static unsafe void* BinaryDataToVoid(CBinaryData* _It) => _It;

    internal static unsafe int* ForwardIntRef(int* _Arg) => _Arg;

    internal static unsafe void* IntToVoid(int* _It) => _It;

    internal static unsafe int* ForwardIntAlt(int* _Arg) => _Arg;

    internal static unsafe void AssignInt(std.IntBlockAllocator* allocator, int* _Ptr, int* _Val) => *_Ptr = *_Val;

    /// <summary>
    /// Converts a Win32 code to an HRESULT. Zero, and any value whose top bit is set, pass through
    /// unchanged. Other values keep their low 16 bits and have 0x80070000 OR'ed in, so 5 becomes
    /// 0x80070005.
    /// </summary>
    internal static int HRESULT_FROM_WIN32(uint x)
    {
        uint result;
        // The cast to int makes values with the top bit set negative, which sends them down the
        // pass-through branch.
        if ((int)x <= 0)
        {
            result = x;
        }
        else
        {
            result = (x & 0xFFFFu) | 0x80070000u;
        }
        return (int)result;
    }

    /// <summary>
    /// Multiplies in 64 bits so the product cannot wrap. For example, 65536 × 65536 = 4294967296,
    /// which is above uint.MaxValue, so -2147024362 is returned and *piResult is not written.
    /// </summary>
    internal static unsafe int MultiplyUintChecked(uint* piResult, uint iLeft, uint iRight)
    {
        var product = (ulong)iLeft * iRight;
        if (product > uint.MaxValue)
        {
            return -2147024362;
        }
        *piResult = (uint)product;
        return 0;
    }

    internal static unsafe void ResetCriticalSection(ATL.CComCriticalSection* self)
    {
    }

    /// <summary>
    /// Returns 0 when InitializeCriticalSectionEx succeeds. On failure it turns GetLastError's code
    /// into an HRESULT by the same rule as HRESULT_FROM_WIN32.
    /// </summary>
    internal static unsafe int InitializeCriticalSectionChecked(ATL.CComCriticalSection* self)
    {
        uint error = default(uint);
        var hr = default(int);
        if (InitializeCriticalSectionEx((_RTL_CRITICAL_SECTION*)self, 0u, 0u) == 0)
        {
            error = GetLastError();
            uint x;
            if ((int)error > 0)
            {
                x = (error & 0xFFFFu) | 0x80070000u;
            }
            else
            {
                x = error;
            }
            hr = (int)x;
        }
        return hr;
    }

    /// <summary>
    /// Always reports 0 after DeleteCriticalSection.
    /// </summary>
    internal static unsafe int DeleteCriticalSectionChecked(ATL.CComCriticalSection* self)
    {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)self);
        return 0;
    }

    /// <summary>
    /// The wrapper's own memory is passed to VariantCopy as the destination VARIANT, and
    /// VariantCopy's result is returned unchanged.
    /// </summary>
    internal static unsafe int CopyVariant(ATL.CComVariant* self, tagVARIANT* pSrc) => VariantCopy((tagVARIANT*)self, pSrc);

    /// <summary>
    /// Stores the manager pointer in the object's first field.
    /// </summary>
    internal static unsafe void InitNilStringData(ATL.CNilStringData* self, ATL.IAtlStringMgr* pMgr) => *(ATL.IAtlStringMgr**)self = pMgr;

    /// <summary>
    /// Copies the 8-byte span value from span into self and returns self, so assignments can be
    /// chained.
    /// </summary>
    internal static unsafe ATL.CFileTimeSpan* AssignFileTimeSpan(ATL.CFileTimeSpan* self, ATL.CFileTimeSpan* span)
    {
        *(long*)self = *(long*)span;
        return self;
    }

    internal static int _AfxInitManaged() => 0;

    /// <summary>
    /// Returns self without reading dcSrc; nothing is copied.
    /// </summary>
    internal static unsafe CDumpContext* AssignDumpContext(CDumpContext* self, CDumpContext* dcSrc) => self;

    internal static unsafe ATL.CHandle* MoveAssignHandle(ATL.CHandle* self, ATL.CHandle* h)
    {
        // The source handle is read before it is nulled, so moving a handle onto itself leaves it
        // unchanged. Reading after the null would lose it. A handle this wrapper already owns is
        // closed first, not leaked.
        if (self != h && *(void**)self != null)
            CloseHandle(*(void**)self);
        var result = *(void**)h;
        *(void**)h = null;
        *(void**)self = result;
        return self;
    }

    /// <summary>
    /// Overwrites the stored handle without closing the one it held, unlike MoveAssignHandle.
    /// </summary>
    internal static unsafe void SetHandleValue(ATL.CHandle* self, void* h) => *(void**)self = h;

    /// <summary>
    /// Hands the handle to the caller and leaves null behind. A later MoveAssignHandle onto this
    /// wrapper then has nothing to close.
    /// </summary>
    internal static unsafe void* DetachHandle(ATL.CHandle* self)
    {
        var result = *(void**)self;
        *(void**)self = null;
        return result;
    }

    internal static unsafe ATL.CAtlReleaseManagedClassFactories* ForwardReleaseFactories(ATL.CAtlReleaseManagedClassFactories* self) => self;

    /// <summary>
    /// Registers czj through _atexit_m, so it runs at process exit.
    /// </summary>
    internal static unsafe void RegisterFactoryCleanup() => _atexit_m(&czj);

    internal static unsafe ATL.IAtlStringMgr* AsStringMgrInterface(ATL.CAtlStringMgr* self) => (ATL.IAtlStringMgr*)self;

    /// <summary>
    /// Runs czr and returns the same object; EnsureStringMgrStatics makes the same call without an
    /// object.
    /// </summary>
    internal static unsafe ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* InitializeStringMgrStatics(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* self)
    {
        czr();
        return self;
    }

    internal static unsafe void* ForwardStringMgrInitializer(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* self) => self;

    internal static unsafe void EnsureStringMgrStatics() => czr();

    /// <summary>
    /// Checks the headroom before adding, so the sum is never computed when it would wrap. For
    /// example, tLeft = ulong.MaxValue - 1 and tRight = 2 leave a headroom of 1, which is less than
    /// 2, so -2147024362 is returned and *ptResult is unchanged.
    /// </summary>
    internal static unsafe int AddSizeChecked(ulong* ptResult, ulong tLeft, ulong tRight)
    {
        if (ulong.MaxValue - tLeft < tRight)
        {
            return -2147024362;
        }
        *ptResult = tLeft + tRight;
        return 0;
    }

    /// <summary>
    /// Returns self unchanged; the category name is not read. The registrar helpers that follow
    /// behave the same way.
    /// </summary>
    internal static unsafe ATL.CategoryRegistrarPo* RegisterCategoryPo(ATL.CategoryRegistrarPo* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarPq* RegisterCategoryPq(ATL.CategoryRegistrarPq* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarPs* RegisterCategoryPs(ATL.CategoryRegistrarPs* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarPu* RegisterCategoryPu(ATL.CategoryRegistrarPu* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarPw* RegisterCategoryPw(ATL.CategoryRegistrarPw* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarPy* RegisterCategoryPy(ATL.CategoryRegistrarPy* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarQa* RegisterCategoryQa(ATL.CategoryRegistrarQa* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarQc* RegisterCategoryQc(ATL.CategoryRegistrarQc* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarQe* RegisterCategoryQe(ATL.CategoryRegistrarQe* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarQg* RegisterCategoryQg(ATL.CategoryRegistrarQg* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarQi* RegisterCategoryQi(ATL.CategoryRegistrarQi* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarQk* RegisterCategoryQk(ATL.CategoryRegistrarQk* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarQm* RegisterCategoryQm(ATL.CategoryRegistrarQm* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarQo* RegisterCategoryQo(ATL.CategoryRegistrarQo* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarQq* RegisterCategoryQq(ATL.CategoryRegistrarQq* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarQs* RegisterCategoryQs(ATL.CategoryRegistrarQs* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarQu* RegisterCategoryQu(ATL.CategoryRegistrarQu* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarQw* RegisterCategoryQw(ATL.CategoryRegistrarQw* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarQy* RegisterCategoryQy(ATL.CategoryRegistrarQy* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarRa* RegisterCategoryRa(ATL.CategoryRegistrarRa* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarRd* RegisterCategoryRd(ATL.CategoryRegistrarRd* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarRf* RegisterCategoryRf(ATL.CategoryRegistrarRf* self, sbyte* pszCategoryName) => self;

    internal static unsafe ATL.CategoryRegistrarRh* RegisterCategoryRh(ATL.CategoryRegistrarRh* self, sbyte* pszCategoryName) => self;

    /// <summary>
    /// Tests for a zero tLeft first, since the overflow test divides by tLeft. For example, with
    /// tLeft 24 the limit is ulong.MaxValue / 24 = 768614336404564650, and any larger tRight
    /// returns -2147024362.
    /// </summary>
    internal static unsafe int MultiplySizeChecked(ulong* ptResult, ulong tLeft, ulong tRight)
    {
        if (tLeft == 0)
        {
            *ptResult = 0;
            return 0;
        }
        if (ulong.MaxValue / tLeft < tRight)
        {
            return -2147024362;
        }
        *ptResult = tLeft * tRight;
        return 0;
    }

    /// <summary>
    /// Compares the headroom below int.MaxValue with tRight. For example, tLeft 2147483000 leaves
    /// 647, so tRight 1000 returns -2147024362 and *ptResult is not written.
    /// </summary>
    internal static unsafe int AddIntChecked(int* ptResult, int tLeft, int tRight)
    {
        if (int.MaxValue - tLeft < tRight)
        {
            return -2147024362;
        }
        *ptResult = tLeft + tRight;
        return 0;
    }
}
