/*
 * Wraps GStreamer's native byte reader so managed code can parse binary data. A reader is set over
 * a block of bytes with New or Init. The typed Get calls then decode a value and move the read
 * position forward, while the Peek calls decode the same value and leave the position where it
 * was. Each typed read returns false instead of throwing when too few bytes remain, so callers
 * must test the bool before using the out value. GetPos, SetPos and the Skip calls manage the
 * position, and GetSubReader and PeekSubReader carve a second reader out of the next bytes.
 */
using System;
using System.Runtime.InteropServices;
using static GstBase.Constants;

namespace GstBase
{
    public sealed class ByteReader
    {
        /// <summary>
        /// The owned handle is the reader's only state: every method and both properties pass it to
        /// native calls, and equality and hashing are based on it.
        /// </summary>
        public GstBase.Internal.ByteReaderOwnedHandle Handle { get; }

        /// <summary>
        /// Wraps an existing handle as it is; no native call is made here.
        /// </summary>
        public ByteReader(GstBase.Internal.ByteReaderOwnedHandle handle)
        {
            Handle = handle;
        }

        /// <summary>
        /// Allocates a fresh, empty reader through the handle factory; it has no data to read until
        /// Init is called.
        /// </summary>
        public ByteReader() : this(GstBase.Internal.ByteReaderOwnedHandle.Create())
        {
        }

        /// <summary>
        /// Size and Byte read and write the handle's fields directly with no range checks on this
        /// side, so setting them changes the reader's state without going through SetPos or Skip.
        /// </summary>
        public uint Size { get { return Handle.GetSize(); } set { Handle.SetSize(value); } }
        public uint Byte { get { return Handle.GetByte(); } set { Handle.SetByte(value); } }

        /// <summary>
        /// Passes a reference to the first element and the length cast to uint, so the native
        /// reader works on the span's memory in place. That memory must stay alive and at the same
        /// address while the reader is used, for example native or pinned memory. An empty span
        /// gives a size of 0, so every typed read then returns false.
        /// </summary>
        public static ByteReader New (Span<byte> data)
        {
            
            ByteReader ret = new ByteReader(GstBase.Internal.ByteReader.New(ref MemoryMarshal.GetReference(data), (uint) (data.Length)));
            return ret;
        }

        public bool DupStringUtf8(out string str)
        {
            
            GLib.Internal.NullableUtf8StringOwnedHandle strNative;
            // The string comes back as a newly allocated copy owned by strNative, so it stays
            // usable after the reader's data is gone, unlike the one from GetStringUtf8.
            var result = GstBase.Internal.ByteReader.DupStringUtf8(Handle, out strNative);
            
            // The conversion runs even when the native call returned false; the nullable handle
            // type allows for there being no string in that case.
            str = strNative.ConvertToString();
            return result;
        }

        /// <summary>
        /// Reads 4 bytes with the most significant byte first and moves the position forward by 4
        /// on success; on false the position is unchanged. The Le variant below differs only in
        /// byte order.
        /// </summary>
        public bool GetFloat32Be(out float val)
        {
            
            var result = GstBase.Internal.ByteReader.GetFloat32Be(Handle, out val);
            
            
            return result;
        }

        public bool GetFloat32Le(out float val)
        {
            
            var result = GstBase.Internal.ByteReader.GetFloat32Le(Handle, out val);
            
            
            return result;
        }

        public bool GetFloat64Be(out double val)
        {
            
            var result = GstBase.Internal.ByteReader.GetFloat64Be(Handle, out val);
            
            
            return result;
        }

        public bool GetFloat64Le(out double val)
        {
            
            var result = GstBase.Internal.ByteReader.GetFloat64Le(Handle, out val);
            
            
            return result;
        }

        /// <summary>
        /// The integer reads follow the same pattern with their own widths: 1, 2, 3, 4 or 8 bytes,
        /// in the byte order the suffix names.
        /// </summary>
        public bool GetInt16Be(out short val)
        {
            
            var result = GstBase.Internal.ByteReader.GetInt16Be(Handle, out val);
            
            
            return result;
        }

        public bool GetInt16Le(out short val)
        {
            
            var result = GstBase.Internal.ByteReader.GetInt16Le(Handle, out val);
            
            
            return result;
        }

        /// <summary>
        /// Consumes three bytes and widens them into an int. For the bytes 01 02 03, the big-endian
        /// read gives 0x010203 (66051) and the little-endian read gives 0x030201 (197121).
        /// </summary>
        public bool GetInt24Be(out int val)
        {
            
            var result = GstBase.Internal.ByteReader.GetInt24Be(Handle, out val);
            
            
            return result;
        }

        public bool GetInt24Le(out int val)
        {
            
            var result = GstBase.Internal.ByteReader.GetInt24Le(Handle, out val);
            
            
            return result;
        }

        public bool GetInt32Be(out int val)
        {
            
            var result = GstBase.Internal.ByteReader.GetInt32Be(Handle, out val);
            
            
            return result;
        }

        public bool GetInt32Le(out int val)
        {
            
            var result = GstBase.Internal.ByteReader.GetInt32Le(Handle, out val);
            
            
            return result;
        }

        /// <summary>
        /// Needs 8 bytes; with 7 or fewer left it returns false, and val must not be used.
        /// </summary>
        public bool GetInt64Be(out long val)
        {
            
            var result = GstBase.Internal.ByteReader.GetInt64Be(Handle, out val);
            
            
            return result;
        }

        public bool GetInt64Le(out long val)
        {
            
            var result = GstBase.Internal.ByteReader.GetInt64Le(Handle, out val);
            
            
            return result;
        }

        public bool GetInt8(out sbyte val)
        {
            
            var result = GstBase.Internal.ByteReader.GetInt8(Handle, out val);
            
            
            return result;
        }

        /// <summary>
        /// Offset of the next byte to read, counted from the start of the data given to New or
        /// Init, in the range 0 to GetSize().
        /// </summary>
        public uint GetPos()
        {
            var result = GstBase.Internal.ByteReader.GetPos(Handle);
            
            
            return result;
        }

        /// <summary>
        /// Equals GetSize() minus GetPos(); a typed read succeeds only when this is at least that
        /// type's width.
        /// </summary>
        public uint GetRemaining()
        {
            var result = GstBase.Internal.ByteReader.GetRemaining(Handle);
            
            
            return result;
        }

        public uint GetSize()
        {
            var result = GstBase.Internal.ByteReader.GetSize(Handle);
            
            
            return result;
        }

        /// <summary>
        /// The native string still points into the reader's data, so that data must outlive its
        /// conversion.
        /// </summary>
        public bool GetStringUtf8(out string str)
        {
            
            // The handle is unowned, so nothing is freed here; the text is copied into the managed
            // string before the method returns.
            GLib.Internal.NullableUtf8StringUnownedHandle strNative;
            var result = GstBase.Internal.ByteReader.GetStringUtf8(Handle, out strNative);
            
            str = strNative.ConvertToString();
            return result;
        }

        /// <summary>
        /// subReader must already be a constructed ByteReader. Its handle is set to cover the next
        /// size bytes of this reader's data, and this reader moves past them, so both then refer to
        /// the same memory. Returns false when fewer than size bytes remain.
        /// </summary>
        [Version("1.6")]
        public bool GetSubReader(GstBase.ByteReader subReader, uint size)
        {
            
            var result = GstBase.Internal.ByteReader.GetSubReader(Handle, subReader.Handle, size);
            
            
            return result;
        }

        public bool GetUint16Be(out ushort val)
        {
            
            var result = GstBase.Internal.ByteReader.GetUint16Be(Handle, out val);
            
            
            return result;
        }

        public bool GetUint16Le(out ushort val)
        {
            
            var result = GstBase.Internal.ByteReader.GetUint16Le(Handle, out val);
            
            
            return result;
        }

        /// <summary>
        /// Unsigned 24-bit read: the same three bytes as GetInt24Be, placed into a uint.
        /// </summary>
        public bool GetUint24Be(out uint val)
        {
            
            var result = GstBase.Internal.ByteReader.GetUint24Be(Handle, out val);
            
            
            return result;
        }

        public bool GetUint24Le(out uint val)
        {
            
            var result = GstBase.Internal.ByteReader.GetUint24Le(Handle, out val);
            
            
            return result;
        }

        public bool GetUint32Be(out uint val)
        {
            
            var result = GstBase.Internal.ByteReader.GetUint32Be(Handle, out val);
            
            
            return result;
        }

        public bool GetUint32Le(out uint val)
        {
            
            var result = GstBase.Internal.ByteReader.GetUint32Le(Handle, out val);
            
            
            return result;
        }

        public bool GetUint64Be(out ulong val)
        {
            
            var result = GstBase.Internal.ByteReader.GetUint64Be(Handle, out val);
            
            
            return result;
        }

        public bool GetUint64Le(out ulong val)
        {
            
            var result = GstBase.Internal.ByteReader.GetUint64Le(Handle, out val);
            
            
            return result;
        }

        /// <summary>
        /// Single byte, so it has no byte order; it fails only when GetRemaining() is 0.
        /// </summary>
        public bool GetUint8(out byte val)
        {
            
            var result = GstBase.Internal.ByteReader.GetUint8(Handle, out val);
            
            
            return result;
        }

        /// <summary>
        /// Points this reader at new data and starts reading from its first byte. The same memory
        /// rule as New applies.
        /// </summary>
        public void Init(Span<byte> data)
        {
            GstBase.Internal.ByteReader.Init(Handle, ref MemoryMarshal.GetReference(data), (uint) (data.Length));
            
        }

        /// <summary>
        /// Searches the size bytes starting at offset, counted from the current position, for a
        /// big-endian 32-bit word w with (w &amp; mask) == pattern, and returns the offset of the
        /// match without moving the position. For example, mask 0xffffff00 with pattern 0x00000100
        /// matches the bytes 00 00 01 followed by any byte. A miss comes back as uint.MaxValue, the
        /// native -1.
        /// </summary>
        public uint MaskedScanUint32(uint mask, uint pattern, uint offset, uint size)
        {
            var result = GstBase.Internal.ByteReader.MaskedScanUint32(Handle, mask, pattern, offset, size);
            
            
            return result;
        }

        /// <summary>
        /// Runs the same search, and on a match value receives the whole 32-bit word found there,
        /// not masked.
        /// </summary>
        [Version("1.6")]
        public uint MaskedScanUint32Peek(uint mask, uint pattern, uint offset, uint size, out uint value)
        {
            var result = GstBase.Internal.ByteReader.MaskedScanUint32Peek(Handle, mask, pattern, offset, size, out value);
            
            
            return result;
        }

        /// <summary>
        /// The Peek calls decode exactly like the matching Get calls but leave the position
        /// untouched, so a later Get of the same type returns the same value.
        /// </summary>
        public bool PeekFloat32Be(out float val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekFloat32Be(Handle, out val);
            
            
            return result;
        }

        public bool PeekFloat32Le(out float val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekFloat32Le(Handle, out val);
            
            
            return result;
        }

        public bool PeekFloat64Be(out double val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekFloat64Be(Handle, out val);
            
            
            return result;
        }

        public bool PeekFloat64Le(out double val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekFloat64Le(Handle, out val);
            
            
            return result;
        }

        public bool PeekInt16Be(out short val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekInt16Be(Handle, out val);
            
            
            return result;
        }

        public bool PeekInt16Le(out short val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekInt16Le(Handle, out val);
            
            
            return result;
        }

        public bool PeekInt24Be(out int val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekInt24Be(Handle, out val);
            
            
            return result;
        }

        public bool PeekInt24Le(out int val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekInt24Le(Handle, out val);
            
            
            return result;
        }

        public bool PeekInt32Be(out int val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekInt32Be(Handle, out val);
            
            
            return result;
        }

        public bool PeekInt32Le(out int val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekInt32Le(Handle, out val);
            
            
            return result;
        }

        public bool PeekInt64Be(out long val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekInt64Be(Handle, out val);
            
            
            return result;
        }

        public bool PeekInt64Le(out long val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekInt64Le(Handle, out val);
            
            
            return result;
        }

        public bool PeekInt8(out sbyte val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekInt8(Handle, out val);
            
            
            return result;
        }

        /// <summary>
        /// Like GetStringUtf8, but the position stays at the start of the string; the same rule
        /// about unowned memory holds.
        /// </summary>
        public bool PeekStringUtf8(out string str)
        {
            
            GLib.Internal.NullableUtf8StringUnownedHandle strNative;
            var result = GstBase.Internal.ByteReader.PeekStringUtf8(Handle, out strNative);
            
            str = strNative.ConvertToString();
            return result;
        }

        /// <summary>
        /// Fills subReader just as GetSubReader does but leaves this reader's position alone, so
        /// the same bytes can still be read here.
        /// </summary>
        [Version("1.6")]
        public bool PeekSubReader(GstBase.ByteReader subReader, uint size)
        {
            
            var result = GstBase.Internal.ByteReader.PeekSubReader(Handle, subReader.Handle, size);
            
            
            return result;
        }

        public bool PeekUint16Be(out ushort val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekUint16Be(Handle, out val);
            
            
            return result;
        }

        public bool PeekUint16Le(out ushort val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekUint16Le(Handle, out val);
            
            
            return result;
        }

        public bool PeekUint24Be(out uint val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekUint24Be(Handle, out val);
            
            
            return result;
        }

        public bool PeekUint24Le(out uint val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekUint24Le(Handle, out val);
            
            
            return result;
        }

        public bool PeekUint32Be(out uint val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekUint32Be(Handle, out val);
            
            
            return result;
        }

        public bool PeekUint32Le(out uint val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekUint32Le(Handle, out val);
            
            
            return result;
        }

        public bool PeekUint64Be(out ulong val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekUint64Be(Handle, out val);
            
            
            return result;
        }

        public bool PeekUint64Le(out ulong val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekUint64Le(Handle, out val);
            
            
            return result;
        }

        public bool PeekUint8(out byte val)
        {
            
            var result = GstBase.Internal.ByteReader.PeekUint8(Handle, out val);
            
            
            return result;
        }

        /// <summary>
        /// Fails and keeps the old position when pos is larger than the data size. A pos equal to
        /// the size is allowed and leaves nothing to read.
        /// </summary>
        public bool SetPos(uint pos)
        {
            var result = GstBase.Internal.ByteReader.SetPos(Handle, pos);
            
            
            return result;
        }

        /// <summary>
        /// Moves forward by nbytes only if that many remain; otherwise it returns false and the
        /// position does not move.
        /// </summary>
        public bool Skip(uint nbytes)
        {
            var result = GstBase.Internal.ByteReader.Skip(Handle, nbytes);
            
            
            return result;
        }

        /// <summary>
        /// Moves past a string ended by a zero code unit, terminator included; the units are 2
        /// bytes for UTF-16 and 4 bytes for UTF-32. Returns false when the data ends before a
        /// terminator.
        /// </summary>
        public bool SkipStringUtf16()
        {
            var result = GstBase.Internal.ByteReader.SkipStringUtf16(Handle);
            
            
            return result;
        }

        public bool SkipStringUtf32()
        {
            var result = GstBase.Internal.ByteReader.SkipStringUtf32(Handle);
            
            
            return result;
        }

        /// <summary>
        /// The same skip for single-byte units ending at a NUL byte.
        /// </summary>
        public bool SkipStringUtf8()
        {
            var result = GstBase.Internal.ByteReader.SkipStringUtf8(Handle);
            
            
            return result;
        }

        /// <summary>
        /// Two wrappers are equal when their handles are equal, so separate ByteReader objects
        /// built over the same handle compare equal.
        /// </summary>
        public bool Equals(ByteReader other)
        {
            if (other is null)
                return false;
            
            if (ReferenceEquals(this, other))
                return true;

            return Handle.Equals(other.Handle);
        }

        /// <summary>
        /// Checks the reference first, then requires a ByteReader before comparing handles.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            return obj is ByteReader other && Equals(other);
        }

        /// <summary>
        /// Hashes the handle so that the hash agrees with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }
    }
}
