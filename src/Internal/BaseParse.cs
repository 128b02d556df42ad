namespace GstBase.Internal;

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Raw P/Invoke entry points into the native base parser. The parser is passed as a raw pointer,
/// so its handle must stay valid for the whole call.
/// </summary>
public unsafe class BaseParse
{
    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_get_type")]
    public static extern nuint GetGType();

    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_add_index_entry")]
    public static extern bool AddIndexEntry(nint parse, ulong offset, Gst.ClockTime ts, bool key, bool force);

    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_convert_default")]
    public static extern bool ConvertDefault(nint parse, Gst.Format srcFormat, long srcValue, Gst.Format destFormat, out long destValue);

    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_drain")]
    [Version("1.12")]
    public static extern void Drain(nint parse);

    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_finish_frame")]
    public static extern Gst.FlowReturn FinishFrame(nint parse, GstBase.Internal.BaseParseFrameOwnedHandle frame, int size);

    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_merge_tags")]
    [Version("1.6")]
    public static extern void MergeTags(nint parse, Gst.Internal.TagListHandle tags, Gst.TagMergeMode mode);

    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_push_frame")]
    public static extern Gst.FlowReturn PushFrame(nint parse, GstBase.Internal.BaseParseFrameOwnedHandle frame);

    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_set_average_bitrate")]
    public static extern void SetAverageBitrate(nint parse, uint bitrate);

    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_set_duration")]
    public static extern void SetDuration(nint parse, Gst.Format fmt, long duration, int interval);

    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_set_frame_rate")]
    public static extern void SetFrameRate(nint parse, uint fpsNum, uint fpsDen, uint leadIn, uint leadOut);

    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_set_has_timing_info")]
    public static extern void SetHasTimingInfo(nint parse, bool hasTiming);

    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_set_infer_ts")]
    public static extern void SetInferTs(nint parse, bool inferTs);

    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_set_latency")]
    public static extern void SetLatency(nint parse, Gst.ClockTime minLatency, Gst.ClockTime maxLatency);

    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_set_min_frame_size")]
    public static extern void SetMinFrameSize(nint parse, uint minSize);

    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_set_passthrough")]
    public static extern void SetPassthrough(nint parse, bool passthrough);

    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_set_pts_interpolation")]
    public static extern void SetPtsInterpolation(nint parse, bool ptsInterpolate);

    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_set_syncable")]
    public static extern void SetSyncable(nint parse, bool syncable);

    [System.Runtime.InteropServices.DllImport("GstBase", EntryPoint="gst_base_parse_set_ts_at_offset")]
    [Version("1.2")]
    public static extern void SetTsAtOffset(nint parse, nuint offset);
}

public class BaseParseHandle : Gst.Internal.ElementHandle
{
    /// <summary>Initializes a new instance of the <see cref="BaseParseHandle" /> class.</summary>
    /// <param name="handle">Native handle.</param>
    /// <param name="ownsHandle">Whether the handle is owned. If set to <c>false</c>, the handle won't be disposed explicitly by this wrapper</param>
    public BaseParseHandle(nint handle, bool ownsHandle) : base(handle, ownsHandle)
    {
    }

    /// <summary>
    /// Creates a native instance of T's type with the given construct arguments and owns it.
    /// </summary>
    public static BaseParseHandle For<T>(GObject.ConstructArgument[] constructArguments) where T : GObject.GTypeProvider
    {
        return new BaseParseHandle(GObject.Internal.Object.NewWithProperties(T.GetGType(), constructArguments), true);
    }
}

/// <summary>
/// GstBaseParseClass's size; the fields are not read from managed code.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 728)]
public struct BaseParseClassData
{
}

public abstract class BaseParseClassHandle : SafeHandle
{
    /// <inheritdoc/>
    public sealed override bool IsInvalid => handle == nint.Zero;

    /// <inheritdoc/>
    protected BaseParseClassHandle(bool ownsHandle) : base(nint.Zero, ownsHandle)
    {
    }

    /// <inheritdoc/>
    public bool Equals(BaseParseClassHandle? other)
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

        return obj is BaseParseClassHandle other && Equals(other);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        return handle.GetHashCode();
    }
}

public class BaseParseClassOwnedHandle : BaseParseClassHandle
{
    public BaseParseClassOwnedHandle(nint ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Allocates the struct with GLib's Malloc and writes a zeroed struct over it; ReleaseHandle
    /// frees it with GLib's Free.
    /// </summary>
    public static BaseParseClassOwnedHandle Create()
    {
        var size = Marshal.SizeOf<BaseParseClassData>();
        var ptr = GLib.Functions.Malloc((nuint) size);
        Marshal.StructureToPtr(new BaseParseClassData(), ptr, false);
        return new BaseParseClassOwnedHandle(ptr);
    }

    /// <inheritdoc/>
    protected sealed override bool ReleaseHandle()
    {
        GLib.Functions.Free(handle);
        return true;
    }
}

public abstract class BaseParsePrivateHandle : SafeHandle
{
    /// <inheritdoc/>
    public sealed override bool IsInvalid => handle == nint.Zero;

    /// <inheritdoc/>
    protected BaseParsePrivateHandle(bool ownsHandle) : base(nint.Zero, ownsHandle)
    {
    }

    /// <inheritdoc/>
    public bool Equals(BaseParsePrivateHandle? other)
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

        return obj is BaseParsePrivateHandle other && Equals(other);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        return handle.GetHashCode();
    }
}

/// <summary>
/// The struct is opaque, so this handle exposes no field accessors and only passes the pointer
/// through.
/// </summary>
public class BaseParsePrivateOwnedHandle : BaseParsePrivateHandle
{
    internal BaseParsePrivateOwnedHandle() : base(true)
    {
    }

    public BaseParsePrivateOwnedHandle(nint ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// No copy routine is available for this struct, so taking ownership of a foreign pointer
    /// always throws.
    /// </summary>
    public static BaseParsePrivateOwnedHandle FromUnowned(nint ptr)
    {
        throw new NotSupportedException("Can't create a copy of this handle");
    }

    /// <summary>
    /// An owned handle has no way to free this struct, so releasing one throws.
    /// </summary>
    protected override bool ReleaseHandle()
    {
        throw new NotSupportedException("Can't free this handle");
    }
}
