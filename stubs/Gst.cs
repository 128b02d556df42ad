// Stands in for the GStreamer C# binding layer that src/ is written against: only the members
// that src/ calls, written from those callers, each calling libgstreamer-1.0 through P/Invoke,
// and the two host calls that the tests and the example need: starting GStreamer and making an
// element by factory name.
using System;
using System.Runtime.InteropServices;

namespace Gst
{
    [StructLayout(LayoutKind.Sequential)]
    public readonly struct ClockTime
    {
        public readonly ulong Value;

        public ClockTime(ulong value)
        {
            Value = value;
        }

        public static explicit operator ClockTime(ulong value) => new ClockTime(value);
        public static explicit operator ulong(ClockTime time) => time.Value;
    }

    [StructLayout(LayoutKind.Sequential)]
    public readonly struct ClockTimeDiff
    {
        public readonly long Value;

        public ClockTimeDiff(long value)
        {
            Value = value;
        }

        public static explicit operator ClockTimeDiff(long value) => new ClockTimeDiff(value);
        public static explicit operator long(ClockTimeDiff diff) => diff.Value;
    }

    public enum FlowReturn
    {
        CustomSuccess2 = 102,
        CustomSuccess1 = 101,
        CustomSuccess = 100,
        Ok = 0,
        NotLinked = -1,
        Flushing = -2,
        Eos = -3,
        NotNegotiated = -4,
        Error = -5,
        NotSupported = -6,
        CustomError = -100,
        CustomError1 = -101,
        CustomError2 = -102
    }

    public enum ClockReturn
    {
        Ok = 0,
        Early = 1,
        Unscheduled = 2,
        Busy = 3,
        Badtime = 4,
        Error = 5,
        Unsupported = 6,
        Done = 7
    }

    public enum Format
    {
        Undefined = 0,
        Default = 1,
        Bytes = 2,
        Time = 3,
        Buffers = 4,
        Percent = 5
    }

    public enum TagMergeMode
    {
        Undefined = 0,
        ReplaceAll = 1,
        Replace = 2,
        Append = 3,
        Prepend = 4,
        Keep = 5,
        KeepAll = 6,
        Count = 7
    }

    public static class Functions
    {
        [DllImport("libgstreamer-1.0.so.0", EntryPoint = "gst_init")]
        private static extern void Init(nint argc, nint argv);

        public static void Init() => Init(IntPtr.Zero, IntPtr.Zero);
    }

    public class Object : GObject.Object
    {
        public Object(Gst.Internal.ObjectHandle handle) : base(handle)
        {
        }
    }

    public class Element : Object
    {
        public Element(Gst.Internal.ElementHandle handle) : base(handle)
        {
        }
    }

    public class Pad : Object
    {
        public Pad(Gst.Internal.ObjectHandle handle) : base(handle)
        {
        }
    }

    public class MiniObject
    {
        public Gst.Internal.MiniObjectHandle Handle { get; }

        public MiniObject(Gst.Internal.MiniObjectHandle handle)
        {
            Handle = handle;
        }
    }

    public sealed class Buffer
    {
        public Gst.Internal.BufferHandle Handle { get; }

        public Buffer(Gst.Internal.BufferHandle handle)
        {
            Handle = handle;
        }
    }

    public sealed class Sample
    {
        public Gst.Internal.SampleOwnedHandle Handle { get; }

        public Sample(Gst.Internal.SampleOwnedHandle handle)
        {
            Handle = handle;
        }
    }

    public sealed class Structure
    {
        public Gst.Internal.StructureOwnedHandle Handle { get; }

        public Structure(Gst.Internal.StructureOwnedHandle handle)
        {
            Handle = handle;
        }
    }

    public sealed class TagList
    {
        public Gst.Internal.TagListHandle Handle { get; }

        public TagList(Gst.Internal.TagListHandle handle)
        {
            Handle = handle;
        }
    }

    public sealed class Event
    {
        public Gst.Internal.EventHandle Handle { get; }

        public Event(Gst.Internal.EventHandle handle)
        {
            Handle = handle;
        }
    }

    public sealed class Query
    {
        public Gst.Internal.QueryHandle Handle { get; }

        public Query(Gst.Internal.QueryHandle handle)
        {
            Handle = handle;
        }
    }
}

namespace Gst.Internal
{
    public static class ElementFactory
    {
        /// <summary>
        /// Returns a new element (a floating reference) of the named factory, or zero.
        /// </summary>
        [DllImport("libgstreamer-1.0.so.0", EntryPoint = "gst_element_factory_make")]
        public static extern nint Make([MarshalAs(UnmanagedType.LPUTF8Str)] string factoryname, [MarshalAs(UnmanagedType.LPUTF8Str)] string name);
    }

    public static class Buffer
    {
        [DllImport("libgstreamer-1.0.so.0", EntryPoint = "gst_buffer_get_size")]
        public static extern nuint GetSize(BufferHandle buffer);

        [DllImport("libgstreamer-1.0.so.0", EntryPoint = "gst_buffer_extract")]
        public static extern nuint Extract(BufferHandle buffer, nuint offset, nint dest, nuint size);
    }

    public class ObjectHandle : GObject.Internal.ObjectHandle
    {
        public ObjectHandle(nint handle, bool ownsHandle) : base(handle, ownsHandle)
        {
        }
    }

    public class ElementHandle : ObjectHandle
    {
        public ElementHandle(nint handle, bool ownsHandle) : base(handle, ownsHandle)
        {
        }
    }

    /// <summary>
    /// Holds a GstMiniObject; an owned handle drops its reference with gst_mini_object_unref.
    /// </summary>
    public class MiniObjectHandle : SafeHandle
    {
        protected MiniObjectHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
        {
        }

        public MiniObjectHandle(nint handle, bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
        {
            SetHandle(handle);
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        [DllImport("libgstreamer-1.0.so.0", EntryPoint = "gst_mini_object_unref")]
        private static extern void Unref(nint miniObject);

        protected override bool ReleaseHandle()
        {
            Unref(handle);
            return true;
        }
    }

    public abstract class BufferHandle : MiniObjectHandle
    {
        protected BufferHandle(bool ownsHandle) : base(ownsHandle)
        {
        }
    }

    public class BufferOwnedHandle : BufferHandle
    {
        internal BufferOwnedHandle() : base(true)
        {
        }

        public BufferOwnedHandle(nint ptr) : base(true)
        {
            SetHandle(ptr);
        }
    }

    public class SampleOwnedHandle : MiniObjectHandle
    {
        internal SampleOwnedHandle() : base(true)
        {
        }

        public SampleOwnedHandle(nint ptr) : base(ptr, true)
        {
        }
    }

    public abstract class TagListHandle : MiniObjectHandle
    {
        protected TagListHandle(bool ownsHandle) : base(ownsHandle)
        {
        }
    }

    public class TagListUnownedHandle : TagListHandle
    {
        private static TagListUnownedHandle nullHandle;
        public static TagListUnownedHandle NullHandle => nullHandle ??= new TagListUnownedHandle(IntPtr.Zero);

        public TagListUnownedHandle(nint ptr) : base(false)
        {
            SetHandle(ptr);
        }
    }

    public class EventHandle : MiniObjectHandle
    {
        public EventHandle(nint handle, bool ownsHandle) : base(handle, ownsHandle)
        {
        }
    }

    public class QueryHandle : MiniObjectHandle
    {
        public QueryHandle(nint handle, bool ownsHandle) : base(handle, ownsHandle)
        {
        }
    }

    /// <summary>
    /// Owns a GstStructure and frees it with gst_structure_free.
    /// </summary>
    public class StructureOwnedHandle : SafeHandle
    {
        internal StructureOwnedHandle() : base(IntPtr.Zero, true)
        {
        }

        public StructureOwnedHandle(nint ptr) : base(IntPtr.Zero, true)
        {
            SetHandle(ptr);
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        [DllImport("libgstreamer-1.0.so.0", EntryPoint = "gst_structure_free")]
        private static extern void Free(nint structure);

        protected override bool ReleaseHandle()
        {
            Free(handle);
            return true;
        }
    }

    /// <summary>
    /// GstSegment's layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SegmentData
    {
        public uint Flags;
        public double Rate;
        public double AppliedRate;
        public Format Format;
        public ulong Base;
        public ulong Offset;
        public ulong Start;
        public ulong Stop;
        public ulong Time;
        public ulong Position;
        public ulong Duration;
        private nint reserved0;
        private nint reserved1;
        private nint reserved2;
        private nint reserved3;
    }
}
