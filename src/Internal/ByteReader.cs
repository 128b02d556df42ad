/*
 * Declares direct bindings to the GStreamer base library's byte reader, which parses a block of
 * memory through a cursor kept in a native struct that every call reaches through a
 * ByteReaderHandle. New allocates that struct and returns an owned handle, while Init fills in one
 * the caller already holds. The get functions read a value and move the cursor past it, and the
 * peek functions read the same value without moving. The dup functions return freshly allocated
 * copies, and the skip functions only move. Each bool result is false when too few bytes remain,
 * and in that case the cursor stays where it was.
 */
using System;

namespace GstBase.Internal
{
	public unsafe class ByteReader 
	{
		/// <summary>
		/// The reader stores the address of the first byte and does not copy the size bytes behind
		/// it, so that memory has to stay at the same address, and alive, for as long as the
		/// returned reader or any sub-reader is used. The owned handle frees only the reader
		/// struct, never the data.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_new")]
		public static extern GstBase.Internal.ByteReaderOwnedHandle New(ref byte data, uint size);
	
		/// <summary>
		/// Copies the next size bytes into new memory, returns its address in val and advances by
		/// size. The caller owns that memory and must release it with GLib's free, since a raw nint
		/// carries no release logic.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_dup_data")]
		public static extern bool DupData(GstBase.Internal.ByteReaderHandle reader, uint size, out nint val);
	
		/// <summary>
		/// Reads 16-bit units up to and including a zero unit, returns a newly allocated copy in
		/// str and moves past the terminator. It returns false when no terminator occurs before the
		/// end. The caller frees str.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_dup_string_utf16")]
		public static extern bool DupStringUtf16(GstBase.Internal.ByteReaderHandle reader, out nint str);
	
		/// <summary>
		/// Same as the 16-bit form but with 32-bit units, so a two-character string plus its
		/// four-byte terminator moves the cursor by 12 bytes.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_dup_string_utf32")]
		public static extern bool DupStringUtf32(GstBase.Internal.ByteReaderHandle reader, out nint str);
	
		/// <summary>
		/// The UTF-8 copy comes back in an owned string handle, so unlike the 16- and 32-bit forms
		/// the wrapper releases it. The terminator is a single zero byte.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_dup_string_utf8")]
		public static extern bool DupStringUtf8(GstBase.Internal.ByteReaderHandle reader, out GLib.Internal.NullableUtf8StringOwnedHandle str);
	
		/// <summary>
		/// Returns in val a pointer into the reader's own data rather than a copy, then advances by
		/// size. The pointer stays valid only as long as that underlying memory does.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_data")]
		public static extern bool GetData(GstBase.Internal.ByteReaderHandle reader, uint size, out nint val);
	
		/// <summary>
		/// Reads four bytes as an IEEE single in big-endian order. The float64 forms take eight
		/// bytes, and the Le forms reverse the byte order.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_float32_be")]
		public static extern bool GetFloat32Be(GstBase.Internal.ByteReaderHandle reader, out float val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_float32_le")]
		public static extern bool GetFloat32Le(GstBase.Internal.ByteReaderHandle reader, out float val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_float64_be")]
		public static extern bool GetFloat64Be(GstBase.Internal.ByteReaderHandle reader, out double val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_float64_le")]
		public static extern bool GetFloat64Le(GstBase.Internal.ByteReaderHandle reader, out double val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_int16_be")]
		public static extern bool GetInt16Be(GstBase.Internal.ByteReaderHandle reader, out short val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_int16_le")]
		public static extern bool GetInt16Le(GstBase.Internal.ByteReaderHandle reader, out short val);
	
		/// <summary>
		/// The 24-bit reads consume three bytes and widen them to 32 bits. The signed form extends
		/// the top bit, so bytes FF FF FE give -2 here, while GetUint24Be gives 0xFFFFFE
		/// (16777214).
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_int24_be")]
		public static extern bool GetInt24Be(GstBase.Internal.ByteReaderHandle reader, out int val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_int24_le")]
		public static extern bool GetInt24Le(GstBase.Internal.ByteReaderHandle reader, out int val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_int32_be")]
		public static extern bool GetInt32Be(GstBase.Internal.ByteReaderHandle reader, out int val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_int32_le")]
		public static extern bool GetInt32Le(GstBase.Internal.ByteReaderHandle reader, out int val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_int64_be")]
		public static extern bool GetInt64Be(GstBase.Internal.ByteReaderHandle reader, out long val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_int64_le")]
		public static extern bool GetInt64Le(GstBase.Internal.ByteReaderHandle reader, out long val);
	
		/// <summary>
		/// A one-byte read, so byte order does not apply and only signedness differs: byte 0xFF
		/// gives -1 here and 255 from GetUint8.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_int8")]
		public static extern bool GetInt8(GstBase.Internal.ByteReaderHandle reader, out sbyte val);
	
		/// <summary>
		/// Position, size and remaining are tied by remaining = size - pos. For example, a size of
		/// 10 and a position of 4 leave 6 remaining.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_pos")]
		public static extern uint GetPos(GstBase.Internal.ByteReaderHandle reader);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_remaining")]
		public static extern uint GetRemaining(GstBase.Internal.ByteReaderHandle reader);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_size")]
		public static extern uint GetSize(GstBase.Internal.ByteReaderHandle reader);
	
		/// <summary>
		/// Returns a pointer into the reader's data at a zero-terminated UTF-8 string, without
		/// copying, and advances past the terminator. The handle is unowned, so the string must not
		/// be freed and is valid only while the data is.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_string_utf8")]
		public static extern bool GetStringUtf8(GstBase.Internal.ByteReaderHandle reader, out GLib.Internal.NullableUtf8StringUnownedHandle str);
	
		/// <summary>
		/// Points subReader at the next size bytes of the same memory, without copying, and
		/// advances this reader by size. subReader must already refer to writable reader storage,
		/// such as one from ByteReaderOwnedHandle.Create, because the function fills it in rather
		/// than allocating one.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_sub_reader")]
		[Version("1.6")]
		public static extern bool GetSubReader(GstBase.Internal.ByteReaderHandle reader, GstBase.Internal.ByteReaderHandle subReader, uint size);
	
		/// <summary>
		/// For bytes 01 02 the big-endian read gives 0x0102 (258), and the little-endian read below
		/// gives 0x0201 (513).
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_uint16_be")]
		public static extern bool GetUint16Be(GstBase.Internal.ByteReaderHandle reader, out ushort val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_uint16_le")]
		public static extern bool GetUint16Le(GstBase.Internal.ByteReaderHandle reader, out ushort val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_uint24_be")]
		public static extern bool GetUint24Be(GstBase.Internal.ByteReaderHandle reader, out uint val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_uint24_le")]
		public static extern bool GetUint24Le(GstBase.Internal.ByteReaderHandle reader, out uint val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_uint32_be")]
		public static extern bool GetUint32Be(GstBase.Internal.ByteReaderHandle reader, out uint val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_uint32_le")]
		public static extern bool GetUint32Le(GstBase.Internal.ByteReaderHandle reader, out uint val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_uint64_be")]
		public static extern bool GetUint64Be(GstBase.Internal.ByteReaderHandle reader, out ulong val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_uint64_le")]
		public static extern bool GetUint64Le(GstBase.Internal.ByteReaderHandle reader, out ulong val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_get_uint8")]
		public static extern bool GetUint8(GstBase.Internal.ByteReaderHandle reader, out byte val);
	
		/// <summary>
		/// Fills in an existing reader struct to cover size bytes from data, with the cursor at
		/// zero. As with New, the bytes are referenced, not copied.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_init")]
		public static extern void Init(GstBase.Internal.ByteReaderHandle reader, ref byte data, uint size);
	
		/// <summary>
		/// Searches for a big-endian 32-bit word w with (w &amp; mask) == pattern, whose four bytes
		/// lie within size bytes starting at offset past the cursor. It returns that word's offset
		/// from the cursor, or 0xFFFFFFFF when none matches, and the cursor does not move. For
		/// example, mask 0xFFFFFF00 with pattern 0x00000100 matches any bytes 00 00 01 xx.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_masked_scan_uint32")]
		public static extern uint MaskedScanUint32(GstBase.Internal.ByteReaderHandle reader, uint mask, uint pattern, uint offset, uint size);
	
		/// <summary>
		/// Same search, but it also stores the matched word in value so the caller need not read it
		/// again.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_masked_scan_uint32_peek")]
		[Version("1.6")]
		public static extern uint MaskedScanUint32Peek(GstBase.Internal.ByteReaderHandle reader, uint mask, uint pattern, uint offset, uint size, out uint value);
	
		/// <summary>
		/// Like GetData, a pointer into the reader's memory, but the cursor stays put, so a
		/// following GetData of the same size returns the same address.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_data")]
		public static extern bool PeekData(GstBase.Internal.ByteReaderHandle reader, uint size, out nint val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_float32_be")]
		public static extern bool PeekFloat32Be(GstBase.Internal.ByteReaderHandle reader, out float val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_float32_le")]
		public static extern bool PeekFloat32Le(GstBase.Internal.ByteReaderHandle reader, out float val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_float64_be")]
		public static extern bool PeekFloat64Be(GstBase.Internal.ByteReaderHandle reader, out double val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_float64_le")]
		public static extern bool PeekFloat64Le(GstBase.Internal.ByteReaderHandle reader, out double val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_int16_be")]
		public static extern bool PeekInt16Be(GstBase.Internal.ByteReaderHandle reader, out short val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_int16_le")]
		public static extern bool PeekInt16Le(GstBase.Internal.ByteReaderHandle reader, out short val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_int24_be")]
		public static extern bool PeekInt24Be(GstBase.Internal.ByteReaderHandle reader, out int val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_int24_le")]
		public static extern bool PeekInt24Le(GstBase.Internal.ByteReaderHandle reader, out int val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_int32_be")]
		public static extern bool PeekInt32Be(GstBase.Internal.ByteReaderHandle reader, out int val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_int32_le")]
		public static extern bool PeekInt32Le(GstBase.Internal.ByteReaderHandle reader, out int val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_int64_be")]
		public static extern bool PeekInt64Be(GstBase.Internal.ByteReaderHandle reader, out long val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_int64_le")]
		public static extern bool PeekInt64Le(GstBase.Internal.ByteReaderHandle reader, out long val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_int8")]
		public static extern bool PeekInt8(GstBase.Internal.ByteReaderHandle reader, out sbyte val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_string_utf8")]
		public static extern bool PeekStringUtf8(GstBase.Internal.ByteReaderHandle reader, out GLib.Internal.NullableUtf8StringUnownedHandle str);
	
		/// <summary>
		/// Same as GetSubReader except that this reader's position is unchanged, so the same range
		/// can be parsed twice.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_sub_reader")]
		[Version("1.6")]
		public static extern bool PeekSubReader(GstBase.Internal.ByteReaderHandle reader, GstBase.Internal.ByteReaderHandle subReader, uint size);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_uint16_be")]
		public static extern bool PeekUint16Be(GstBase.Internal.ByteReaderHandle reader, out ushort val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_uint16_le")]
		public static extern bool PeekUint16Le(GstBase.Internal.ByteReaderHandle reader, out ushort val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_uint24_be")]
		public static extern bool PeekUint24Be(GstBase.Internal.ByteReaderHandle reader, out uint val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_uint24_le")]
		public static extern bool PeekUint24Le(GstBase.Internal.ByteReaderHandle reader, out uint val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_uint32_be")]
		public static extern bool PeekUint32Be(GstBase.Internal.ByteReaderHandle reader, out uint val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_uint32_le")]
		public static extern bool PeekUint32Le(GstBase.Internal.ByteReaderHandle reader, out uint val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_uint64_be")]
		public static extern bool PeekUint64Be(GstBase.Internal.ByteReaderHandle reader, out ulong val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_uint64_le")]
		public static extern bool PeekUint64Le(GstBase.Internal.ByteReaderHandle reader, out ulong val);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_peek_uint8")]
		public static extern bool PeekUint8(GstBase.Internal.ByteReaderHandle reader, out byte val);
	
		/// <summary>
		/// Moves the cursor to an absolute offset. Any value from 0 through the size is accepted,
		/// so pos equal to size leaves nothing remaining, and a larger value returns false without
		/// moving.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_set_pos")]
		public static extern bool SetPos(GstBase.Internal.ByteReaderHandle reader, uint pos);
	
		/// <summary>
		/// Advances only if nbytes remain: with 3 bytes left, skipping 4 returns false and leaves
		/// the position unchanged.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_skip")]
		public static extern bool Skip(GstBase.Internal.ByteReaderHandle reader, uint nbytes);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_skip_string_utf16")]
		public static extern bool SkipStringUtf16(GstBase.Internal.ByteReaderHandle reader);
	
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_skip_string_utf32")]
		public static extern bool SkipStringUtf32(GstBase.Internal.ByteReaderHandle reader);
	
		/// <summary>
		/// Moves past a UTF-8 string and its zero byte without copying or returning the text.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_byte_reader_skip_string_utf8")]
		public static extern bool SkipStringUtf8(GstBase.Internal.ByteReaderHandle reader);
	}
}
