using Xunit;

public unsafe class VectorTests
{
    [Fact]
    public void ByteVectorResizesKeepsBytesIteratesAndDestroys()
    {
        std.co vector = default;
        Assert.True(Module1.VectorEmpty(&vector));

        Module1.VectorResize(&vector, 3ul);
        for (byte i = 0; i < 3; i++)
        {
            Assert.Equal(0, *Module1.VectorAt(&vector, i));
            *Module1.VectorAt(&vector, i) = (byte)(i + 1);
        }
        byte* storage = Module1.VectorAt(&vector, 0ul);
        // Growing past the capacity moves the bytes to new storage and zero-fills the rest.
        Module1.VectorResize(&vector, 40ul);
        Assert.NotEqual((ulong)storage, (ulong)Module1.VectorAt(&vector, 0ul));
        Assert.Equal(40ul, Module1.VectorSize(&vector));
        Assert.Equal(new byte[] { 1, 2, 3, 0, 0 }, Bytes(&vector, 5));
        Assert.Equal(0, *Module1.VectorAt(&vector, 39ul));

        std.cw first, last;
        Module1.VectorIteratorConstruct(&first, Module1.VectorAt(&vector, 0ul), (std._Container_base*)&vector);
        Module1.VectorIteratorConstruct(&last, Module1.VectorAt(&vector, 0ul), (std._Container_base*)&vector);
        Module1.VectorIteratorAdvance(&last, 3L);
        Assert.Equal(3L, Module1.VectorIteratorDifference(&last, (std.cz*)&first));
        int sum = 0;
        for (std.cw it = first; Module1.ConstIteratorNotEqual((std.cz*)&it, (std.cz*)&last); Module1.VectorIteratorIncrement(&it))
        {
            sum += *Module1.VectorIteratorDereference(&it);
        }
        Assert.Equal(6, sum);

        // A copy of an iterator range lands in raw storage and returns its end.
        byte* copy = stackalloc byte[3];
        Assert.Equal((ulong)(copy + 3), (ulong)Module1.VectorUninitCopy(&vector, first, last, copy));
        Assert.Equal(3, copy[2]);

        // Shrinking keeps the prefix in the same storage.
        storage = Module1.VectorAt(&vector, 0ul);
        Module1.VectorResize(&vector, 2ul);
        Assert.Equal(new byte[] { 1, 2 }, Bytes(&vector, 2));
        Assert.Equal((ulong)storage, (ulong)Module1.VectorAt(&vector, 0ul));

        Module1.VectorDestroy(&vector);
        Assert.True(Module1.VectorEmpty(&vector));
        Assert.Equal(0ul, (ulong)Module1.VectorAt(&vector, 0ul));
    }

    [Fact]
    public void EntryVectorGrowsByPushBackWithEntriesIntact()
    {
        std.dw vector = default;
        for (long i = 0; i < 20; i++)
        {
            long* entry = stackalloc long[2];
            entry[0] = i;
            entry[1] = 100 + i;
            Module1.EntryVectorPushBack(&vector, (ChaspMapEntry*)entry);
        }

        ChaspMapEntry* begin = *(ChaspMapEntry**)((byte*)&vector + 8);
        std.dv first, last;
        Module1.EntryIteratorConstruct(&first, begin, (std._Container_base*)&vector);
        Module1.EntryIteratorConstruct(&last, begin, (std._Container_base*)&vector);
        Module1.EntryIteratorAdvance(&last, 20L);
        Assert.Equal(20L, Module1.EntryIteratorDifference(&last, (std.dx*)&first));
        long index = 0;
        for (std.dv it = first; Module1.EntryConstIteratorNotEqual((std.dx*)&it, (std.dx*)&last); Module1.EntryIteratorIncrement(&it), index++)
        {
            long* entry = (long*)Module1.EntryIteratorDereference(&it);
            Assert.Equal(index, entry[0]);
            Assert.Equal(100 + index, entry[1]);
        }
        Assert.Equal(20L, index);

        // Copying the range into raw storage copies every entry and returns the end.
        long* copy = stackalloc long[40];
        Assert.Equal((ulong)(copy + 40), (ulong)Module1.EntryVectorUninitCopy(&vector, first, last, (ChaspMapEntry*)copy));
        Assert.Equal(119L, copy[39]);

        Module1.EntryVectorDestruct(&vector);
        Assert.Equal(0L, *(long*)((byte*)&vector + 8));
    }

    [Fact]
    public void StringIteratorsCompareByPosition()
    {
        sbyte* text = stackalloc sbyte[4];
        long* first = stackalloc long[2];
        long* last = stackalloc long[2];
        first[1] = (long)text;
        last[1] = (long)(text + 4);
        Assert.True(Module1.StringIteratorNotEqual((std.cv*)first, (std.cv*)last));
        Assert.False(Module1.StringIteratorNotEqual((std.cv*)first, (std.cv*)first));
        Assert.True(Module1.StringIteratorLessOrEqual((std.cv*)first, (std.cv*)last));
        Assert.True(Module1.StringIteratorLessOrEqual((std.cv*)first, (std.cv*)first));
        Assert.False(Module1.StringIteratorLessOrEqual((std.cv*)last, (std.cv*)first));
        Assert.Equal((ulong)text, (ulong)Module1.StringIteratorCheckedBase((std.cv*)first));
        Assert.Equal((ulong)(text + 4), (ulong)Module1.StringIteratorCheckedBase((std.dp*)last));
    }

    private static byte[] Bytes(std.co* vector, int count)
    {
        byte[] result = new byte[count];
        for (int i = 0; i < count; i++)
        {
            result[i] = *Module1.VectorAt(vector, (ulong)i);
        }
        return result;
    }
}
