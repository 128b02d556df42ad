/*
 * Tests the ByteReader wrapper and its raw calls over pinned arrays. It covers typed reads in both
 * byte orders, bounds on position and size, masked 32-bit scans, sub-readers, null-terminated
 * strings in three encodings and raw pointer access. Each read is checked for its value and for
 * how far it moves the position, and the failing reads shown leave the position where it was.
 * Strings and data copied into GLib memory are freed with GLib.Functions.Free.
 */
using System;
using System.Buffers.Binary;
using System.Runtime.InteropServices;
using Raw = GstBase.Internal.ByteReader;

namespace GstBase.Tests
{
    public class ByteReaderTests
    {
        /// <summary>
        /// Matches the out-parameter shape of the Get and Peek methods so they can be passed as
        /// method groups.
        /// </summary>
        delegate bool Read<T>(out T val);

        // The reader keeps a pointer into the array, so it must not move.
        static byte[] Pinned(params byte[] bytes)
        {
            var pinned = GC.AllocateArray<byte>(bytes.Length, pinned: true);
            bytes.CopyTo(pinned, 0);
            return pinned;
        }

        /// <summary>
        /// Rewinds to 0, then checks that the peek gives the value without moving and the get gives
        /// the same value and advances by width bytes.
        /// </summary>
        static void Reads<T>(ByteReader r, Read<T> get, Read<T> peek, T want, uint width)
        {
            Assert.True(r.SetPos(0));
            Assert.True(peek(out var peeked));
            Assert.Equal(want, peeked);
            Assert.Equal(0u, r.GetPos());
            Assert.True(get(out var got));
            Assert.Equal(want, got);
            Assert.Equal(width, r.GetPos());
        }

        [Fact]
        public void TypedReadsGiveBigAndLittleEndianValues()
        {
            var d = Pinned(0x81, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88);
            var r = ByteReader.New(d);
            Reads<byte>(r, r.GetUint8, r.PeekUint8, 0x81, 1);
            // 0x81 as a signed byte is 129 - 256 = -127.
            Reads<sbyte>(r, r.GetInt8, r.PeekInt8, -127, 1);
            Reads<ushort>(r, r.GetUint16Be, r.PeekUint16Be, 0x8182, 2);
            Reads<ushort>(r, r.GetUint16Le, r.PeekUint16Le, 0x8281, 2);
            Reads<short>(r, r.GetInt16Be, r.PeekInt16Be, unchecked((short) 0x8182), 2);
            Reads<short>(r, r.GetInt16Le, r.PeekInt16Le, unchecked((short) 0x8281), 2);
            Reads<uint>(r, r.GetUint24Be, r.PeekUint24Be, 0x818283, 3);
            Reads<uint>(r, r.GetUint24Le, r.PeekUint24Le, 0x838281, 3);
            // Signed 24-bit reads sign-extend. 0x818283 has its top bit set, so the value is
            // 0x818283 - 0x1000000.
            Reads<int>(r, r.GetInt24Be, r.PeekInt24Be, 0x818283 - 0x1000000, 3);
            Reads<int>(r, r.GetInt24Le, r.PeekInt24Le, 0x838281 - 0x1000000, 3);
            Reads<uint>(r, r.GetUint32Be, r.PeekUint32Be, 0x81828384, 4);
            Reads<uint>(r, r.GetUint32Le, r.PeekUint32Le, 0x84838281, 4);
            Reads<int>(r, r.GetInt32Be, r.PeekInt32Be, unchecked((int) 0x81828384), 4);
            Reads<int>(r, r.GetInt32Le, r.PeekInt32Le, unchecked((int) 0x84838281), 4);
            Reads<ulong>(r, r.GetUint64Be, r.PeekUint64Be, 0x8182838485868788, 8);
            Reads<ulong>(r, r.GetUint64Le, r.PeekUint64Le, 0x8887868584838281, 8);
            Reads<long>(r, r.GetInt64Be, r.PeekInt64Be, unchecked((long) 0x8182838485868788), 8);
            Reads<long>(r, r.GetInt64Le, r.PeekInt64Le, unchecked((long) 0x8887868584838281), 8);
            // Float reads are compared with the same bytes decoded by BinaryPrimitives.
            Reads<float>(r, r.GetFloat32Be, r.PeekFloat32Be, BinaryPrimitives.ReadSingleBigEndian(d), 4);
            Reads<float>(r, r.GetFloat32Le, r.PeekFloat32Le, BinaryPrimitives.ReadSingleLittleEndian(d), 4);
            Reads<double>(r, r.GetFloat64Be, r.PeekFloat64Be, BinaryPrimitives.ReadDoubleBigEndian(d), 8);
            Reads<double>(r, r.GetFloat64Le, r.PeekFloat64Le, BinaryPrimitives.ReadDoubleLittleEndian(d), 8);
        }

        [Fact]
        public void PositionMovesOnlyWithinTheData()
        {
            var d = Pinned(1, 2, 3, 4, 5);
            var r = ByteReader.New(d);
            Assert.Equal(Marshal.UnsafeAddrOfPinnedArrayElement(d, 0), r.Handle.GetData());
            Assert.True(r.Skip(3));
            Assert.Equal(3u, r.GetPos());
            // The Byte property reports the same byte position as GetPos.
            Assert.Equal(3u, r.Byte);
            Assert.Equal(2u, r.GetRemaining());
            Assert.Equal(5u, r.GetSize());
            Assert.Equal(5u, r.Size);

            // With 2 bytes left, the 3- and 4-byte reads, a 3-byte skip and a seek past the 5-byte
            // end all fail, and the position stays at 3.
            Assert.False(r.GetUint24Be(out _));
            Assert.False(r.PeekUint32Le(out _));
            Assert.False(r.Skip(3));
            Assert.False(r.SetPos(6));
            Assert.Equal(3u, r.GetPos());

            // Setting Byte moves the position directly, so the next read gives d[1], which is 2.
            r.Byte = 1;
            Assert.True(r.GetUint8(out var b));
            Assert.Equal(2, b);
            // Shrinking Size to the current position 2 leaves nothing to read.
            r.Size = 2;
            Assert.Equal(0u, r.GetRemaining());

            var other = Pinned(9, 8);
            // A reader made without data fails every read until Init points it at an array.
            var fresh = new ByteReader();
            Assert.False(fresh.GetUint8(out _));
            fresh.Init(other);
            Assert.Equal(2u, fresh.GetSize());
            Assert.True(fresh.GetUint16Be(out var u));
            Assert.Equal(0x0908, u);
        }

        [Fact]
        public void MaskedScanFindsPatternOrGivesAllOnes()
        {
            var d = Pinned(0x00, 0x00, 0x01, 0xB3, 0x47, 0x00, 0x00, 0x01, 0xB8, 0x11);
            var r = ByteReader.New(d);
            // The mask keeps the top three bytes, so the pattern matches 00 00 01 followed by any
            // byte. From offset 0 the match is at the very start.
            Assert.Equal(0u, r.MaskedScanUint32(0xFFFFFF00, 0x00000100, 0, 10));
            // Starting at offset 1 passes over the first match and finds the next one at offset 5.
            Assert.Equal(5u, r.MaskedScanUint32(0xFFFFFF00, 0x00000100, 1, 9));
            // The peek variant also returns the four matched bytes, 00 00 01 B8.
            Assert.Equal(5u, r.MaskedScanUint32Peek(0xFFFFFF00, 0x00000100, 1, 9, out var value));
            Assert.Equal(0x000001B8u, value);
            // No four bytes equal 00 00 01 FF, so both variants return all ones (uint.MaxValue).
            Assert.Equal(uint.MaxValue, r.MaskedScanUint32(0xFFFFFFFF, 0x000001FF, 0, 10));
            Assert.Equal(uint.MaxValue, r.MaskedScanUint32Peek(0xFFFFFFFF, 0x000001FF, 0, 10, out _));
            // None of the scans moved the position.
            Assert.Equal(0u, r.GetPos());
        }

        [Fact]
        public void SubReadersCoverTheNextBytes()
        {
            var d = Pinned(1, 2, 3, 4, 5, 6);
            var r = ByteReader.New(d);
            // One sub-reader object is reused, and each call sets it up over the next bytes.
            var sub = new ByteReader();
            // Peeking gives a sub-reader over the first 2 bytes without advancing the parent.
            Assert.True(r.PeekSubReader(sub, 2));
            Assert.Equal(0u, r.GetPos());
            Assert.Equal(2u, sub.GetSize());
            Assert.True(sub.GetUint16Be(out var first));
            Assert.Equal(0x0102, first);

            // Getting advances the parent past the 4 bytes that the sub-reader covers.
            Assert.True(r.GetSubReader(sub, 4));
            Assert.Equal(4u, r.GetPos());
            Assert.True(sub.GetUint32Be(out var all));
            Assert.Equal(0x01020304u, all);
            // The sub-reader stops at its own size even though the parent has more data.
            Assert.False(sub.GetUint8(out _));

            // Only 2 bytes remain in the parent, so a 3-byte sub-reader fails both ways and the
            // parent does not move.
            Assert.False(r.GetSubReader(sub, 3));
            Assert.False(r.PeekSubReader(sub, 3));
            Assert.Equal(4u, r.GetPos());
        }

        [Fact]
        public void StringsAreReadAndSkipped()
        {
            // UTF-8 "hé" (é takes two bytes) plus its terminator is 4 bytes, and "ab" and "cd"
            // with terminators are 3 each. UTF-16 "x" plus a two-byte terminator is 4 bytes,
            // UTF-32 "y" plus a four-byte terminator is 8, and "zz" at the end has no terminator.
            var d = Pinned([.. "hé\0"u8, .. "ab\0"u8, .. "cd\0"u8, 0x78, 0, 0, 0, 0x79, 0, 0, 0, 0, 0, 0, 0, .. "zz"u8]);
            var r = ByteReader.New(d);
            Assert.True(r.PeekStringUtf8(out var s));
            Assert.Equal("hé", s);
            Assert.Equal(0u, r.GetPos());
            Assert.True(r.GetStringUtf8(out s));
            Assert.Equal("hé", s);
            // The position moves past the terminator: 3 bytes of text plus 1.
            Assert.Equal(4u, r.GetPos());
            Assert.True(r.DupStringUtf8(out s));
            Assert.Equal("ab", s);
            Assert.Equal(7u, r.GetPos());
            Assert.True(r.SkipStringUtf8());
            Assert.True(r.SkipStringUtf16());
            // "cd" takes the position from 7 to 10, and the UTF-16 string from 10 to 14.
            Assert.Equal(14u, r.GetPos());
            Assert.True(r.SkipStringUtf32());
            // 14 + 8 = 22.
            Assert.Equal(22u, r.GetPos());

            // "zz" has no terminator: the calls fail and the native side leaves no string.
            Assert.False(r.SkipStringUtf8());
            Assert.False(r.GetStringUtf8(out _));
            Assert.False(r.PeekStringUtf8(out _));
            Assert.False(r.DupStringUtf8(out _));
            Assert.Equal(22u, r.GetPos());
        }

        [Fact]
        public void InternalCallsGiveRawData()
        {
            var d = Pinned(1, 2, 3, 4, 5, 0x41, 0, 0, 0, 0x42, 0, 0, 0, 0, 0, 0, 0);
            var r = ByteReader.New(d);
            // PeekData returns a pointer into the caller's array, not a copy.
            Assert.True(Raw.PeekData(r.Handle, 2, out var peeked));
            Assert.Equal(Marshal.UnsafeAddrOfPinnedArrayElement(d, 0), peeked);
            Assert.True(Raw.GetData(r.Handle, 2, out var got));
            Assert.Equal(peeked, got);
            Assert.Equal(2u, r.GetPos());

            // DupData copies bytes 3, 4 and 5 into GLib memory, which the caller frees, and moves
            // to position 5.
            Assert.True(Raw.DupData(r.Handle, 3, out var dup));
            var copy = new byte[3];
            Marshal.Copy(dup, copy, 0, 3);
            GLib.Functions.Free(dup);
            Assert.Equal(new byte[] { 3, 4, 5 }, copy);
            // Only 12 bytes remain after position 5.
            Assert.False(Raw.GetData(r.Handle, 13, out _));

            // At position 5, the bytes 41 00 and a 00 00 terminator give "A" and move the position
            // to 9.
            Assert.True(Raw.DupStringUtf16(r.Handle, out var utf16));
            Assert.Equal("A", Marshal.PtrToStringUni(utf16));
            GLib.Functions.Free(utf16);
            // At 9 come 42 00 00 00 and a four-byte terminator. The copy keeps the terminator as a
            // zero second code unit, and the position ends at 17, the end of the data.
            Assert.True(Raw.DupStringUtf32(r.Handle, out var utf32));
            Assert.Equal(0x42, Marshal.ReadInt32(utf32));
            Assert.Equal(0, Marshal.ReadInt32(utf32, 4));
            GLib.Functions.Free(utf32);
            Assert.Equal(17u, r.GetPos());
        }
    }
}
