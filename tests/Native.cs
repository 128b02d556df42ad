/*
 * Gives the tests direct native GStreamer calls for making filled buffers, reading a buffer's
 * bytes back, launching pipelines from a text description, changing element state and reading an
 * object's reference count. GStreamer is initialized once, when the module loads. Handles go in
 * and out as raw pointers, so callers own and unref what these calls return. Test parallelization
 * is turned off, so tests don't change native pipelines and reference counts at the same time.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GstBase.Tests
{
    /// <summary>
    /// The few native GStreamer calls that the tests need beside the library's own: buffers,
    /// pipelines and reference counts.
    /// </summary>
    static class Native
    {
        /// <summary>
        /// The constant is named Gst, so the Gst namespace has to be written as global::Gst
        /// throughout the class.
        /// </summary>
        const string Gst = "libgstreamer-1.0.so.0";

        [ModuleInitializer]
        internal static void Start() => global::Gst.Functions.Init();

        [DllImport(Gst)] static extern nint gst_buffer_new_allocate(nint allocator, nuint size, nint parameters);
        [DllImport(Gst)] static extern nuint gst_buffer_fill(nint buffer, nuint offset, byte[] src, nuint size);
        [DllImport(Gst)] static extern nint gst_parse_launch([MarshalAs(UnmanagedType.LPUTF8Str)] string description, out nint error);
        [DllImport(Gst)] public static extern int gst_element_set_state(nint element, int state);
        [DllImport(Gst)] public static extern int gst_element_get_state(nint element, out int state, out int pending, ulong timeout);
        [DllImport(Gst)] public static extern nint gst_bin_get_by_name(nint bin, [MarshalAs(UnmanagedType.LPUTF8Str)] string name);
        [DllImport(Gst)] public static extern void gst_object_unref(nint obj);
        [DllImport(Gst)] public static extern nint gst_object_ref(nint obj);

        /// <summary>
        /// These match the native GstState values: 0 is the void-pending state, and Null through
        /// Playing are 1 to 4.
        /// </summary>
        public const int Null = 1, Ready = 2, Paused = 3, Playing = 4;

        /// <summary>A new buffer holding a copy of bytes.</summary>
        public static nint Buffer(params byte[] bytes)
        {
            // Zero for the allocator and the parameters selects the default allocator with default
            // allocation parameters.
            var buffer = gst_buffer_new_allocate(0, (nuint) bytes.Length, 0);
            gst_buffer_fill(buffer, 0, bytes, (nuint) bytes.Length);
            return buffer;
        }

        public static byte[] Bytes(global::Gst.Buffer buffer)
        {
            // The array is pinned because Extract writes through a raw address taken from it, and
            // that address must not move while the copy runs.
            var bytes = GC.AllocateArray<byte>((int) global::Gst.Internal.Buffer.GetSize(buffer.Handle), pinned: true);
            global::Gst.Internal.Buffer.Extract(buffer.Handle, 0, Marshal.UnsafeAddrOfPinnedArrayElement(bytes, 0), (nuint) bytes.Length);
            return bytes;
        }

        public static nint Pipeline(string description)
        {
            var pipeline = gst_parse_launch(description, out var error);
            Assert.Equal(0, error);
            return pipeline;
        }

        /// <summary>Sets the state and waits up to five seconds for it to be reached.</summary>
        public static int SetState(nint element, int state)
        {
            gst_element_set_state(element, state);
            // The timeout is in nanoseconds, so 5_000_000_000 is five seconds; the state-change
            // result comes from the wait, not from the set call.
            return gst_element_get_state(element, out _, out _, 5_000_000_000);
        }

        /// <summary>GObject's ref_count, the int after the instance's class pointer.</summary>
        public static int RefCount(nint obj) => Marshal.ReadInt32(obj, IntPtr.Size);
    }
}
