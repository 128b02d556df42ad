/*
 * Binds the GStreamer base library's byte writer, which builds a block of bytes at a cursor kept
 * in a native struct reached through a ByteWriterHandle. New, NewWithSize and NewWithData allocate
 * that struct, and the Init functions fill in an existing one. The Put functions write at the
 * cursor and advance it, growing storage unless the writer is fixed, in which case they return
 * false once it is full. PutBuffer is written in C#, and ResetAndGetData or ResetAndGetBuffer
 * finish by handing the written bytes to the caller.
 */
using System;

namespace GstBase.Internal
{
	public unsafe class ByteWriter 
	{
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_new")]
		public static extern GstBase.Internal.ByteWriterOwnedHandle New();
	
		/// <summary>
		/// With initialized true the readable size starts at size; with false it starts at zero.
		/// The cursor starts at zero in both cases, so puts overwrite from the beginning. The
		/// writer is fixed to size bytes and keeps the pointer without copying, so data must stay
		/// at the same address while the writer is used.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_new_with_data")]
		public static extern GstBase.Internal.ByteWriterOwnedHandle NewWithData(ref byte data, uint size, bool initialized);
	
		/// <summary>
		/// Preallocates size bytes. With fixed true the writer never grows past that, so a put that
		/// would exceed it returns false.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_new_with_size")]
		public static extern GstBase.Internal.ByteWriterOwnedHandle NewWithSize(uint size, bool @fixed);
	
		/// <summary>
		/// Secures size bytes of room after the cursor, reallocating a growable writer. A fixed
		/// writer without that room returns false.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_ensure_free_space")]
		public static extern bool EnsureFreeSpace(GstBase.Internal.ByteWriterHandle writer, uint size);
	
		/// <summary>
		/// Writes size copies of value: filling with 0 and a size of 4 adds four zero bytes.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_fill")]
		public static extern bool Fill(GstBase.Internal.ByteWriterHandle writer, byte value, uint size);
	
		/// <summary>
		/// For a fixed writer this is the room left after the cursor. For a growable writer it is
		/// 0xFFFFFFFF, since only memory limits it.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_get_remaining")]
		public static extern uint GetRemaining(GstBase.Internal.ByteWriterHandle writer);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_init")]
		public static extern void Init(GstBase.Internal.ByteWriterHandle writer);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_init_with_data")]
		public static extern void InitWithData(GstBase.Internal.ByteWriterHandle writer, ref byte data, uint size, bool initialized);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_init_with_size")]
		public static extern void InitWithSize(GstBase.Internal.ByteWriterHandle writer, uint size, bool @fixed);
	
		/// <summary>
		/// libgstbase exports no gst_byte_writer_put_buffer (its header has it inline only), so this
		/// does what that inline does: a size of -1 takes the rest of the buffer from offset, then
		/// room is made and the bytes are copied in at the position.
		/// </summary>
		public static bool PutBuffer(GstBase.Internal.ByteWriterHandle writer, Gst.Internal.BufferHandle buffer, nuint offset, nint size)
		{
			// With a 100-byte buffer, offset 30 and size -1, size becomes 70. An offset of 100 or
			// more returns true having written nothing.
			if (size == -1)
			{
				size = (nint) Gst.Internal.Buffer.GetSize(buffer);
				if (offset >= (nuint) size)
					return true;
				size -= (nint) offset;
			}
			// Room is secured before any copy, so a full fixed writer returns false with its state
			// unchanged.
			if (!EnsureFreeSpace(writer, (uint) size))
				return false;
			var parent = writer.GetParent();
			// Data + Byte is the address at the cursor, and the copy takes size bytes starting at
			// offset in the buffer.
			Gst.Internal.Buffer.Extract(buffer, offset, parent.Data + (nint) parent.Byte, (nuint) size);
			parent.Byte += (uint) size;
			// Size only grows. With Size 50 and Byte 10, writing 20 leaves Byte 30 and Size 50,
			// while writing 20 from Byte 45 makes both 65.
			parent.Size = Math.Max(parent.Size, parent.Byte);
			// The updated struct is written back so later native puts start after the copied
			// bytes.
			writer.SetParent(parent);
			return true;
		}
	
		/// <summary>
		/// Copies size bytes from data during the call, so unlike NewWithData no pointer is kept.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_data")]
		public static extern bool PutData(GstBase.Internal.ByteWriterHandle writer, ref byte data, uint size);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_float32_be")]
		public static extern bool PutFloat32Be(GstBase.Internal.ByteWriterHandle writer, float val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_float32_le")]
		public static extern bool PutFloat32Le(GstBase.Internal.ByteWriterHandle writer, float val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_float64_be")]
		public static extern bool PutFloat64Be(GstBase.Internal.ByteWriterHandle writer, double val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_float64_le")]
		public static extern bool PutFloat64Le(GstBase.Internal.ByteWriterHandle writer, double val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_int16_be")]
		public static extern bool PutInt16Be(GstBase.Internal.ByteWriterHandle writer, short val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_int16_le")]
		public static extern bool PutInt16Le(GstBase.Internal.ByteWriterHandle writer, short val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_int24_be")]
		public static extern bool PutInt24Be(GstBase.Internal.ByteWriterHandle writer, int val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_int24_le")]
		public static extern bool PutInt24Le(GstBase.Internal.ByteWriterHandle writer, int val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_int32_be")]
		public static extern bool PutInt32Be(GstBase.Internal.ByteWriterHandle writer, int val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_int32_le")]
		public static extern bool PutInt32Le(GstBase.Internal.ByteWriterHandle writer, int val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_int64_be")]
		public static extern bool PutInt64Be(GstBase.Internal.ByteWriterHandle writer, long val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_int64_le")]
		public static extern bool PutInt64Le(GstBase.Internal.ByteWriterHandle writer, long val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_int8")]
		public static extern bool PutInt8(GstBase.Internal.ByteWriterHandle writer, sbyte val);
	
		/// <summary>
		/// data must be the first unit of a zero-terminated 16-bit string. Everything up to and
		/// including the terminator is written, so two characters add six bytes.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_string_utf16")]
		public static extern bool PutStringUtf16(GstBase.Internal.ByteWriterHandle writer, ref ushort data);
	
		/// <summary>
		/// With 32-bit units, two characters plus the terminator add twelve bytes.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_string_utf32")]
		public static extern bool PutStringUtf32(GstBase.Internal.ByteWriterHandle writer, ref uint data);
	
		/// <summary>
		/// Writes the UTF-8 bytes followed by a single zero byte.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_string_utf8")]
		public static extern bool PutStringUtf8(GstBase.Internal.ByteWriterHandle writer, GLib.Internal.NonNullableUtf8StringHandle data);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_uint16_be")]
		public static extern bool PutUint16Be(GstBase.Internal.ByteWriterHandle writer, ushort val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_uint16_le")]
		public static extern bool PutUint16Le(GstBase.Internal.ByteWriterHandle writer, ushort val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_uint24_be")]
		public static extern bool PutUint24Be(GstBase.Internal.ByteWriterHandle writer, uint val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_uint24_le")]
		public static extern bool PutUint24Le(GstBase.Internal.ByteWriterHandle writer, uint val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_uint32_be")]
		public static extern bool PutUint32Be(GstBase.Internal.ByteWriterHandle writer, uint val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_uint32_le")]
		public static extern bool PutUint32Le(GstBase.Internal.ByteWriterHandle writer, uint val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_uint64_be")]
		public static extern bool PutUint64Be(GstBase.Internal.ByteWriterHandle writer, ulong val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_uint64_le")]
		public static extern bool PutUint64Le(GstBase.Internal.ByteWriterHandle writer, ulong val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_put_uint8")]
		public static extern bool PutUint8(GstBase.Internal.ByteWriterHandle writer, byte val);
	
		/// <summary>
		/// Frees storage the writer allocated and returns it to empty. Memory passed in through
		/// NewWithData is not freed.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_reset")]
		public static extern void Reset(GstBase.Internal.ByteWriterHandle writer);
	
		/// <summary>
		/// Hands the written bytes over as a new buffer owned by the caller, then resets the
		/// writer.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_reset_and_get_buffer")]
		public static extern Gst.Internal.BufferOwnedHandle ResetAndGetBuffer(GstBase.Internal.ByteWriterHandle writer);
	
		/// <summary>
		/// Hands the written bytes over as raw memory and resets the writer. The caller must free
		/// that memory with GLib's free.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_writer_reset_and_get_data")]
		public static extern nint ResetAndGetData(GstBase.Internal.ByteWriterHandle writer);
	}
}
