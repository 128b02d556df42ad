namespace GstBase.Internal;

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Raw P/Invoke entry points for the native parser frame record.
/// </summary>
public class BaseParseFrame
{
    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_frame_get_type")]
    public static extern nuint GetGType();

    /// <summary>
    /// The frame takes its own reference to the buffer.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_frame_new")]
    public static extern GstBase.Internal.BaseParseFrameOwnedHandle New(Gst.Internal.BufferHandle buffer, GstBase.BaseParseFrameFlags flags, int overhead);

    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_frame_copy")]
    [Version("1.12.1")]
    public static extern GstBase.Internal.BaseParseFrameOwnedHandle Copy(GstBase.Internal.BaseParseFrameOwnedHandle frame);

    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_frame_copy")]
    [Version("1.12.1")]
    public static extern nint Copy(nint frame);

    /// <summary>
    /// Frees a frame from New or Copy. A frame marked by Init is only cleared, not freed.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_frame_free")]
    public static extern void Free(nint frame);

    /// <summary>
    /// Zeroes the frame and marks it as not allocated by the native side.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_frame_init")]
    public static extern void Init(GstBase.Internal.BaseParseFrameOwnedHandle frame);
}

/// <summary>
/// GstBaseParseFrame's layout.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct BaseParseFrameData
{
    public nint Buffer;
    public nint OutBuffer;
    public uint Flags;
    public ulong Offset;
    public int Overhead;
    private int size;
    private uint reservedI0;
    private uint reservedI1;
    private nint reservedP0;
    private nint reservedP1;
    private uint privateFlags;
}

public class BaseParseFrameOwnedHandle : SafeHandle
{
    /// <inheritdoc/>
    public sealed override bool IsInvalid => handle == nint.Zero;

    internal BaseParseFrameOwnedHandle() : base(nint.Zero, true)
    {
    }

    public BaseParseFrameOwnedHandle(nint ptr) : base(nint.Zero, true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Takes a native copy of the frame, so the caller keeps the pointer it passed.
    /// </summary>
    public static BaseParseFrameOwnedHandle FromUnowned(nint ptr)
    {
        return new BaseParseFrameOwnedHandle(BaseParseFrame.Copy(ptr));
    }

    public uint GetFlags()
    {
        if (IsClosed || IsInvalid)
            throw new InvalidOperationException("Handle is closed or invalid");

        return Marshal.PtrToStructure<BaseParseFrameData>(handle).Flags;
    }

    /// <summary>
    /// Each setter reads, changes and writes back the whole struct.
    /// </summary>
    public void SetFlags(uint value)
    {
        if (IsClosed || IsInvalid)
            throw new InvalidOperationException("Handle is closed or invalid");

        var raw = Marshal.PtrToStructure<BaseParseFrameData>(handle);
        raw.Flags = value;
        Marshal.StructureToPtr(raw, handle, false);
    }

    public ulong GetOffset()
    {
        if (IsClosed || IsInvalid)
            throw new InvalidOperationException("Handle is closed or invalid");

        return Marshal.PtrToStructure<BaseParseFrameData>(handle).Offset;
    }

    public void SetOffset(ulong value)
    {
        if (IsClosed || IsInvalid)
            throw new InvalidOperationException("Handle is closed or invalid");

        var raw = Marshal.PtrToStructure<BaseParseFrameData>(handle);
        raw.Offset = value;
        Marshal.StructureToPtr(raw, handle, false);
    }

    public int GetOverhead()
    {
        if (IsClosed || IsInvalid)
            throw new InvalidOperationException("Handle is closed or invalid");

        return Marshal.PtrToStructure<BaseParseFrameData>(handle).Overhead;
    }

    public void SetOverhead(int value)
    {
        if (IsClosed || IsInvalid)
            throw new InvalidOperationException("Handle is closed or invalid");

        var raw = Marshal.PtrToStructure<BaseParseFrameData>(handle);
        raw.Overhead = value;
        Marshal.StructureToPtr(raw, handle, false);
    }

    /// <inheritdoc/>
    public bool Equals(BaseParseFrameOwnedHandle? other)
    {
        if (other is null)
            return false;

        if (other == this)
            return true;

        return handle.Equals(other.handle);
    }

    /// <inheritdoc/>
    public override bool Equals(object? obj)
    {
        if (obj == this)
            return true;

        return obj is BaseParseFrameOwnedHandle other && Equals(other);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        return handle.GetHashCode();
    }

    /// <inheritdoc/>
    protected override bool ReleaseHandle()
    {
        BaseParseFrame.Free(handle);
        return true;
    }
}

/// <summary>
/// A frame in memory from AllocHGlobal rather than from the native allocator, so it is released
/// with FreeHGlobal and never given to gst_base_parse_frame_free.
/// </summary>
public class BaseParseFrameManagedHandle : BaseParseFrameOwnedHandle
{
    private BaseParseFrameManagedHandle(nint ptr) : base(ptr)
    {
    }

    /// <summary>
    /// Allocates one frame and writes a zeroed struct over it.
    /// </summary>
    public static BaseParseFrameManagedHandle Create()
    {
        var ptr = Marshal.AllocHGlobal(Marshal.SizeOf<BaseParseFrameData>());
        Marshal.StructureToPtr(new BaseParseFrameData(), ptr, false);
        return new BaseParseFrameManagedHandle(ptr);
    }

    /// <inheritdoc/>
    protected override bool ReleaseHandle()
    {
        Marshal.FreeHGlobal(handle);
        return true;
    }
}
