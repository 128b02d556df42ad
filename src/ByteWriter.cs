/*
 * Wraps GStreamer's native byte writer, which builds up a block of bytes by writing typed values
 * at the current position. One of the New or Init calls sets up a writer over caller memory or
 * over memory it allocates, and the writer can grow that memory unless it is fixed. Each Put call
 * returns false instead of throwing when the value does not fit. ResetAndGetBuffer hands the
 * written bytes over as a Gst.Buffer and clears the writer, and every call shares the state behind
 * Handle.
 */
using System;
using System.Runtime.InteropServices;
using static GstBase.Constants;

namespace GstBase
{
    public sealed class ByteWriter
    {
        /// <summary>
        /// As in the reader, the handle is the only state and the basis for equality and hashing.
        /// </summary>
        public GstBase.Internal.ByteWriterOwnedHandle Handle { get; }

        public ByteWriter(GstBase.Internal.ByteWriterOwnedHandle handle)
        {
            Handle = handle;
        }

        public ByteWriter() : this(GstBase.Internal.ByteWriterOwnedHandle.Create())
        {
        }

        /// <summary>
        /// AllocSize, Fixed and Owned are set directly on the handle's fields, with no checks on
        /// this side.
        /// </summary>
        public uint AllocSize { get { return Handle.GetAllocSize(); } set { Handle.SetAllocSize(value); } }
        public bool Fixed { get { return Handle.GetFixed(); } set { Handle.SetFixed(value); } }
        public bool Owned { get { return Handle.GetOwned(); } set { Handle.SetOwned(value); } }

        public static ByteWriter New ()
        {
            var result = GstBase.Internal.ByteWriter.New();
            
            ByteWriter ret = new ByteWriter(result);
            return ret;
        }

        /// <summary>
        /// data refers to the first of size bytes of caller memory, which must stay alive and
        /// unmoved while the writer uses it. initialized says whether those bytes already hold
        /// content.
        /// </summary>
        public static ByteWriter NewWithData (ref byte data, uint size, bool initialized)
        {
            
            var result = GstBase.Internal.ByteWriter.NewWithData(ref data, size, initialized);
            
            ByteWriter ret = new ByteWriter(result);
            return ret;
        }

        /// <summary>
        /// Allocates size bytes up front. When fixed is true the writer cannot grow, so writes
        /// beyond size fail.
        /// </summary>
        public static ByteWriter NewWithSize (uint size, bool @fixed)
        {
            var result = GstBase.Internal.ByteWriter.NewWithSize(size, @fixed);
            
            ByteWriter ret = new ByteWriter(result);
            return ret;
        }

        /// <summary>
        /// Returns true when size more bytes fit, growing the memory first if the writer is not
        /// fixed; a fixed writer with too little room returns false.
        /// </summary>
        public bool EnsureFreeSpace(uint size)
        {
            var result = GstBase.Internal.ByteWriter.EnsureFreeSpace(Handle, size);
            
            
            return result;
        }

        /// <summary>
        /// Writes size copies of value; for example, Fill(0, 4) writes four zero bytes and moves
        /// the position forward by 4.
        /// </summary>
        public bool Fill(byte value, uint size)
        {
            var result = GstBase.Internal.ByteWriter.Fill(Handle, value, size);
            
            
            return result;
        }

        /// <summary>
        /// Room left in the current memory before the writer has to grow, or before writes fail if
        /// it is fixed.
        /// </summary>
        public uint GetRemaining()
        {
            var result = GstBase.Internal.ByteWriter.GetRemaining(Handle);
            
            
            return result;
        }

        public void Init()
        {
            GstBase.Internal.ByteWriter.Init(Handle);
            
        }

        /// <summary>
        /// The same memory rule as NewWithData applies, with the length taken from the span.
        /// </summary>
        public void InitWithData(Span<byte> data, bool initialized)
        {
            GstBase.Internal.ByteWriter.InitWithData(Handle, ref MemoryMarshal.GetReference(data), (uint) (data.Length), initialized);
            
        }

        public void InitWithSize(uint size, bool @fixed)
        {
            GstBase.Internal.ByteWriter.InitWithSize(Handle, size, @fixed);
            
        }

        /// <summary>
        /// Copies size bytes of buffer starting at offset. size is signed so that -1 can request
        /// everything from offset to the end of the buffer.
        /// </summary>
        public bool PutBuffer(Gst.Buffer buffer, nuint offset, nint size)
        {
            var result = GstBase.Internal.ByteWriter.PutBuffer(Handle, buffer.Handle, offset, size);
            
            
            return result;
        }

        /// <summary>
        /// Copies the span's bytes at the current position; an empty span writes nothing.
        /// </summary>
        public bool PutData(Span<byte> data)
        {
            var result = GstBase.Internal.ByteWriter.PutData(Handle, ref MemoryMarshal.GetReference(data), (uint) (data.Length));
            
            
            return result;
        }

        /// <summary>
        /// Each Put call writes the value in the named byte order and moves forward by its width;
        /// for example, PutUint16Be(0x0102) writes 01 02 and PutUint16Le(0x0102) writes 02 01.
        /// </summary>
        public bool PutFloat32Be(float val)
        {
            var result = GstBase.Internal.ByteWriter.PutFloat32Be(Handle, val);
            
            
            return result;
        }

        public bool PutFloat32Le(float val)
        {
            var result = GstBase.Internal.ByteWriter.PutFloat32Le(Handle, val);
            
            
            return result;
        }

        public bool PutFloat64Be(double val)
        {
            var result = GstBase.Internal.ByteWriter.PutFloat64Be(Handle, val);
            
            
            return result;
        }

        public bool PutFloat64Le(double val)
        {
            var result = GstBase.Internal.ByteWriter.PutFloat64Le(Handle, val);
            
            
            return result;
        }

        public bool PutInt16Be(short val)
        {
            var result = GstBase.Internal.ByteWriter.PutInt16Be(Handle, val);
            
            
            return result;
        }

        public bool PutInt16Le(short val)
        {
            var result = GstBase.Internal.ByteWriter.PutInt16Le(Handle, val);
            
            
            return result;
        }

        /// <summary>
        /// Writes three bytes taken from val, so the 24-bit puts only suit values that fit in 24
        /// bits.
        /// </summary>
        public bool PutInt24Be(int val)
        {
            var result = GstBase.Internal.ByteWriter.PutInt24Be(Handle, val);
            
            
            return result;
        }

        public bool PutInt24Le(int val)
        {
            var result = GstBase.Internal.ByteWriter.PutInt24Le(Handle, val);
            
            
            return result;
        }

        public bool PutInt32Be(int val)
        {
            var result = GstBase.Internal.ByteWriter.PutInt32Be(Handle, val);
            
            
            return result;
        }

        public bool PutInt32Le(int val)
        {
            var result = GstBase.Internal.ByteWriter.PutInt32Le(Handle, val);
            
            
            return result;
        }

        public bool PutInt64Be(long val)
        {
            var result = GstBase.Internal.ByteWriter.PutInt64Be(Handle, val);
            
            
            return result;
        }

        public bool PutInt64Le(long val)
        {
            var result = GstBase.Internal.ByteWriter.PutInt64Le(Handle, val);
            
            
            return result;
        }

        public bool PutInt8(sbyte val)
        {
            var result = GstBase.Internal.ByteWriter.PutInt8(Handle, val);
            
            
            return result;
        }

        /// <summary>
        /// The using declaration frees the native UTF-8 copy when the method returns, so the bytes
        /// must be taken during the native call.
        /// </summary>
        public bool PutStringUtf8(string data)
        {
            using GLib.Internal.NonNullableUtf8StringOwnedHandle dataPtr = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(data);
            
            var result = GstBase.Internal.ByteWriter.PutStringUtf8(Handle, dataPtr);
            
            return result;
        }

        public bool PutUint16Be(ushort val)
        {
            var result = GstBase.Internal.ByteWriter.PutUint16Be(Handle, val);
            
            
            return result;
        }

        public bool PutUint16Le(ushort val)
        {
            var result = GstBase.Internal.ByteWriter.PutUint16Le(Handle, val);
            
            
            return result;
        }

        public bool PutUint24Be(uint val)
        {
            var result = GstBase.Internal.ByteWriter.PutUint24Be(Handle, val);
            
            
            return result;
        }

        public bool PutUint24Le(uint val)
        {
            var result = GstBase.Internal.ByteWriter.PutUint24Le(Handle, val);
            
            
            return result;
        }

        public bool PutUint32Be(uint val)
        {
            var result = GstBase.Internal.ByteWriter.PutUint32Be(Handle, val);
            
            
            return result;
        }

        public bool PutUint32Le(uint val)
        {
            var result = GstBase.Internal.ByteWriter.PutUint32Le(Handle, val);
            
            
            return result;
        }

        public bool PutUint64Be(ulong val)
        {
            var result = GstBase.Internal.ByteWriter.PutUint64Be(Handle, val);
            
            
            return result;
        }

        public bool PutUint64Le(ulong val)
        {
            var result = GstBase.Internal.ByteWriter.PutUint64Le(Handle, val);
            
            
            return result;
        }

        public bool PutUint8(byte val)
        {
            var result = GstBase.Internal.ByteWriter.PutUint8(Handle, val);
            
            
            return result;
        }

        /// <summary>
        /// Drops the written data and returns the writer to an empty state.
        /// </summary>
        public void Reset()
        {
            GstBase.Internal.ByteWriter.Reset(Handle);
            
        }

        /// <summary>
        /// The written bytes come back wrapped in a new Gst.Buffer, and the writer is reset so it
        /// can be set up again.
        /// </summary>
        public Gst.Buffer ResetAndGetBuffer()
        {
            var result = GstBase.Internal.ByteWriter.ResetAndGetBuffer(Handle);
            
            Gst.Buffer ret = new Gst.Buffer(result);
            return ret;
        }

        /// <summary>
        /// Equality and hashing follow the handle, as in ByteReader.
        /// </summary>
        public bool Equals(ByteWriter other)
        {
            if (other is null)
                return false;
            
            if (ReferenceEquals(this, other))
                return true;

            return Handle.Equals(other.Handle);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            return obj is ByteWriter other && Equals(other);
        }

        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }
    }
}
