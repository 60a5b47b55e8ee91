using System.Runtime.InteropServices;

// Byte vectors (std.co), entry vectors (std.dw) and their iterators. A vector is +8 first, +16 last
// and +24 end of storage; an iterator is +0 owning container and +8 element pointer.
internal partial class Module1
{
    internal static unsafe ulong VectorSize(std.co* self)
    {
        return (ulong)(*(byte**)((byte*)self + 16) - *(byte**)((byte*)self + 8));
    }

    internal static unsafe byte* VectorAt(std.co* self, ulong _Pos)
    {
        // There is no range check, so _Pos must be below VectorSize.
        return *(byte**)((byte*)self + 8) + _Pos;
    }

    internal static unsafe void VectorFreeStorage(std.co* self)
    {
        byte* first = *(byte**)((byte*)self + 8);
        // A zeroed vector owns no storage, so there is nothing to destroy or free.
        if (first != null)
        {
            VectorDestroyRange(self, first, *(byte**)((byte*)self + 16));
            // The amount freed is the capacity (end of storage minus first), not the size.
            AllocatorDeallocate((std.cp*)self, first, (ulong)(*(byte**)((byte*)self + 24) - first));
        }
        *(long*)((byte*)self + 8) = 0L;
        *(long*)((byte*)self + 16) = 0L;
        *(long*)((byte*)self + 24) = 0L;
    }

    internal static unsafe void DestroyRange(byte* _First, byte* _Last, std.cp* _Al)
    {
        DestroyRangeScalar(_First, _Last, _Al, ScalarPtrCategory(&_First, &_Last));
    }

    internal static unsafe byte* AllocateBytes(ulong _Count, long hint)
    {
        return (byte*)@new(_Count);
    }

    internal static unsafe void FillN(byte* _First, ulong _Count, byte* _Val)
    {
        memset(_First, *_Val, _Count);
    }

    internal static unsafe void VectorResize(std.co* self, ulong _Newsize, byte _Val)
    {
        std._Range_checked_iterator_tag rangeTag;
        byte* first = *(byte**)((byte*)self + 8);
        byte* last = *(byte**)((byte*)self + 16);
        ulong size = VectorSize(self);
        // Equal sizes fall through both branches and change nothing.
        if (_Newsize < size)
        {
            // Shrinking keeps the prefix and the storage.
            VectorDestroyRange(self, first + _Newsize, last);
            *(byte**)((byte*)self + 16) = first + _Newsize;
        }
        else if (size < _Newsize)
        {
            ulong capacity = (ulong)(*(byte**)((byte*)self + 24) - first);
            // When capacity already covers the new size, the new bytes are filled in place with no
            // reallocation.
            if (capacity < _Newsize)
            {
                // The old bytes move to new storage before the old storage is freed.
                ulong grown = VectorGrowth(capacity, _Newsize, VectorMaxSize(self));
                byte* storage = AllocatorAllocate((std.cp*)self, grown);
                UninitMove(first, last, storage, (std.cp*)self, MoveCategory(&storage), rangeTag);
                if (first != null)
                {
                    VectorDestroyRange(self, first, last);
                    AllocatorDeallocate((std.cp*)self, first, capacity);
                }
                first = storage;
                *(byte**)((byte*)self + 8) = storage;
                *(byte**)((byte*)self + 24) = storage + grown;
            }
            // Only the bytes past the old size take _Val. For example, growing from 4 to 16 fills
            // 12 bytes.
            byte* fill = first + size;
            UninitFillN(fill, _Newsize - size, &_Val, (std.cp*)self, ScalarPtrCategory(&fill, &fill), rangeTag);
            *(byte**)((byte*)self + 16) = first + _Newsize;
        }
    }

    internal static ulong VectorGrowth(ulong capacity, ulong needed, ulong maxSize)
    {
        // Storage grows by half again, unless that passes the allocator's maximum, and never below
        // what is needed.
        ulong grown = maxSize - capacity / 2ul < capacity ? 0ul : capacity + capacity / 2ul;
        return grown < needed ? needed : grown;
    }

    internal static unsafe std.cu* BackInserterConstruct(std.cu* self, std.co* _Cont)
    {
        OutitConstruct((std._Outit*)self);
        *(std.co**)((byte*)self + 8) = _Cont;
        return self;
    }

    internal static unsafe std.cz* ConstIteratorConstruct(std.cz* self, byte* _Ptr, std._Container_base* _Pvector)
    {
        RanitConstruct((std.da*)self);
        *(std._Container_base**)self = _Pvector;
        *(byte**)((byte*)self + 8) = _Ptr;
        return self;
    }

    internal static unsafe long ConstIteratorDifference(std.cz* self, std.cz* _Right)
    {
        return *(byte**)((byte*)self + 8) - *(byte**)((byte*)_Right + 8);
    }

    internal static unsafe std.cz* ConstIteratorAdvance(std.cz* self, long _Off)
    {
        *(byte**)((byte*)self + 8) += _Off;
        return self;
    }

    internal static unsafe byte* ConstIteratorDereference(std.cz* self)
    {
        return *(byte**)((byte*)self + 8);
    }

    internal static unsafe std.cz* ConstIteratorIncrement(std.cz* self)
    {
        ConstIteratorAdvance(self, 1L);
        return self;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ConstIteratorEquals(std.cz* self, std.cz* _Right)
    {
        // Iterators compare by element pointer only; the owning container at +0 is ignored.
        return ConstIteratorDereference(self) == ConstIteratorDereference(_Right);
    }

    internal static unsafe byte* VectorIteratorPointer(std.cw* _It)
    {
        return ConstIteratorDereference((std.cz*)_It);
    }

    internal static unsafe byte* UninitCopy(byte* _First, byte* _Last, byte* _Dest, std.cp* _Al)
    {
        ulong count = (ulong)(_Last - _First);
        // The destination is raw storage sized for the range.
        memmove_s(_Dest, count, _First, count);
        return _Dest + count;
    }

    internal static unsafe byte* UninitMove(byte* _First, byte* _Last, byte* _Dest, std.cp* _Al)
    {
        // Bytes are moved by copying them.
        return UninitCopy(_First, _Last, _Dest, _Al);
    }

    internal static unsafe byte* UninitCopy(std.cw _First, std.cw _Last, byte* _Dest, std.cp* _Al)
    {
        return UninitCopy(VectorIteratorPointer(&_First), VectorIteratorPointer(&_Last), _Dest, _Al);
    }

    internal static unsafe sbyte* StringIteratorPointer(std.cv* _It)
    {
        return *(sbyte**)((byte*)_It + 8);
    }

    internal static unsafe sbyte* StringIteratorPointer(std.dp* _It)
    {
        return *(sbyte**)((byte*)_It + 8);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StringIteratorEquals(std.cv* self, std.cv* _Right)
    {
        return StringIteratorPointer(self) == StringIteratorPointer(_Right);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StringIteratorLess(std.cv* self, std.cv* _Right)
    {
        // Ordering is by address, which is meaningful only for iterators into the same string.
        return StringIteratorPointer(self) < StringIteratorPointer(_Right);
    }

    internal static unsafe void EntryVectorFreeStorage(std.dw* self)
    {
        ChaspMapEntry* first = *(ChaspMapEntry**)((byte*)self + 8);
        if (first != null)
        {
            EntryVectorDestroyRange(self, first, *(ChaspMapEntry**)((byte*)self + 16));
            // The pointer difference counts entries, not bytes. For example, 48 bytes of storage
            // give 3.
            EntryAllocatorDeallocate((std.dy*)self, first, (ulong)(*(ChaspMapEntry**)((byte*)self + 24) - first));
        }
        *(long*)((byte*)self + 8) = 0L;
        *(long*)((byte*)self + 16) = 0L;
        *(long*)((byte*)self + 24) = 0L;
    }

    internal static unsafe void DestroyRange(ChaspMapEntry* _First, ChaspMapEntry* _Last, std.dy* _Al)
    {
        for (; _First != _Last; _First++)
        {
            EntryAllocatorDestroy(_Al, _First);
        }
    }

    internal static unsafe ChaspMapEntry* AllocateEntries(ulong _Count, long hint)
    {
        // The size in bytes is the count times the entry size.
        return (ChaspMapEntry*)@new(_Count * (ulong)sizeof(ChaspMapEntry));
    }

    internal static unsafe std.dx* EntryConstIteratorConstruct(std.dx* self, ChaspMapEntry* _Ptr, std._Container_base* _Pvector)
    {
        EntryRanitConstruct((std.eb*)self);
        *(std._Container_base**)self = _Pvector;
        *(ChaspMapEntry**)((byte*)self + 8) = _Ptr;
        return self;
    }

    internal static unsafe ChaspMapEntry* EntryConstIteratorDereference(std.dx* self)
    {
        return *(ChaspMapEntry**)((byte*)self + 8);
    }

    internal static unsafe std.dx* EntryConstIteratorIncrement(std.dx* self)
    {
        EntryConstIteratorAdvance(self, 1L);
        return self;
    }

    internal static unsafe long EntryConstIteratorDifference(std.dx* self, std.dx* _Right)
    {
        return EntryConstIteratorDereference(self) - EntryConstIteratorDereference(_Right);
    }

    internal static unsafe std.dx* EntryConstIteratorAdvance(std.dx* self, long _Off)
    {
        *(ChaspMapEntry**)((byte*)self + 8) += _Off;
        return self;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool EntryConstIteratorEquals(std.dx* self, std.dx* _Right)
    {
        return EntryConstIteratorDereference(self) == EntryConstIteratorDereference(_Right);
    }

    internal static unsafe ChaspMapEntry* EntryIteratorPointer(std.dv* _It)
    {
        return EntryConstIteratorDereference((std.dx*)_It);
    }

    internal static unsafe void ConstructEntry(ChaspMapEntry* _Ptr, ChaspMapEntry* _Val)
    {
        *(long*)_Ptr = *(long*)_Val;
        *(long*)((byte*)_Ptr + 8) = *(long*)((byte*)_Val + 8);
    }

    internal static unsafe ChaspMapEntry* UninitCopy(std.dv _First, std.dv _Last, ChaspMapEntry* _Ptr, std.dy* _Al)
    {
        for (; EntryConstIteratorNotEqual((std.dx*)&_First, (std.dx*)&_Last); EntryIteratorIncrement(&_First), _Ptr++)
        {
            EntryAllocatorConstructValue(_Al, _Ptr, EntryIteratorDereference(&_First));
        }
        return _Ptr;
    }

    internal static unsafe ChaspMapEntry* UninitializedMove(ChaspMapEntry* _First, ChaspMapEntry* _Last, ChaspMapEntry* _Dest, std.dy* _Al)
    {
        std._Range_checked_iterator_tag rangeTag;
        return UninitMove(_First, _Last, _Dest, _Al, MoveCategory(&_Dest), rangeTag);
    }

    internal static unsafe ChaspMapEntry* UninitMove(ChaspMapEntry* _First, ChaspMapEntry* _Last, ChaspMapEntry* _Dest, std.dy* _Al)
    {
        for (; _First != _Last; _First++, _Dest++)
        {
            EntryAllocatorConstructValue(_Al, _Dest, _First);
        }
        return _Dest;
    }

    internal static unsafe void EntryVectorPushBack(std.dw* self, ChaspMapEntry* _Val)
    {
        ChaspMapEntry* first = *(ChaspMapEntry**)((byte*)self + 8);
        ChaspMapEntry* last = *(ChaspMapEntry**)((byte*)self + 16);
        if (last == *(ChaspMapEntry**)((byte*)self + 24))
        {
            ulong capacity = (ulong)(last - first);
            // At least one more slot is needed. For example, capacity 1 grows to 2, and capacity 4
            // grows to 6.
            ulong grown = VectorGrowth(capacity, capacity + 1ul, EntryVectorMaxSize(self));
            ChaspMapEntry* storage = EntryAllocatorAllocate((std.dy*)self, grown);
            // The new entry is built before the old storage goes, since it may be one of the old
            // entries.
            EntryAllocatorConstructValue((std.dy*)self, storage + capacity, _Val);
            // The old entries move ahead of the new one, which already sits at index capacity.
            EntryVectorUninitMove(self, first, last, storage);
            if (first != null)
            {
                EntryVectorDestroyRange(self, first, last);
                EntryAllocatorDeallocate((std.dy*)self, first, capacity);
            }
            last = storage + capacity;
            *(ChaspMapEntry**)((byte*)self + 8) = storage;
            *(ChaspMapEntry**)((byte*)self + 24) = storage + grown;
        }
        else
        {
            EntryAllocatorConstructValue((std.dy*)self, last, _Val);
        }
        *(ChaspMapEntry**)((byte*)self + 16) = last + 1;
    }
}
