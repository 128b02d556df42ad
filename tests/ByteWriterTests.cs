/*
 * Tests the ByteWriter wrapper: a growable writer encoding every typed value in both byte orders,
 * copying from a buffer at an offset, and fixed-size writers that refuse data that would overflow.
 * It also covers writing into caller memory and handing the written bytes over, either as a Gst
 * buffer or as raw GLib memory.
 */
using System;
using System.Runtime.InteropServices;

namespace GstBase.Tests
{
    public class ByteWriterTests
    {
        [Fact]
        public void GrowableWriterPutsEveryType()
        {
            var w = ByteWriter.New();
            Assert.False(w.Fixed);
            Assert.True(w.Owned);
            // A growable writer reports unlimited room as uint.MaxValue.
            Assert.Equal(uint.MaxValue, w.GetRemaining());
            Assert.True(w.PutUint8(0x81));
            Assert.True(w.PutInt8(-2));
            Assert.True(w.PutUint16Be(0x0102));
            Assert.True(w.PutUint16Le(0x0102));
            Assert.True(w.PutInt16Be(-2));
            Assert.True(w.PutInt16Le(-2));
            Assert.True(w.PutUint24Be(0x010203));
            Assert.True(w.PutUint24Le(0x010203));
            Assert.True(w.PutInt24Be(-2));
            Assert.True(w.PutInt24Le(-2));
            Assert.True(w.PutUint32Be(0x01020304));
            Assert.True(w.PutUint32Le(0x01020304));
            Assert.True(w.PutInt32Be(-2));
            Assert.True(w.PutInt32Le(-2));
            Assert.True(w.PutUint64Be(0x0102030405060708));
            Assert.True(w.PutUint64Le(0x0102030405060708));
            Assert.True(w.PutInt64Be(-2));
            Assert.True(w.PutInt64Le(-2));
            Assert.True(w.PutFloat32Be(1.5f));
            Assert.True(w.PutFloat32Le(1.5f));
            Assert.True(w.PutFloat64Be(-2.5));
            Assert.True(w.PutFloat64Le(-2.5));
            Assert.True(w.PutData(new byte[] { 9, 8 }));
            // PutStringUtf8 writes the terminator too: 68 C3 A9 00.
            Assert.True(w.PutStringUtf8("hé"));
            Assert.True(w.Fill(0xAA, 2));
            // EnsureFreeSpace only reserves capacity and writes nothing, so the expected bytes end
            // with the fill.
            Assert.True(w.EnsureFreeSpace(1000));
            Assert.True(w.AllocSize >= 1000);

            // Each group comes from one or two Put calls above, big-endian first. -2 is FF...FE
            // big-endian and FE...FF little-endian, 1.5f is 3FC00000 and -2.5 is C004000000000000.
            var expected = Convert.FromHexString(
                "81FE" + "01020201" + "FFFEFEFF" + "010203030201" + "FFFFFEFEFFFF" +
                "0102030404030201" + "FFFFFFFEFEFFFFFF" +
                "01020304050607080807060504030201" + "FFFFFFFFFFFFFFFEFEFFFFFFFFFFFFFF" +
                "3FC000000000C03F" + "C00400000000000000000000000004C0" +
                "0908" + "68C3A900" + "AAAA");
            Assert.Equal(expected, Native.Bytes(w.ResetAndGetBuffer()));
        }

        [Fact]
        public void PutBufferCopiesFromAnOffset()
        {
            // Fixed at 4 bytes, so the copies below have to fill it exactly.
            var w = ByteWriter.NewWithSize(4, true);
            var buffer = new Gst.Buffer(new Gst.Internal.BufferOwnedHandle(Native.Buffer(1, 2, 3, 4, 5)));
            // Copies 2 bytes starting at offset 1, which are 2 and 3.
            Assert.True(w.PutBuffer(buffer, 1, 2));
            // A size of -1 means up to the end of the buffer. From offset 0 that is 5 bytes, more
            // than the 2 left, so nothing is written.
            Assert.False(w.PutBuffer(buffer, 0, -1));
            // Offset 5 is the end of the buffer, so -1 copies zero bytes and succeeds.
            Assert.True(w.PutBuffer(buffer, 5, -1));
            // From offset 3 the rest is 4 and 5, which fills the writer.
            Assert.True(w.PutBuffer(buffer, 3, -1));
            Assert.Equal(new byte[] { 2, 3, 4, 5 }, Native.Bytes(w.ResetAndGetBuffer()));
        }

        [Fact]
        public void FixedWriterRefusesWhatDoesNotFit()
        {
            var w = ByteWriter.NewWithSize(4, true);
            Assert.True(w.Fixed);
            Assert.True(w.Owned);
            Assert.Equal(4u, w.AllocSize);
            Assert.True(w.PutUint16Be(0x0102));
            Assert.Equal(2u, w.GetRemaining());
            // 3 bytes do not fit in the 2 left, and the string also needs 3 once its terminator is
            // counted.
            Assert.False(w.PutUint24Le(1));
            Assert.False(w.PutData(new byte[3]));
            Assert.False(w.PutStringUtf8("ab"));
            Assert.False(w.Fill(0, 3));
            // On this fixed writer EnsureFreeSpace only checks the room left and does not change
            // it.
            Assert.False(w.EnsureFreeSpace(3));
            Assert.True(w.EnsureFreeSpace(2));
            Assert.Equal(2u, w.GetRemaining());

            // Reset clears the whole struct, so nothing can be put until Init.
            w.Reset();
            Assert.False(w.Fixed);
            Assert.False(w.Owned);
            Assert.Equal(0u, w.AllocSize);
            Assert.False(w.PutUint8(1));
            w.Init();
            Assert.True(w.PutUint8(7));
            Assert.Equal(new byte[] { 7 }, Native.Bytes(w.ResetAndGetBuffer()));
        }

        [Fact]
        public void NewWithDataWritesIntoCallerMemory()
        {
            var mem = GC.AllocateArray<byte>(4, pinned: true);
            // A fixed writer over the caller's 4 bytes, which the writer does not own.
            var w = ByteWriter.NewWithData(ref mem[0], 4, false);
            Assert.True(w.Fixed);
            Assert.False(w.Owned);
            Assert.Equal(Marshal.UnsafeAddrOfPinnedArrayElement(mem, 0), w.Handle.GetParent().Data);
            Assert.True(w.PutUint24Be(0x0A0B0C));
            // Only 1 byte is left after the 3-byte put, so the 2-byte put fails and the last byte
            // stays 0.
            Assert.False(w.PutUint16Be(1));
            Assert.Equal(new byte[] { 0x0A, 0x0B, 0x0C, 0 }, mem);
        }

        [Fact]
        public void ResetAndGetDataHandsOverTheBytes()
        {
            var w = ByteWriter.New();
            Assert.True(w.PutUint16Le(0x0201));
            // Hands over the written bytes as GLib memory for the caller to free and resets the
            // writer, which leaves AllocSize at 0.
            var data = GstBase.Internal.ByteWriter.ResetAndGetData(w.Handle);
            var copy = new byte[2];
            Marshal.Copy(data, copy, 0, 2);
            GLib.Functions.Free(data);
            Assert.Equal(new byte[] { 1, 2 }, copy);
            Assert.Equal(0u, w.AllocSize);
        }
    }
}
