/*
 * Reads a pinned 12-byte array through the raw BitReader calls, peeking and getting each width
 * from 8 to 64 bits. It also skips and seeks, and checks that reads past the 96-bit end fail
 * without moving the position.
 */
using System;
using System.Runtime.InteropServices;
using Raw = GstBase.Internal.BitReader;

namespace GstBase.Tests
{
    public class BitReaderTests
    {
        [Fact]
        public void ReadsBitsOfEachWidth()
        {
            // Pinned because the reader keeps the array's address.
            var d = GC.AllocateArray<byte>(12, pinned: true);
            new byte[] { 0xAC, 0x12, 0x34, 0x56, 0x78, 0x9A, 0xBC, 0xDE, 0xF0, 0x11, 0x22, 0x33 }.CopyTo(d, 0);
            var h = new BitReader(Raw.New(ref d[0], 12)).Handle;
            Assert.Equal(Marshal.UnsafeAddrOfPinnedArrayElement(d, 0), h.GetData());

            Assert.True(Raw.PeekBitsUint8(h, out var b, 3));
            Assert.Equal(0b101, b);
            Assert.Equal(0u, Raw.GetPos(h));
            Assert.True(Raw.GetBitsUint8(h, out b, 3));
            Assert.Equal(0b101, b);
            Assert.True(Raw.PeekBitsUint16(h, out var peeked16, 9));
            // 0xAC is 1010 1100, so the first three bits give 101. The next nine bits are 0 1100
            // from 0xAC followed by 0001 from 0x12.
            Assert.True(Raw.GetBitsUint16(h, out var s, 9));
            Assert.Equal(0b0_1100_0001, s);
            Assert.Equal(s, peeked16);
            // 3 + 9 = 12 bits have been read, which is byte 1, bit 4.
            Assert.Equal(12u, Raw.GetPos(h));
            Assert.Equal(1u, h.GetByte());
            Assert.Equal(4u, h.GetBit());

            // Aligns up to bit 16, the start of 0x34.
            Assert.True(Raw.SkipToByte(h));
            Assert.Equal(16u, Raw.GetPos(h));
            Assert.True(Raw.PeekBitsUint32(h, out var u, 32));
            Assert.Equal(0x3456789Au, u);
            Assert.True(Raw.GetBitsUint32(h, out u, 32));
            Assert.Equal(0x3456789Au, u);
            Assert.True(Raw.Skip(h, 4));
            // After skipping 4 bits into 0xBC (bit 52), the next 36 bits give C, DE, F0, 11, 22
            // and end at bit 88.
            Assert.True(Raw.PeekBitsUint64(h, out var peeked64, 36));
            Assert.True(Raw.GetBitsUint64(h, out var l, 36));
            Assert.Equal(0xC_DEF0_1122UL, l);
            Assert.Equal(l, peeked64);

            Assert.Equal(88u, Raw.GetPos(h));
            Assert.Equal(8u, Raw.GetRemaining(h));
            Assert.Equal(96u, Raw.GetSize(h));
            Assert.Equal(12u, h.GetSize());
            // Only the 8 bits of 0x33 remain, so each of these asks for too much and fails.
            Assert.False(Raw.GetBitsUint16(h, out _, 12));
            Assert.False(Raw.PeekBitsUint32(h, out _, 9));
            Assert.False(Raw.Skip(h, 9));
            Assert.False(Raw.SetPos(h, 97));
            Assert.Equal(88u, Raw.GetPos(h));

            // Bit 90 is byte 11, bit 2. The last six bits of 0x33 (0011 0011) are 110011, which is
            // 0x33 again.
            Assert.True(Raw.SetPos(h, 90));
            Assert.Equal(11u, h.GetByte());
            Assert.Equal(2u, h.GetBit());
            Assert.True(Raw.GetBitsUint8(h, out b, 6));
            Assert.Equal(0x33, b);
            Assert.Equal(0u, Raw.GetRemaining(h));
        }
    }
}
