/*
 * Exposes the native base sink through P/Invoke and wraps its instance, class and private structs
 * in SafeHandle types. Instance handles come from For<T>, which builds a native object of T's type
 * and owns the reference. Class handles are allocated by Create with GLib's allocator and freed
 * through the same library, while private handles just carry a pointer. The class and private
 * handle families compare and hash by the raw pointer they hold.
 */
namespace GstBase.Internal;

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Every entry takes the sink as a bare nint, so no SafeHandle keeps it alive during the call, and
/// the caller must hold its own handle until the call returns.
/// </summary>
public class BaseSink
{
    [DllImport("GstBase", EntryPoint = "gst_base_sink_get_type")]
    public static extern nuint GetGType();

    [DllImport("GstBase", EntryPoint = "gst_base_sink_do_preroll")]
    public static extern Gst.FlowReturn DoPreroll(nint sink, Gst.Internal.MiniObjectHandle obj);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_get_blocksize")]
    public static extern uint GetBlocksize(nint sink);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_get_drop_out_of_segment")]
    public static extern bool GetDropOutOfSegment(nint sink);

    /// <summary>
    /// The marshaller wraps the returned pointer directly in a SampleOwnedHandle.
    /// </summary>
    [DllImport("GstBase", EntryPoint = "gst_base_sink_get_last_sample")]
    public static extern Gst.Internal.SampleOwnedHandle GetLastSample(nint sink);

    /// <summary>
    /// Time getters return raw ulong or long, while several setters take Gst.ClockTime or
    /// Gst.ClockTimeDiff instead.
    /// </summary>
    [DllImport("GstBase", EntryPoint = "gst_base_sink_get_latency")]
    public static extern ulong GetLatency(nint sink);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_get_max_bitrate")]
    public static extern ulong GetMaxBitrate(nint sink);

    /// <summary>
    /// Returned as a signed long, unlike the unsigned time getters around it; the example sets
    /// 20_000_000 and prints it as ns, which is 20 ms.
    /// </summary>
    [DllImport("GstBase", EntryPoint = "gst_base_sink_get_max_lateness")]
    public static extern long GetMaxLateness(nint sink);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_get_processing_deadline")]
    public static extern ulong GetProcessingDeadline(nint sink);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_get_render_delay")]
    public static extern ulong GetRenderDelay(nint sink);

    /// <summary>
    /// The marshaller wraps the returned pointer directly in a StructureOwnedHandle.
    /// </summary>
    [DllImport("GstBase", EntryPoint = "gst_base_sink_get_stats")]
    public static extern Gst.Internal.StructureOwnedHandle GetStats(nint sink);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_get_sync")]
    public static extern bool GetSync(nint sink);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_get_throttle_time")]
    public static extern ulong GetThrottleTime(nint sink);

    /// <summary>
    /// Signed, so the offset can be negative; the setter takes the matching Gst.ClockTimeDiff.
    /// </summary>
    [DllImport("GstBase", EntryPoint = "gst_base_sink_get_ts_offset")]
    public static extern long GetTsOffset(nint sink);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_is_async_enabled")]
    public static extern bool IsAsyncEnabled(nint sink);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_is_last_sample_enabled")]
    public static extern bool IsLastSampleEnabled(nint sink);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_is_qos_enabled")]
    public static extern bool IsQosEnabled(nint sink);

    /// <summary>
    /// Besides the bool result, fills four out parameters: two flags and a min/max latency pair.
    /// </summary>
    [DllImport("GstBase", EntryPoint = "gst_base_sink_query_latency")]
    public static extern bool QueryLatency(nint sink, out bool live, out bool upstreamLive, out Gst.ClockTime minLatency, out Gst.ClockTime maxLatency);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_set_async_enabled")]
    public static extern void SetAsyncEnabled(nint sink, bool enabled);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_set_blocksize")]
    public static extern void SetBlocksize(nint sink, uint blocksize);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_set_drop_out_of_segment")]
    public static extern void SetDropOutOfSegment(nint sink, bool dropOutOfSegment);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_set_last_sample_enabled")]
    public static extern void SetLastSampleEnabled(nint sink, bool enabled);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_set_max_bitrate")]
    public static extern void SetMaxBitrate(nint sink, ulong maxBitrate);

    /// <summary>
    /// Takes a plain signed long, not a Gst.ClockTimeDiff like SetTsOffset does.
    /// </summary>
    [DllImport("GstBase", EntryPoint = "gst_base_sink_set_max_lateness")]
    public static extern void SetMaxLateness(nint sink, long maxLateness);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_set_processing_deadline")]
    public static extern void SetProcessingDeadline(nint sink, Gst.ClockTime processingDeadline);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_set_qos_enabled")]
    public static extern void SetQosEnabled(nint sink, bool enabled);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_set_render_delay")]
    public static extern void SetRenderDelay(nint sink, Gst.ClockTime delay);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_set_sync")]
    public static extern void SetSync(nint sink, bool sync);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_set_throttle_time")]
    public static extern void SetThrottleTime(nint sink, ulong throttle);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_set_ts_offset")]
    public static extern void SetTsOffset(nint sink, Gst.ClockTimeDiff offset);

    /// <summary>
    /// Returns a flow result and reports jitter, a signed time difference, through the out
    /// parameter.
    /// </summary>
    [DllImport("GstBase", EntryPoint = "gst_base_sink_wait")]
    public static extern Gst.FlowReturn Wait(nint sink, Gst.ClockTime time, out Gst.ClockTimeDiff jitter);

    /// <summary>
    /// Same inputs as Wait, but returns a Gst.ClockReturn instead of a flow result.
    /// </summary>
    [DllImport("GstBase", EntryPoint = "gst_base_sink_wait_clock")]
    public static extern Gst.ClockReturn WaitClock(nint sink, Gst.ClockTime time, out Gst.ClockTimeDiff jitter);

    [DllImport("GstBase", EntryPoint = "gst_base_sink_wait_preroll")]
    public static extern Gst.FlowReturn WaitPreroll(nint sink);
}

/// <summary>
/// Instance handle that inherits its reference handling from ElementHandle and adds only
/// construction.
/// </summary>
public class BaseSinkHandle : Gst.Internal.ElementHandle
{
    /// <summary>Initializes a new instance of the <see cref="BaseSinkHandle" /> class.</summary>
    /// <param name="handle">Native handle.</param>
    /// <param name="ownsHandle">Whether the handle is owned. If set to <c>false</c>, the handle won't be disposed explicitly by this wrapper</param>
    public BaseSinkHandle(nint handle, bool ownsHandle) : base(handle, ownsHandle)
    {
    }

    /// <summary>
    /// Creates a native instance of T's type with the construct arguments set; the new reference
    /// is owned.
    /// </summary>
    public static BaseSinkHandle For<T>(GObject.ConstructArgument[] constructArguments) where T : GObject.GTypeProvider
    {
        // T's own GType decides the concrete native type, so T need not be the base sink type
        // itself.
        var ptr = GObject.Internal.Object.NewWithProperties(T.GetGType(), constructArguments);
        // The true flag makes this handle own the new reference, so disposing it releases the
        // reference.
        return new BaseSinkHandle(ptr, true);
    }
}

/// <summary>
/// GstBaseSinkClass's layout, 792 bytes on 64-bit; the fields are not read, so only the size is
/// kept.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 792)]
public struct BaseSinkClassData
{
}

/// <summary>
/// Starts with a zero pointer, which IsInvalid reports as invalid until a subclass calls SetHandle.
/// </summary>
public abstract class BaseSinkClassHandle : SafeHandle
{
    /// <inheritdoc/>
    public sealed override bool IsInvalid => handle == nint.Zero;

    /// <inheritdoc/>
    protected BaseSinkClassHandle(bool ownsHandle) : base(nint.Zero, ownsHandle)
    {
    }

    /// <inheritdoc/>
    public bool Equals(BaseSinkClassHandle? other)
    {
        if (other is null)
            return false;

        // SafeHandle defines no == operator, so this is a reference check; separate wrappers of
        // one pointer fall through to the pointer comparison.
        if (other == this)
            return true;

        // Compares raw pointers, so two handles to the same struct are equal; GetHashCode hashes
        // the same pointer to stay consistent.
        return handle.Equals(other.handle);
    }

    /// <inheritdoc/>
    public override bool Equals(object? obj)
    {
        if (obj == this)
            return true;

        // A null or differently typed obj fails the pattern and yields false.
        return obj is BaseSinkClassHandle other && Equals(other);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        return handle.GetHashCode();
    }
}

/// <summary>
/// The constructor is private, so Create is the only way to obtain one.
/// </summary>
public class BaseSinkClassOwnedHandle : BaseSinkClassHandle
{
    private BaseSinkClassOwnedHandle(nint ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Allocates the struct with GLib's Malloc and writes a zeroed struct over it; ReleaseHandle
    /// frees it with GLib's Free.
    /// </summary>
    public static BaseSinkClassOwnedHandle Create()
    {
        var size = Marshal.SizeOf<BaseSinkClassData>();
        var ptr = GLib.Functions.Malloc((nuint) size);
        // fDeleteOld is false because the block is freshly allocated and holds no earlier struct
        // to clean up.
        Marshal.StructureToPtr(new BaseSinkClassData(), ptr, false);
        return new BaseSinkClassOwnedHandle(ptr);
    }

    /// <inheritdoc/>
    protected override bool ReleaseHandle()
    {
        // Matches the GLib Malloc in Create; the handle is always owned, so SafeHandle runs this
        // once, on dispose or finalization.
        GLib.Functions.Free(handle);
        return true;
    }
}

/// <summary>
/// Uses the same pointer-based equality and zero-pointer validity as the class handle.
/// </summary>
public abstract class BaseSinkPrivateHandle : SafeHandle
{
    /// <inheritdoc/>
    public sealed override bool IsInvalid => handle == nint.Zero;

    /// <inheritdoc/>
    protected BaseSinkPrivateHandle(bool ownsHandle) : base(nint.Zero, ownsHandle)
    {
    }

    /// <inheritdoc/>
    public bool Equals(BaseSinkPrivateHandle? other)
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

        return obj is BaseSinkPrivateHandle other && Equals(other);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        return handle.GetHashCode();
    }
}

public class BaseSinkPrivateOwnedHandle : BaseSinkPrivateHandle
{
    /// <summary>
    /// Leaves the pointer zero, so the handle reports invalid until one is set.
    /// </summary>
    internal BaseSinkPrivateOwnedHandle() : base(true)
    {
    }

    /// <summary>
    /// Wraps an existing pointer and marks it owned.
    /// </summary>
    public BaseSinkPrivateOwnedHandle(nint ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <inheritdoc/>
    protected sealed override bool ReleaseHandle()
    {
        // We can't release owned handles
        throw new NotSupportedException("Can't free this handle");
    }
}
