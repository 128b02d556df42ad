/*
 * Binds the native bit reader. BitReader exposes its functions as static calls that take a
 * BitReaderHandle, and the handle classes manage the memory of the reader struct itself. Field
 * accessors on BitReaderHandle read the whole BitReaderData from native memory, change one field
 * and write it back. Owned handles hold GLib-allocated structs freed with GLib Free, while unowned
 * ones wrap borrowed pointers that SafeHandle never releases because ownsHandle is false. Array
 * handles describe structs laid back to back: the owned one builds such a block from managed
 * readers, and the unowned one reads a block into managed readers, copying each element.
 */
namespace GstBase.Internal;

using GLib;
using GLib.Internal;
using GObject;
using GObject.Internal;
using GstBase;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

/// <summary>
/// The bool results report whether the native call succeeded, for example whether enough bits
/// remained; Get calls move the reader's position forward, while Peek calls leave it where it was.
/// </summary>
public class BitReader
{
    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.New']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_reader_new")]
    public static extern BitReaderOwnedHandle New(ref byte data, uint size);

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.GetBitsUint16']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_reader_get_bits_uint16")]
    public static extern bool GetBitsUint16(BitReaderHandle reader, out ushort val, uint nbits);

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.GetBitsUint32']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_reader_get_bits_uint32")]
    public static extern bool GetBitsUint32(BitReaderHandle reader, out uint val, uint nbits);

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.GetBitsUint64']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_reader_get_bits_uint64")]
    public static extern bool GetBitsUint64(BitReaderHandle reader, out ulong val, uint nbits);

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.GetBitsUint8']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_reader_get_bits_uint8")]
    public static extern bool GetBitsUint8(BitReaderHandle reader, out byte val, uint nbits);

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.GetPos']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_reader_get_pos")]
    public static extern uint GetPos(BitReaderHandle reader);

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.GetRemaining']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_reader_get_remaining")]
    public static extern uint GetRemaining(BitReaderHandle reader);

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.GetSize']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_reader_get_size")]
    public static extern uint GetSize(BitReaderHandle reader);

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.Init']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_reader_init")]
    public static extern void Init(BitReaderHandle reader, ref byte data, uint size);

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.PeekBitsUint16']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_reader_peek_bits_uint16")]
    public static extern bool PeekBitsUint16(BitReaderHandle reader, out ushort val, uint nbits);

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.PeekBitsUint32']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_reader_peek_bits_uint32")]
    public static extern bool PeekBitsUint32(BitReaderHandle reader, out uint val, uint nbits);

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.PeekBitsUint64']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_reader_peek_bits_uint64")]
    public static extern bool PeekBitsUint64(BitReaderHandle reader, out ulong val, uint nbits);

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.PeekBitsUint8']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_reader_peek_bits_uint8")]
    public static extern bool PeekBitsUint8(BitReaderHandle reader, out byte val, uint nbits);

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.SetPos']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_reader_set_pos")]
    public static extern bool SetPos(BitReaderHandle reader, uint pos);

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.Skip']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_reader_skip")]
    public static extern bool Skip(BitReaderHandle reader, uint nbits);

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.SkipToByte']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_reader_skip_to_byte")]
    public static extern bool SkipToByte(BitReaderHandle reader);

}

/// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.BitReaderHandle']/*" />
public abstract class BitReaderHandle : SafeHandle
{
    /// <inheritdoc/>
    public sealed override bool IsInvalid => handle == nint.Zero;

    /// <inheritdoc/>
    protected BitReaderHandle(bool ownsHandle) : base(nint.Zero, ownsHandle)
    {
    }

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.Data']/*" />
    public nint GetData()
    {
        // Guard shared by every accessor: reading through a zero or released pointer would touch
        // invalid memory, so the accessor throws InvalidOperationException instead.
        if (IsClosed || IsInvalid)
            throw new System.InvalidOperationException("Handle is closed or invalid");
        // Marshals the full struct to return one field, so the value is a snapshot and does not
        // follow later native changes.
        return Marshal.PtrToStructure<BitReaderData>(handle).Data;
    }
    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.Data']/*" />
    public void SetData(nint value)
    {
        if (IsClosed || IsInvalid)
            throw new System.InvalidOperationException("Handle is closed or invalid");
        // Read-modify-write keeps the other fields as they were; only Data changes before the
        // struct goes back.
        var structure  = Marshal.PtrToStructure<BitReaderData>(handle);
        structure.Data = value;
        // false overwrites the old contents without first asking the marshaller to destroy them.
        Marshal.StructureToPtr(structure, handle, false);
    }
    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.Size']/*" />
    public uint GetSize()
    {
        if (IsClosed || IsInvalid)
            throw new System.InvalidOperationException("Handle is closed or invalid");
        // Reads the struct's Size field in managed code rather than calling the static native
        // GetSize.
        return Marshal.PtrToStructure<BitReaderData>(handle).Size;
    }
    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.Size']/*" />
    public void SetSize(uint value)
    {
        if (IsClosed || IsInvalid)
            throw new System.InvalidOperationException("Handle is closed or invalid");
        // Same read-modify-write as SetData; changing Size leaves the bytes that Data points at
        // untouched.
        var structure  = Marshal.PtrToStructure<BitReaderData>(handle);
        structure.Size = value;
        Marshal.StructureToPtr(structure, handle, false);
    }
    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.Byte']/*" />
    public uint GetByte()
    {
        if (IsClosed || IsInvalid)
            throw new System.InvalidOperationException("Handle is closed or invalid");
        // Together with Bit this gives the native position as Byte * 8 + Bit, so Byte 2 and Bit 3
        // mean bit 19.
        return Marshal.PtrToStructure<BitReaderData>(handle).Byte;
    }
    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.Byte']/*" />
    public void SetByte(uint value)
    {
        if (IsClosed || IsInvalid)
            throw new System.InvalidOperationException("Handle is closed or invalid");
        // Writes the field directly; unlike the native SetPos, no range check against Size happens
        // here.
        var structure = Marshal.PtrToStructure<BitReaderData>(handle);
        structure.Byte = value;
        Marshal.StructureToPtr(structure, handle, false);
    }
    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.Bit']/*" />
    public uint GetBit()
    {
        if (IsClosed || IsInvalid)
            throw new System.InvalidOperationException("Handle is closed or invalid");
        // Bit is the offset inside the current byte, read from the same snapshot pattern.
        return Marshal.PtrToStructure<BitReaderData>(handle).Bit;
    }
    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.Bit']/*" />
    public void SetBit(uint value)
    {
        if (IsClosed || IsInvalid)
            throw new System.InvalidOperationException("Handle is closed or invalid");
        // Setting Bit alone keeps Byte, so the caller keeps the value below 8 to stay in the
        // current byte.
        var structure = Marshal.PtrToStructure<BitReaderData>(handle);
        structure.Bit = value;
        Marshal.StructureToPtr(structure, handle, false);
    }

    /// <inheritdoc/>
    public bool Equals(BitReaderHandle? other)
    {
        if (other is null)
            return false;

        if (other == this)
            return true;

        // Address comparison, so two wrappers over the same reader struct are equal whether owned
        // or not.
        return handle.Equals(other.handle);
    }

    /// <inheritdoc/>
    public override bool Equals(object? obj)
    {
        if (obj == this)
            return true;

        return obj is BitReaderHandle other && Equals(other);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        // Hash derives from the address, consistent with Equals.
        return handle.GetHashCode();
    }
}

/// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.BitReaderHandle']/*" />
public class BitReaderUnownedHandle : BitReaderHandle
{
    /// <summary>
    /// Shared zero-pointer instance, created on first use of NullHandle.
    /// </summary>
    private static BitReaderUnownedHandle? nullHandle;

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.BitReader.NullHandle']/*" />
    public static BitReaderUnownedHandle NullHandle => nullHandle ?? (nullHandle = new BitReaderUnownedHandle());

    /// <summary>
    /// Leaves the pointer zero, so IsInvalid is true and every field accessor throws.
    /// </summary>
    internal BitReaderUnownedHandle() : base(false)
    {
    }

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.BitReader.BitReaderUnownedHandle.#ctor']/*" />
    public BitReaderUnownedHandle(nint ptr) : base(false)
    {
        // Borrows the pointer; with ownsHandle false, SafeHandle never calls ReleaseHandle for it.
        SetHandle(ptr);
    }

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.UnownedCopy']/*" />
    public BitReaderOwnedHandle Copy()
    {
        // Memdup2 duplicates exactly one struct into fresh GLib memory; the Data pointer is copied
        // as a value, so the original and the copy read the same underlying bytes.
        var len = Marshal.SizeOf<BitReaderData>();
        // Returned as owned, so disposing the copy frees it with GLib Free, while the borrowed
        // original stays untouched.
        return new BitReaderOwnedHandle(GLib.Functions.Memdup2(handle, (nuint) len));
    }

    /// <inheritdoc/>
    protected sealed override bool ReleaseHandle()
    {
        // We don't free unowned handles
        throw new System.Exception("UnownedHandle must not be freed");
    }
}

/// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.BitReaderHandle']/*" />
public class BitReaderOwnedHandle : BitReaderHandle
{
    internal BitReaderOwnedHandle() : base(true)
    {
    }

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.BitReader.BitReaderOwnedHandle.#ctor']/*" />
    public BitReaderOwnedHandle(nint ptr) : base(true)
    {
        // Takes over the pointer, which ReleaseHandle later frees with GLib Free.
        SetHandle(ptr);
    }

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.Create']/*" />
    public static BitReaderOwnedHandle Create()
    {
        var len     = Marshal.SizeOf<BitReaderData>();
        // GLib allocation sized to one BitReaderData, matching the GLib Free in ReleaseHandle.
        var handle  = GLib.Functions.Malloc((nuint) len);
        var structure = new BitReaderData();
        // Writes a default struct so the fields have defined values before any native call reads
        // them.
        Marshal.StructureToPtr(structure, handle, false);
        return new BitReaderOwnedHandle(handle);
    }

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='GetOwnedCopy']/*" />
    public void CopyTo(nint ptr)
    {
        // Writes this struct into caller memory, which must hold at least one BitReaderData;
        // nothing is allocated, and Data is shared, not duplicated.
        Marshal.StructureToPtr(Marshal.PtrToStructure<BitReaderData>(handle), ptr, false);
    }

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.UnownedCopy']/*" />
    public BitReaderUnownedHandle UnownedCopy()
    {
        var len = Marshal.SizeOf<BitReaderData>();
        // The duplicate gets an unowned wrapper, so SafeHandle will not free it on disposal.
        return new BitReaderUnownedHandle(GLib.Functions.Memdup2(handle, (nuint) len));
    }

    /// <inheritdoc/>
    protected sealed override bool ReleaseHandle()
    {
        // Frees the struct only; the bytes that Data points at belong to whoever supplied them.
        GLib.Functions.Free(handle);
        return true;
    }
}

/// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.BitReader.BitReaderArrayHandle']/*" />
public abstract class BitReaderArrayHandle : SafeHandle
{
    /// <inheritdoc/>
    public sealed override bool IsInvalid => handle == nint.Zero;

    /// <inheritdoc/>
    protected BitReaderArrayHandle(bool ownsHandle) : base(nint.Zero, ownsHandle)
    {
    }
}

/// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.BitReaderArrayHandle']/*" />
public class BitReaderArrayUnownedHandle : BitReaderArrayHandle
{
    private static BitReaderArrayUnownedHandle? nullHandle;

    private int length;

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.BitReader.NullHandle']/*" />
    public static BitReaderArrayUnownedHandle NullHandle => nullHandle ?? (nullHandle = new BitReaderArrayUnownedHandle());

    internal BitReaderArrayUnownedHandle() : base(false)
    {
    }

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.BitReaderArrayUnownedHandle.#ctor']/*" />
    public BitReaderArrayUnownedHandle(nint ptr, int length) : base(false)
    {
        this.length = length;
        SetHandle(ptr);
    }

    /// <inheritdoc cref="GetArray{T}(int?)" />
    public GstBase.BitReader[] ToArray(int length)
    {
        // Turns the null that ToNullableArray returns for an invalid handle into an
        // InvalidOperationException.
        return ToNullableArray(length) ?? throw new InvalidOperationException("Handle is invalid");
    }

    /// <inheritdoc cref="GetNullableArray{T}(int?)" />
    public GstBase.BitReader[]? ToNullableArray(int length)
    {
        // A zero pointer yields null rather than an exception, which lets ToArray tell the cases
        // apart.
        if (IsInvalid)
            return null;

        // The size comes from the argument; zero gives an empty array without reading memory, and
        // a negative value makes array creation throw OverflowException.
        var managedArray = new GstBase.BitReader[length];
        var current      = handle;
        for (var i = 0; i < length; i++)
        {
            // Each element is duplicated into its own owned struct, so the managed readers do not
            // depend on this block's lifetime.
            var copiedHandle = new BitReaderUnownedHandle(current).Copy();
            managedArray[i] = new GstBase.BitReader(copiedHandle);
            // Stride of one struct: element i is read at handle + i * SizeOf<BitReaderData>().
            current        += Marshal.SizeOf<BitReaderData>();
        }

        return managedArray;
    }

    /// <inheritdoc/>
    protected sealed override bool ReleaseHandle()
    {
        // We don't free unowned handles
        throw new System.Exception("UnownedHandle must not be freed");
    }
}

/// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.BitReaderArrayHandle']/*" />
public class BitReaderArrayOwnedHandle : BitReaderArrayHandle
{
    private BitReaderArrayOwnedHandle(nint ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <include file="Documentation/Internal/BitReader.xml" path="doc/member[@name='BitReader.Create']/*" />
    public static BitReaderArrayOwnedHandle Create(GstBase.BitReader[] data)
    {
        // Block size is one struct per element; two readers take twice the struct size.
        var dataSize = Marshal.SizeOf<BitReaderData>();
#pragma warning disable CA1416
        // Uninitialised memory that the loop fills completely before the handle is returned.
        var handle = Marshal.AllocHGlobal(dataSize * data.Length);
#pragma warning restore CA1416
        var current = handle;
        for (var i = 0; i < data.Length; i++)
        {
#pragma warning disable CA1416
            // Copies each reader's native struct into its slot, so the block holds independent
            // copies, though their Data pointers still refer to the original bytes.
            Marshal.StructureToPtr(Marshal.PtrToStructure<BitReaderData>(
                data[i].Handle.DangerousGetHandle()), current, false);
            // Moves to the next slot so the layout matches the stride used by ToNullableArray.
            current += dataSize;
#pragma warning restore CA1416
        }

        // Ownership of the block moves to the handle, released only through FreeHGlobal.
        return new BitReaderArrayOwnedHandle(handle);
    }

    /// <inheritdoc/>
    protected sealed override bool ReleaseHandle()
    {
#pragma warning disable CA1416
        // Pairs with AllocHGlobal in Create; GLib Free would not match this allocation.
        Marshal.FreeHGlobal(this.handle);
#pragma warning restore CA1416
        return true;
    }
}
