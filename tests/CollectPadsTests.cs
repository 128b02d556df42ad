/*
 * Exercises the CollectPads wrapper by making sink pads directly through P/Invoke into the
 * GStreamer core library, registering them with AddPad and driving them with chain calls and
 * events. Each test adds pads with Add, installs its callbacks, calls Start and sends stream-start
 * and segment through Begin before any buffer. A chain call can wait until its buffer is
 * collected, so such calls run on tasks and Within bounds each wait with a timeout. Callbacks
 * record what they see into locals, which are checked after Stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using GstBase.Internal;
using Gst;

namespace GstBase.Tests
{
    /// <summary>
    /// CollectPads over sink pads from gst_pad_new, fed by gst_pad_chain and gst_pad_send_event.
    /// A pad's chain blocks until its buffer is collected, so pads that wait are fed from tasks.
    /// </summary>
    public class CollectPadsTests
    {
        /// <summary>
        /// Every extern below binds to this shared library name.
        /// </summary>
        const string Lib = "libgstreamer-1.0.so.0";
        /// <summary>
        /// SinkPad and SrcPad are passed as the direction argument of gst_pad_new; the other two
        /// are passed as the flags and start/stop types of gst_event_new_seek.
        /// </summary>
        const int SinkPad = 2, SrcPad = 1, SeekFlagFlush = 1, SeekTypeSet = 1;
        /// <summary>
        /// Compared with the type field read in the event callback; CustomDownstreamOob also
        /// creates the custom event.
        /// </summary>
        const int StreamStart = 10254, SegmentEvent = 17934, Eos = 28174, CustomDownstreamOob = 74242;

        /// <summary>
        /// Default bool marshalling is a 4-byte value, which matches the int-sized gboolean these
        /// functions take and return.
        /// </summary>
        [DllImport(Lib)] static extern nint gst_pad_new([MarshalAs(UnmanagedType.LPUTF8Str)] string name, int direction);
        [DllImport(Lib)] static extern bool gst_pad_set_active(nint pad, bool active);
        [DllImport(Lib)] static extern bool gst_pad_send_event(nint pad, nint @event);
        [DllImport(Lib)] static extern bool gst_pad_query(nint pad, nint query);
        [DllImport(Lib)] static extern FlowReturn gst_pad_chain(nint pad, nint buffer);
        [DllImport(Lib)] static extern nint gst_event_new_stream_start([MarshalAs(UnmanagedType.LPUTF8Str)] string streamId);
        /// <summary>
        /// By ref, so the native call fills the managed struct that gst_event_new_segment then
        /// reads.
        /// </summary>
        [DllImport(Lib)] static extern void gst_segment_init(ref Gst.Internal.SegmentData segment, Format format);
        [DllImport(Lib)] static extern nint gst_event_new_segment(ref Gst.Internal.SegmentData segment);
        [DllImport(Lib)] static extern nint gst_event_new_eos();
        [DllImport(Lib)] static extern nint gst_event_new_flush_start();
        [DllImport(Lib)] static extern nint gst_event_new_flush_stop(bool resetTime);
        [DllImport(Lib)] static extern nint gst_event_new_seek(double rate, Format format, int flags, int startType, long start, int stopType, long stop);
        [DllImport(Lib)] static extern nint gst_event_new_custom(int type, nint structure);
        [DllImport(Lib)] static extern nint gst_structure_new_empty([MarshalAs(UnmanagedType.LPUTF8Str)] string name);
        [DllImport(Lib)] static extern nint gst_query_new_seeking(Format format);
        [DllImport(Lib)] static extern void gst_query_set_seeking(nint query, Format format, bool seekable, long start, long end);
        [DllImport(Lib)] static extern void gst_query_parse_seeking(nint query, out Format format, out bool seekable, out long start, out long end);
        /// <summary>
        /// Returns its argument, so the calls can be nested to add two references at once.
        /// </summary>
        [DllImport(Lib)] static extern nint gst_mini_object_ref(nint obj);
        [DllImport(Lib)] static extern void gst_mini_object_unref(nint obj);

        /// <summary>A new active sink pad added to pads; Pad keeps a reference to it.</summary>
        static (Pad Pad, nint Ptr, CollectDataUnownedHandle Data) Add(CollectPads pads, string name)
        {
            // Keeps the same native pointer in both the Pad wrapper and the returned Ptr, so tests
            // can call the externs on it directly.
            var ptr = gst_pad_new(name, SinkPad);
            var pad = new Pad(new Gst.Internal.ObjectHandle(ptr, true));
            // The size given is that of the per-pad record; no destroy callback is passed.
            var data = GstBase.Internal.CollectPads.AddPad(pads.Handle.DangerousGetHandle(), ptr, (uint) Marshal.SizeOf<CollectDataData>(), null, true);
            // The pad must be active before it accepts events or buffers.
            Assert.True(gst_pad_set_active(ptr, true));
            return (pad, ptr, data);
        }

        /// <summary>
        /// Stream-start has to come before the segment; Bytes is passed where the collect function
        /// reads byte ranges.
        /// </summary>
        static void Begin(nint pad, Format format = Format.Time)
        {
            var segment = new Gst.Internal.SegmentData();
            gst_segment_init(ref segment, format);
            // The pad's address as text serves as a stream id that differs per pad.
            Assert.True(gst_pad_send_event(pad, gst_event_new_stream_start(pad.ToString())));
            Assert.True(gst_pad_send_event(pad, gst_event_new_segment(ref segment)));
        }

        /// <summary>
        /// Runs on the thread pool so the test keeps going while the chain call waits for
        /// collection.
        /// </summary>
        static Task<FlowReturn> Chain(nint pad, params byte[] bytes) => Task.Run(() => gst_pad_chain(pad, Native.Buffer(bytes)));

        static bool SendEos(nint pad) => gst_pad_send_event(pad, gst_event_new_eos());

        /// <summary>
        /// True only if the task ends before the delay; a task that loses keeps running and can be
        /// awaited again.
        /// </summary>
        static async Task<bool> Within(Task task, int milliseconds) => await Task.WhenAny(task, Task.Delay(milliseconds)) == task;

        [Fact]
        public void MadePadsCollectOnlyWhileStartedAndNotFlushing()
        {
            var made = CollectPads.New();
            var pads = new CollectPads();
            var type = (nint) CollectPads.GetGType().Value;
            // A GObject instance starts with its class, and the class with its GType.
            Assert.Equal(type, Marshal.ReadIntPtr(Marshal.ReadIntPtr(made.Handle.DangerousGetHandle())));
            Assert.Equal(type, Marshal.ReadIntPtr(Marshal.ReadIntPtr(pads.Handle.DangerousGetHandle())));
            var collected = 0;
            pads.SetBufferFunction((p, data, buffer) => { collected++; return FlowReturn.Ok; });
            var (pad, ptr, _) = Add(pads, "sink");

            // Before Start the pad refuses data with Flushing and the callback is not reached.
            Assert.Equal(FlowReturn.Flushing, gst_pad_chain(ptr, Native.Buffer(1)));
            pads.Start();
            Begin(ptr);
            // With a single pad one buffer fills every pad, so collection happens inside this call
            // and it returns without blocking.
            Assert.Equal(FlowReturn.Ok, gst_pad_chain(ptr, Native.Buffer(2)));
            pads.SetFlushing(true);
            Assert.Equal(FlowReturn.Flushing, gst_pad_chain(ptr, Native.Buffer(3)));
            pads.SetFlushing(false);
            Assert.Equal(FlowReturn.Ok, gst_pad_chain(ptr, Native.Buffer(4)));
            pads.Stop();
            Assert.Equal(FlowReturn.Flushing, gst_pad_chain(ptr, Native.Buffer(5)));
            // Only buffers 2 and 4 arrived while started and not flushing.
            Assert.Equal(2, collected);

            Assert.True(pads.RemovePad(pad));
            // The pad is no longer registered, so the second removal fails.
            Assert.False(pads.RemovePad(pad));
        }

        [Fact]
        public async Task BufferFunctionGetsEveryBufferThenNullAtEos()
        {
            var pads = CollectPads.New();
            var (_, pa, _) = Add(pads, "a");
            var (_, pb, _) = Add(pads, "b");
            var got = new List<(nint Pad, byte[] Bytes)>();
            pads.SetBufferFunction((p, data, buffer) =>
            {
                // Feeds come from two tasks, so the list is locked.
                lock (got)
                    got.Add((data.Handle.IsInvalid ? 0 : data.Handle.GetPad(), buffer.Handle.IsInvalid ? null : Native.Bytes(buffer)));
                return FlowReturn.Ok;
            });
            // Forcing a collection here means a callback delegate the wrapper did not keep
            // reachable would be gone before native code calls it.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            pads.Start();
            Begin(pa);
            Begin(pb);

            // Pad index i gives values i+1 then i+3: pad a sends 1 and 3, pad b sends 2 and 4,
            // each followed by EOS.
            var feeds = new[] { pa, pb }.Select((pad, i) => Task.Run(() =>
            {
                gst_pad_chain(pad, Native.Buffer((byte) (i + 1)));
                gst_pad_chain(pad, Native.Buffer((byte) (i + 3)));
                SendEos(pad);
            })).ToArray();
            Assert.True(await Within(Task.WhenAll(feeds), 5000));
            pads.Stop();

            // Four buffers plus the final call with nothing left.
            Assert.Equal(5, got.Count);
            Assert.Equal((0, null), got[4]);
            // Sorting by value checks which pad sent each buffer without depending on how the two
            // tasks interleave.
            Assert.Equal(new[] { (pa, 1), (pb, 2), (pa, 3), (pb, 4) }, got.Take(4).Select(g => (g.Pad, (int) g.Bytes.Single())).OrderBy(g => g.Item2));
        }

        [Fact]
        public async Task CollectFunctionRunsOnceAllPadsHaveDataAndReadsIt()
        {
            var pads = CollectPads.New();
            var (_, pa, da) = Add(pads, "a");
            var (_, pb, db) = Add(pads, "b");
            var calls = 0;
            // pos starts at 99 so reading 0 shows it was actually written.
            uint available = 0, pos = 99;
            byte[] peeked = null, read = null, readFromPos = null;
            pads.SetFunction(p =>
            {
                calls++;
                // Copies of the unowned handles from Add, wrapped for the read calls.
                var dataA = new CollectData(da.Copy());
                var dataB = new CollectData(db.Copy());
                // Available is the smallest byte count over the pads: a holds 3 and b holds 4,
                // giving 3.
                available = p.Available();
                peeked = Native.Bytes(p.Peek(dataA));
                // Reads without popping, so Pos is still 0 afterwards.
                read = Native.Bytes(p.ReadBuffer(dataB, 2));
                pos = dataB.Pos;
                // Reading 2 bytes from offset 1 of 4,5,6,7 gives 5,6.
                dataB.Pos = 1;
                readFromPos = Native.Bytes(p.ReadBuffer(dataB, 2));
                // Nothing was popped, so collection must stop here or it would run again.
                return FlowReturn.Eos;
            });
            GC.Collect();
            GC.WaitForPendingFinalizers();
            pads.Start();
            Begin(pa, Format.Bytes);
            Begin(pb, Format.Bytes);

            var chainA = Chain(pa, 1, 2, 3);
            // Pad b has no data yet, so a stays blocked and the collect function has not run.
            Assert.False(await Within(chainA, 300));
            Assert.Equal(0, calls);
            var chainB = Chain(pb, 4, 5, 6, 7);
            // Data on b completes the set; chainB returns the collect function's Eos.
            Assert.True(await Within(chainB, 5000));
            // Stop releases chainA, which still waits on its uncollected buffer.
            pads.Stop();
            Assert.True(await Within(chainA, 5000));

            Assert.Equal(1, calls);
            Assert.Equal(FlowReturn.Eos, await chainB);
            Assert.Equal(3u, available);
            Assert.Equal(new byte[] { 1, 2, 3 }, peeked);
            Assert.Equal(new byte[] { 4, 5 }, read);
            Assert.Equal(0u, pos);
            Assert.Equal(new byte[] { 5, 6 }, readFromPos);
        }

        [Fact]
        public async Task CompareFunctionDecidesWhichPadGoesFirst()
        {
            var pads = CollectPads.New();
            var (_, pa, _) = Add(pads, "a");
            var (_, pb, _) = Add(pads, "b");
            var stamps = new List<ulong>();
            var order = new List<byte>();
            // Latest first: the reverse of the default order.
            pads.SetCompareFunction((p, data1, time1, data2, time2) =>
            {
                // Both timestamps are recorded to show the callback sees each buffer's PTS.
                stamps.Add((ulong) time1);
                stamps.Add((ulong) time2);
                // For time1 10 and time2 20 this returns 1, so the buffer stamped 20 on pad b is
                // treated as earlier.
                return ((ulong) time2).CompareTo((ulong) time1);
            });
            pads.SetBufferFunction((p, data, buffer) =>
            {
                if (!buffer.Handle.IsInvalid)
                    order.Add(Native.Bytes(buffer)[0]);
                return FlowReturn.Ok;
            });
            pads.Start();
            Begin(pa);
            Begin(pb);

            var chainA = Task.Run(() => gst_pad_chain(pa, Stamped(10, 1)));
            // Pad b has nothing yet, so a's buffer cannot be chosen.
            Assert.False(await Within(chainA, 300));
            var chainB = Task.Run(() => gst_pad_chain(pb, Stamped(20, 2)));
            Assert.True(await Within(chainB, 5000));
            // With b at EOS, a's remaining buffer is collected alone.
            Assert.True(SendEos(pb));
            Assert.True(await Within(chainA, 5000));
            pads.Stop();

            Assert.Equal(new byte[] { 2, 1 }, order);
            Assert.Contains(10UL, stamps);
            Assert.Contains(20UL, stamps);
        }

        /// <summary>A one-byte buffer whose PTS (offset 72 in GstBuffer, by the header) is pts.</summary>
        static nint Stamped(long pts, byte value)
        {
            var buffer = Native.Buffer(value);
            Marshal.WriteInt64(buffer, 72, pts);
            return buffer;
        }

        [Fact]
        public void EventAndQueryFunctionsHandOnToTheDefaults()
        {
            var pads = CollectPads.New();
            var (_, pa, da) = Add(pads, "a");
            var collected = new List<nint>();
            pads.SetFunction(p =>
            {
                // Records the queued buffer pointer; the assertion expects 0.
                collected.Add(da.GetBuffer());
                return FlowReturn.Eos;
            });
            var events = new List<(int Type, bool Handled)>();
            pads.SetEventFunction((p, data, @event) =>
            {
                // GstEvent's type follows the 64-byte mini object.
                var type = Marshal.ReadInt32(@event.Handle.DangerousGetHandle(), 64);
                // Passes false for the last argument and reports whatever the default returns.
                var handled = p.EventDefault(data, @event, false);
                events.Add((type, handled));
                return handled;
            });
            var queries = 0;
            pads.SetQueryFunction((p, data, query) =>
            {
                queries++;
                return p.QueryDefault(data, query, false);
            });
            pads.Start();
            Begin(pa);
            // The default stores the segment in the pad's own record, not in a copy.
            Assert.Equal(Format.Time, da.GetSegment().Format);

            // The test holds two references to each (the query's second once it is answered, as it
            // must be writable till then), so one unref too many by a wrapper would not free them.
            var custom = gst_event_new_custom(CustomDownstreamOob, gst_structure_new_empty("custom"));
            // Two extra references; sending the event takes one.
            gst_mini_object_ref(gst_mini_object_ref(custom));
            Assert.True(gst_pad_send_event(pa, custom));
            var seeking = gst_query_new_seeking(Format.Time);
            // Preset to seekable so that the false read back shows the default answer replaced it.
            gst_query_set_seeking(seeking, Format.Time, true, 0, 100);
            Assert.True(gst_pad_query(pa, seeking));
            gst_mini_object_ref(seeking);
            gst_query_parse_seeking(seeking, out _, out var seekable, out _, out _);
            Assert.True(SendEos(pa));
            // Lets any wrapper finalizers drop their references before the counts are read.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            var customRefs = Native.RefCount(custom);
            var seekingRefs = Native.RefCount(seeking);
            // Drops the test's own two references to each object.
            gst_mini_object_unref(custom);
            gst_mini_object_unref(custom);
            gst_mini_object_unref(seeking);
            gst_mini_object_unref(seeking);
            pads.Stop();

            // Each event in arrival order, all handled by the default.
            Assert.Equal(new[] { (StreamStart, true), (SegmentEvent, true), (CustomDownstreamOob, true), (Eos, true) }, events);
            // EOS on every pad runs the collect function once more, with nothing queued.
            Assert.Equal(new nint[] { 0 }, collected);
            Assert.Equal(1, queries);
            Assert.False(seekable);
            // Exactly the test's two references remain, so the wrappers released exactly what they
            // held.
            Assert.Equal((2, 2), (customRefs, seekingRefs));
        }

        [Fact]
        public void FlushFunctionRunsOnFlushAfterAFlushingSeek()
        {
            var pads = CollectPads.New();
            var (_, pa, _) = Add(pads, "a");
            var flushes = 0;
            pads.SetFlushFunction(p => flushes++);
            pads.Start();
            Begin(pa);

            Assert.True(gst_pad_send_event(pa, gst_event_new_flush_start()));
            Assert.True(gst_pad_send_event(pa, gst_event_new_flush_stop(true)));
            // A plain flush, without a seek first, does not call the flush function.
            Assert.Equal(0, flushes);

            // Only passed as the pad argument of SrcEventDefault.
            var src = gst_pad_new("src", SrcPad);
            var srcPad = new Pad(new Gst.Internal.ObjectHandle(src, true));
            // The default consumes the event, so the wrapper must not own it.
            var seek = new Event(new Gst.Internal.EventHandle(gst_event_new_seek(1.0, Format.Time, SeekFlagFlush, SeekTypeSet, 0, 0, -1), false));
            // A flushing seek through the source default comes first, so the next flush on the
            // sink pad calls the flush function.
            Assert.True(pads.SrcEventDefault(srcPad, seek));
            Assert.True(gst_pad_send_event(pa, gst_event_new_flush_start()));
            Assert.True(gst_pad_send_event(pa, gst_event_new_flush_stop(true)));
            pads.Stop();

            // Only the flush after the seek counted.
            Assert.Equal(1, flushes);
        }
    }
}
