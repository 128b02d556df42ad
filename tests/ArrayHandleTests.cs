/*
 * Checks the array handles of several GstBase record types: packing managed records into one
 * native block must place each record one marshalled size after the last, and reading a block back
 * must give managed records that are copies with memory of their own. The class test fills each
 * record with a distinct byte pattern and compares raw bytes. RoundTrip serves the five reader,
 * writer and collect record types: it compares a few observable values per record, then checks
 * that the shared null handle gives null from the nullable conversion and throws from the other.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using GstBase.Internal;

namespace GstBase.Tests
{
    public class ArrayHandleTests
    {
        [Fact]
        public void ClassArrayPacksRecordsAtStride()
        {
            // Pins the marshalled size at 816 bytes, so a layout change fails here before the
            // packing check can misread offsets.
            var size = Marshal.SizeOf<BaseTransformClassData>();
            Assert.Equal(816, size);
            // Builds three distinct patterns: byte j of record i is (i * 31 + j) cut to a byte, so
            // record 1 starts 31, 32 and record 2 starts 62, 63. A record written at the wrong
            // offset, or overlapping its neighbour, cannot match.
            var records = Enumerable.Range(0, 3).Select(i => Enumerable.Range(0, size).Select(j => (byte) (i * 31 + j)).ToArray()).ToArray();
            var classes = records.Select(bytes =>
            {
                var c = new BaseTransformClass();
                // Writes the whole pattern over the instance's native memory, so each new instance
                // must own at least size bytes there.
                Marshal.Copy(bytes, 0, c.Handle.DangerousGetHandle(), size);
                return c;
            }).ToArray();

            // The using frees the packed block when the test ends; the class instances keep their
            // own memory.
            using var block = BaseTransformClassArrayOwnedHandle.Create(classes);
            var packed = new byte[size * classes.Length];
            Marshal.Copy(block.DangerousGetHandle(), packed, 0, packed.Length);
            // Record i must sit at byte i * size of the block, so with 816-byte records the third
            // one starts at byte 1632.
            for (var i = 0; i < classes.Length; i++)
                Assert.Equal(records[i], packed.Skip(i * size).Take(size).ToArray());
        }

        /// <summary>
        /// Three readers over 5, 6 and 7 zero bytes, at positions 1, 2 and 3, so each copy's
        /// (position, size) pair tells which record it came from.
        /// </summary>
        [Fact]
        public void ByteReaderArrayRoundTrips() => RoundTrip(
            Enumerable.Range(1, 3).Select(i => { var r = ByteReader.New(new byte[4 + i]); r.SetPos((uint) i); return r; }).ToArray(),
            ByteReaderArrayOwnedHandle.Create, Marshal.SizeOf<ByteReaderData>(),
            (p, n) => new ByteReaderArrayUnownedHandle(p, n).ToArray(n), (p, n) => new ByteReaderArrayUnownedHandle(p, n).ToNullableArray(n),
            n => ByteReaderArrayUnownedHandle.NullHandle.ToArray(n), n => ByteReaderArrayUnownedHandle.NullHandle.ToNullableArray(n),
            r => r.Handle, r => (r.GetPos(), r.GetSize()));

        /// <summary>
        /// Three fixed-size writers of 8, 16 and 24 bytes, filled with 1, 2 and 3 bytes of the
        /// value 7, so allocated size and remaining room differ per record.
        /// </summary>
        [Fact]
        public void ByteWriterArrayRoundTrips() => RoundTrip(
            Enumerable.Range(1, 3).Select(i => { var w = ByteWriter.NewWithSize((uint) (8 * i), true); w.Fill(7, (uint) i); return w; }).ToArray(),
            ByteWriterArrayOwnedHandle.Create, Marshal.SizeOf<ByteWriterData>(),
            (p, n) => new ByteWriterArrayUnownedHandle(p, n).ToArray(n), (p, n) => new ByteWriterArrayUnownedHandle(p, n).ToNullableArray(n),
            n => ByteWriterArrayUnownedHandle.NullHandle.ToArray(n), n => ByteWriterArrayUnownedHandle.NullHandle.ToNullableArray(n),
            w => w.Handle, w => (w.AllocSize, w.Fixed, w.GetRemaining()));

        /// <summary>
        /// Native readers over 3, 4 and 5 bytes that have skipped 3, 6 and 9 bits, so the compared
        /// (position, size) pair differs per record.
        /// </summary>
        [Fact]
        public void BitReaderArrayRoundTrips() => RoundTrip(
            Enumerable.Range(1, 3).Select(i =>
            {
                var data = new byte[2 + i];
                var h = Internal.BitReader.New(ref data[0], (uint) data.Length);
                Internal.BitReader.Skip(h, (uint) (3 * i));
                return new BitReader(h);
            }).ToArray(),
            BitReaderArrayOwnedHandle.Create, Marshal.SizeOf<BitReaderData>(),
            (p, n) => new BitReaderArrayUnownedHandle(p, n).ToArray(n), (p, n) => new BitReaderArrayUnownedHandle(p, n).ToNullableArray(n),
            n => BitReaderArrayUnownedHandle.NullHandle.ToArray(n), n => BitReaderArrayUnownedHandle.NullHandle.ToNullableArray(n),
            r => r.Handle, r => (Internal.BitReader.GetPos(r.Handle), Internal.BitReader.GetSize(r.Handle)));

        /// <summary>
        /// Writers of 8 bytes, not fixed, each given the value 1 in 2, 4 and 6 bits, so the written
        /// size compared afterwards tells the records apart.
        /// </summary>
        [Fact]
        public void BitWriterArrayRoundTrips() => RoundTrip(
            Enumerable.Range(1, 3).Select(i =>
            {
                var h = Internal.BitWriter.NewWithSize(8, false);
                Internal.BitWriter.PutBitsUint8(h, 1, (uint) (2 * i));
                return new BitWriter(h);
            }).ToArray(),
            BitWriterArrayOwnedHandle.Create, Marshal.SizeOf<BitWriterData>(),
            (p, n) => new BitWriterArrayUnownedHandle(p, n).ToArray(n), (p, n) => new BitWriterArrayUnownedHandle(p, n).ToNullableArray(n),
            n => BitWriterArrayUnownedHandle.NullHandle.ToArray(n), n => BitWriterArrayUnownedHandle.NullHandle.ToNullableArray(n),
            w => w.Handle, w => Internal.BitWriter.GetSize(w.Handle));

        /// <summary>
        /// These records differ only in Pos (10, 20 and 30), which is the value compared after the
        /// round trip.
        /// </summary>
        [Fact]
        public void CollectDataArrayRoundTrips() => RoundTrip(
            Enumerable.Range(1, 3).Select(i => new CollectData { Pos = (uint) (10 * i) }).ToArray(),
            CollectDataArrayOwnedHandle.Create, Marshal.SizeOf<CollectDataData>(),
            (p, n) => new CollectDataArrayUnownedHandle(p, n).ToArray(n), (p, n) => new CollectDataArrayUnownedHandle(p, n).ToNullableArray(n),
            n => CollectDataArrayUnownedHandle.NullHandle.ToArray(n), n => CollectDataArrayUnownedHandle.NullHandle.ToNullableArray(n),
            d => d.Handle, d => d.Pos);

        /// <summary>
        /// Packs items into one block, reads the block back both ways and checks each element is a
        /// copy of its record with its own memory; an invalid handle gives null or throws.
        /// </summary>
        static void RoundTrip<T>(T[] items, Func<T[], SafeHandle> create, int size,
            Func<nint, int, T[]> toArray, Func<nint, int, T[]> toNullableArray,
            Func<int, T[]> nullToArray, Func<int, T[]> nullToNullableArray,
            Func<T, SafeHandle> handle, Func<T, object> value)
        {
            using var block = create(items);
            var start = block.DangerousGetHandle();
            // Both conversions read the same block with the same count, so the nullable one must
            // copy just as the plain one does.
            foreach (var copies in new[] { toArray(start, items.Length), toNullableArray(start, items.Length) })
            {
                Assert.Equal(items.Length, copies.Length);
                for (var i = 0; i < items.Length; i++)
                {
                    // The copy must carry the source record's observable state.
                    Assert.Equal(value(items[i]), value(copies[i]));
                    var copy = handle(copies[i]).DangerousGetHandle();
                    // The copy's memory must differ both from its slot in the block, at start + i
                    // * size, and from the source item, so the copy aliases neither of them.
                    Assert.NotEqual(start + i * size, copy);
                    Assert.NotEqual(handle(items[i]).DangerousGetHandle(), copy);
                }
            }

            // The shared null handle stands for a NULL array: the nullable conversion gives null
            // for any count, and the plain one throws InvalidOperationException.
            Assert.Null(nullToNullableArray(items.Length));
            Assert.Throws<InvalidOperationException>(() => nullToArray(items.Length));
        }
    }
}
