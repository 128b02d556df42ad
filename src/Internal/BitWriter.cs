/*
 * Binds the native bit writer. BitWriter exposes its functions as static calls on a
 * BitWriterHandle, plus one managed helper that computes the remaining capacity from the struct
 * fields. BitWriterHandle's accessors for Data and BitSize read the whole BitWriterData, change
 * one field and write it back. Owned handles hold GLib-allocated structs freed with GLib Free, and
 * unowned ones borrow pointers that SafeHandle never releases. The array handles either pack
 * managed writers into one AllocHGlobal block or copy each struct of a native block into a new
 * managed writer.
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
/// The bool results report whether the native call succeeded; the ref byte parameters pass the
/// address of the first array element, with the separate size telling the native side how many
/// bytes it may use.
/// </summary>
public class BitWriter
{
    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.New']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_writer_new")]
    public static extern BitWriterOwnedHandle New();

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.NewWithData']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_writer_new_with_data")]
    public static extern BitWriterOwnedHandle NewWithData(ref byte data, uint size, bool initialized);

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.NewWithSize']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_writer_new_with_size")]
    public static extern BitWriterOwnedHandle NewWithSize(uint size, bool @fixed);

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.AlignBytes']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_writer_align_bytes")]
    public static extern bool AlignBytes(BitWriterHandle bitwriter, byte trailingBit);

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.GetData']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_writer_get_data")]
    public static extern nint GetData(BitWriterHandle bitwriter);

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.GetRemaining']/*" />
    public static uint GetRemaining(BitWriterHandle bitwriter)
    {
        // libgstbase exports no gst_bit_writer_get_remaining (its header has it inline only), so
        // this reads what that inline reads.
        var structure = Marshal.PtrToStructure<BitWriterData>(bitwriter.DangerousGetHandle());
        // Capacity 64 and size 40 give 24 remaining bits; when BitSize has reached or passed
        // BitCapacity the result is 0, which avoids an unsigned wrap to a huge value.
        return structure.BitSize < structure.BitCapacity ? structure.BitCapacity - structure.BitSize : 0;
    }

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.GetSize']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_writer_get_size")]
    public static extern uint GetSize(BitWriterHandle bitwriter);

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.Init']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_writer_init")]
    public static extern void Init(BitWriterHandle bitwriter);

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.InitWithData']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_writer_init_with_data")]
    public static extern void InitWithData(BitWriterHandle bitwriter, ref byte data, uint size, bool initialized);

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.InitWithSize']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_writer_init_with_size")]
    public static extern void InitWithSize(BitWriterHandle bitwriter, uint size, bool @fixed);

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.PutBitsUint16']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_writer_put_bits_uint16")]
    public static extern bool PutBitsUint16(BitWriterHandle bitwriter, ushort value, uint nbits);

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.PutBitsUint32']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_writer_put_bits_uint32")]
    public static extern bool PutBitsUint32(BitWriterHandle bitwriter, uint value, uint nbits);

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.PutBitsUint64']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_writer_put_bits_uint64")]
    public static extern bool PutBitsUint64(BitWriterHandle bitwriter, ulong value, uint nbits);

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.PutBitsUint8']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_writer_put_bits_uint8")]
    public static extern bool PutBitsUint8(BitWriterHandle bitwriter, byte value, uint nbits);

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.PutBytes']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_writer_put_bytes")]
    public static extern bool PutBytes(BitWriterHandle bitwriter, ref byte data, uint nbytes);

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.Reset']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_writer_reset")]
    public static extern void Reset(BitWriterHandle bitwriter);

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.ResetAndGetBuffer']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_writer_reset_and_get_buffer")]
    public static extern Gst.Internal.BufferOwnedHandle ResetAndGetBuffer(BitWriterHandle bitwriter);

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.ResetAndGetData']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_writer_reset_and_get_data")]
    public static extern nint ResetAndGetData(BitWriterHandle bitwriter);

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.SetPos']/*" />
    [DllImport("GstBase", EntryPoint = "gst_bit_writer_set_pos")]
    public static extern bool SetPos(BitWriterHandle bitwriter, uint pos);

}

/// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.BitWriterHandle']/*" />
public abstract class BitWriterHandle : SafeHandle
{
    /// <inheritdoc/>
    public sealed override bool IsInvalid => handle == nint.Zero;

    /// <inheritdoc/>
    protected BitWriterHandle(bool ownsHandle) : base(nint.Zero, ownsHandle)
    {
    }

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.Data']/*" />
    public nint GetData()
    {
        // Guard used by every accessor: a zero or released pointer throws
        // InvalidOperationException instead of being dereferenced.
        if (IsClosed || IsInvalid)
            throw new System.InvalidOperationException("Handle is closed or invalid");
        // Marshals the full struct to return Data, so the pointer is a snapshot taken at the time
        // of the call.
        return Marshal.PtrToStructure<BitWriterData>(handle).Data;
    }
    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.Data']/*" />
    public void SetData(nint value)
    {
        if (IsClosed || IsInvalid)
            throw new System.InvalidOperationException("Handle is closed or invalid");
        // Read-modify-write preserves every other field, including BitSize and the capacity used
        // by GetRemaining.
        var structure  = Marshal.PtrToStructure<BitWriterData>(handle);
        structure.Data = value;
        // false overwrites the old contents without asking the marshaller to destroy them first.
        Marshal.StructureToPtr(structure, handle, false);
    }
    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.BitSize']/*" />
    public uint GetBitSize()
    {
        if (IsClosed || IsInvalid)
            throw new System.InvalidOperationException("Handle is closed or invalid");
        // Reads the struct field in managed code, separately from the static native GetSize.
        return Marshal.PtrToStructure<BitWriterData>(handle).BitSize;
    }
    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.BitSize']/*" />
    public void SetBitSize(uint value)
    {
        if (IsClosed || IsInvalid)
            throw new System.InvalidOperationException("Handle is closed or invalid");
        // Same read-modify-write as SetData; only BitSize changes.
        var structure  = Marshal.PtrToStructure<BitWriterData>(handle);
        structure.BitSize = value;
        // Setting BitSize moves where the next bits go, but no capacity check happens here, unlike
        // the native SetPos.
        Marshal.StructureToPtr(structure, handle, false);
    }

    /// <inheritdoc/>
    public bool Equals(BitWriterHandle? other)
    {
        if (other is null)
            return false;

        if (other == this)
            return true;

        // Compares addresses only, so owned and unowned wrappers over one writer struct are equal.
        return handle.Equals(other.handle);
    }

    /// <inheritdoc/>
    public override bool Equals(object? obj)
    {
        if (obj == this)
            return true;

        return obj is BitWriterHandle other && Equals(other);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        // Hash from the address, consistent with Equals.
        return handle.GetHashCode();
    }
}

/// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.BitWriterHandle']/*" />
public class BitWriterUnownedHandle : BitWriterHandle
{
    /// <summary>
    /// Shared zero-pointer instance, created the first time NullHandle is read.
    /// </summary>
    private static BitWriterUnownedHandle? nullHandle;

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.BitWriter.NullHandle']/*" />
    public static BitWriterUnownedHandle NullHandle => nullHandle ?? (nullHandle = new BitWriterUnownedHandle());

    /// <summary>
    /// Leaves the pointer zero, so IsInvalid is true and the accessors throw.
    /// </summary>
    internal BitWriterUnownedHandle() : base(false)
    {
    }

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.BitWriter.BitWriterUnownedHandle.#ctor']/*" />
    public BitWriterUnownedHandle(nint ptr) : base(false)
    {
        // Borrows the pointer; ownsHandle false means SafeHandle never calls ReleaseHandle.
        SetHandle(ptr);
    }

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.UnownedCopy']/*" />
    public BitWriterOwnedHandle Copy()
    {
        // Duplicates exactly one BitWriterData with Memdup2; Data is copied as a pointer value, so
        // both structs refer to the same buffer.
        var len = Marshal.SizeOf<BitWriterData>();
        // The copy is owned and freed with GLib Free on disposal, while the borrowed original is
        // left alone.
        return new BitWriterOwnedHandle(GLib.Functions.Memdup2(handle, (nuint) len));
    }

    /// <inheritdoc/>
    protected sealed override bool ReleaseHandle()
    {
        // We don't free unowned handles
        throw new System.Exception("UnownedHandle must not be freed");
    }
}

/// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.BitWriterHandle']/*" />
public class BitWriterOwnedHandle : BitWriterHandle
{
    internal BitWriterOwnedHandle() : base(true)
    {
    }

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.BitWriter.BitWriterOwnedHandle.#ctor']/*" />
    public BitWriterOwnedHandle(nint ptr) : base(true)
    {
        // Takes over a pointer that ReleaseHandle will free with GLib Free, so it must come from
        // the GLib allocator.
        SetHandle(ptr);
    }

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.Create']/*" />
    public static BitWriterOwnedHandle Create()
    {
        var len     = Marshal.SizeOf<BitWriterData>();
        // GLib allocation of one struct, matching the Free in ReleaseHandle.
        var handle  = GLib.Functions.Malloc((nuint) len);
        var structure = new BitWriterData();
        // Writes a default struct so every field is defined before use.
        Marshal.StructureToPtr(structure, handle, false);
        return new BitWriterOwnedHandle(handle);
    }

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='GetOwnedCopy']/*" />
    public void CopyTo(nint ptr)
    {
        // Writes this struct into caller memory, which must hold at least one BitWriterData; the
        // data buffer itself is not duplicated.
        Marshal.StructureToPtr(Marshal.PtrToStructure<BitWriterData>(handle), ptr, false);
    }

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.UnownedCopy']/*" />
    public BitWriterUnownedHandle UnownedCopy()
    {
        var len = Marshal.SizeOf<BitWriterData>();
        // The duplicate gets an unowned wrapper, so SafeHandle will not free it on disposal.
        return new BitWriterUnownedHandle(GLib.Functions.Memdup2(handle, (nuint) len));
    }

    /// <inheritdoc/>
    protected sealed override bool ReleaseHandle()
    {
        // Frees the struct memory only, not the buffer that Data points at.
        GLib.Functions.Free(handle);
        return true;
    }
}

/// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.BitWriter.BitWriterArrayHandle']/*" />
public abstract class BitWriterArrayHandle : SafeHandle
{
    /// <inheritdoc/>
    public sealed override bool IsInvalid => handle == nint.Zero;

    /// <inheritdoc/>
    protected BitWriterArrayHandle(bool ownsHandle) : base(nint.Zero, ownsHandle)
    {
    }
}

/// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.BitWriterArrayHandle']/*" />
public class BitWriterArrayUnownedHandle : BitWriterArrayHandle
{
    private static BitWriterArrayUnownedHandle? nullHandle;

    private int length;

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.BitWriter.NullHandle']/*" />
    public static BitWriterArrayUnownedHandle NullHandle => nullHandle ?? (nullHandle = new BitWriterArrayUnownedHandle());

    internal BitWriterArrayUnownedHandle() : base(false)
    {
    }

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.BitWriterArrayUnownedHandle.#ctor']/*" />
    public BitWriterArrayUnownedHandle(nint ptr, int length) : base(false)
    {
        this.length = length;
        SetHandle(ptr);
    }

    /// <inheritdoc cref="GetArray{T}(int?)" />
    public GstBase.BitWriter[] ToArray(int length)
    {
        // Converts the null from ToNullableArray for an invalid handle into
        // InvalidOperationException.
        return ToNullableArray(length) ?? throw new InvalidOperationException("Handle is invalid");
    }

    /// <inheritdoc cref="GetNullableArray{T}(int?)" />
    public GstBase.BitWriter[]? ToNullableArray(int length)
    {
        // A zero pointer returns null, so callers can distinguish a missing array from an empty
        // one.
        if (IsInvalid)
            return null;

        // The element count is the argument; zero gives an empty array without touching memory,
        // and a negative count throws OverflowException.
        var managedArray = new GstBase.BitWriter[length];
        var current      = handle;
        for (var i = 0; i < length; i++)
        {
            // Each struct is duplicated into an owned handle, so the managed writers outlive this
            // block.
            var copiedHandle = new BitWriterUnownedHandle(current).Copy();
            managedArray[i] = new GstBase.BitWriter(copiedHandle);
            // Element i lies at handle + i * SizeOf<BitWriterData>().
            current        += Marshal.SizeOf<BitWriterData>();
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

/// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.BitWriterArrayHandle']/*" />
public class BitWriterArrayOwnedHandle : BitWriterArrayHandle
{
    private BitWriterArrayOwnedHandle(nint ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <include file="Documentation/Internal/BitWriter.xml" path="doc/member[@name='BitWriter.Create']/*" />
    public static BitWriterArrayOwnedHandle Create(GstBase.BitWriter[] data)
    {
        // One struct per element, so three writers need three struct sizes.
        var dataSize = Marshal.SizeOf<BitWriterData>();
#pragma warning disable CA1416
        // Uninitialised memory, fully overwritten by the loop before it is returned.
        var handle = Marshal.AllocHGlobal(dataSize * data.Length);
#pragma warning restore CA1416
        var current = handle;
        for (var i = 0; i < data.Length; i++)
        {
#pragma warning disable CA1416
            // Copies each writer's native struct into its slot; their Data pointers still refer to
            // the original buffers.
            Marshal.StructureToPtr(Marshal.PtrToStructure<BitWriterData>(
                data[i].Handle.DangerousGetHandle()), current, false);
            // Advances one slot, matching the stride that ToNullableArray reads with.
            current += dataSize;
#pragma warning restore CA1416
        }

        // The block now belongs to the handle and is released only through FreeHGlobal.
        return new BitWriterArrayOwnedHandle(handle);
    }

    /// <inheritdoc/>
    protected sealed override bool ReleaseHandle()
    {
#pragma warning disable CA1416
        // Pairs with AllocHGlobal in Create; releasing it with GLib Free would not match the
        // allocation.
        Marshal.FreeHGlobal(this.handle);
#pragma warning restore CA1416
        return true;
    }
}
