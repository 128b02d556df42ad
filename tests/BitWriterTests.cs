/*
 * Writes bits of each width with the raw BitWriter calls, then checks the bytes produced and how
 * the data is handed over. It also checks that a writer over a caller's 2-byte array refuses a
 * write that would overflow it.
 */
using System;
using System.Runtime.InteropServices;
using Raw = GstBase.Internal.BitWriter;

namespace GstBase.Tests
{
    public class BitWriterTests
    {
        /// <summary>
        /// Copies length bytes from native memory into a managed array for comparison.
        /// </summary>
        static byte[] Copy(nint data, int length)
        {
            var bytes = new byte[length];
            Marshal.Copy(data, bytes, 0, length);
            return bytes;
        }

        [Fact]
        public void PutsBitsOfEachWidthAndHandsThemOver()
        {
            var h = new BitWriter(Raw.New()).Handle;
            Assert.True(Raw.PutBitsUint8(h, 0b101, 3));
            Assert.True(Raw.PutBitsUint16(h, 0b0_1100_0001, 9));
            // Pads 101 followed by 0_1100_0001 (1010 1100 0001) with ones up to 16 bits, giving AC
            // 1F.
            Assert.True(Raw.AlignBytes(h, 1));
            Assert.Equal(16u, Raw.GetSize(h));
            Assert.True(Raw.PutBitsUint32(h, 0x3456789A, 32));
            Assert.True(Raw.PutBitsUint64(h, 0xC_DEF0_1122, 36));
            // The 36 bits of C DEF0 1122 leave half a byte, which is padded with zeros to give a
            // final 0x20.
            Assert.True(Raw.AlignBytes(h, 0));
            var tail = new byte[] { 0x33, 0x44 };
            Assert.True(Raw.PutBytes(h, ref tail[0], 2));
            Assert.Equal(104u, Raw.GetSize(h));
            Assert.Equal(104u, h.GetBitSize());

            var expected = Convert.FromHexString("AC1F3456789ACDEF0112203344");
            var data = Raw.GetData(h);
            Assert.Equal(h.GetData(), data);
            Assert.Equal(expected, Copy(data, 13));

            // Moving the position back to 8 truncates the size, so only 0xAC is handed over.
            Assert.True(Raw.SetPos(h, 8));
            Assert.Equal(8u, Raw.GetSize(h));
            // The returned memory belongs to the caller and is freed with GLib.
            var owned = Raw.ResetAndGetData(h);
            Assert.Equal(new byte[] { 0xAC }, Copy(owned, 1));
            GLib.Functions.Free(owned);
            Assert.Equal(0u, Raw.GetSize(h));
        }

        [Fact]
        public void WriterOverCallerMemoryStopsWhenFull()
        {
            var mem = GC.AllocateArray<byte>(2, pinned: true);
            var h = Raw.NewWithData(ref mem[0], 2, false);
            Assert.True(Raw.PutBitsUint16(h, 0xABC, 12));
            // Only 4 bits are left after 12, so a 5-bit put fails and the size stays at 12.
            Assert.False(Raw.PutBitsUint8(h, 0, 5));
            Assert.Equal(12u, Raw.GetSize(h));
            Assert.Equal(4u, Raw.GetRemaining(h));
            Assert.Equal(new byte[] { 0xAB, 0xC0 }, mem);
            var buffer = new Gst.Buffer(Raw.ResetAndGetBuffer(h));
            Assert.Equal(new byte[] { 0xAB, 0xC0 }, Native.Bytes(buffer));
        }
    }
}
