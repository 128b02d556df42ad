/*
 * Exercises the BaseSink wrapper against a real fakesink element. One test round-trips every
 * setting through both its Set/Get pair and its property. One prerolls and then plays a one-buffer
 * pipeline to read the last sample, the latency and the render count. One calls the wait and
 * preroll methods from inside the sink's handoff signal on the streaming thread. A few GObject and
 * GStreamer functions are imported directly for signal hookup, bus polling and reading stats
 * fields, while pipeline building, state changes and reference counting go through the Native
 * helper.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GstBase.Tests
{
    /// <summary>
    /// BaseSink driven on fakesink, wrapped through BaseSink's InstanceFactory.
    /// </summary>
    public class BaseSinkTests
    {
        const string Gst = "libgstreamer-1.0.so.0";
        /// <summary>
        /// All-ones clock time, GStreamer's "none" value. It is used both as the expected maximum
        /// latency and as a wait target that is not a valid time.
        /// </summary>
        const ulong ClockTimeNone = ulong.MaxValue;
        /// <summary>
        /// Message-type mask passed as the bus filter, so only end-of-stream messages are popped.
        /// </summary>
        const int MessageEos = 1;

        /// <summary>
        /// Native shape of fakesink's handoff signal: the element, the buffer being rendered, the
        /// pad and the user data pointer.
        /// </summary>
        delegate void Handoff(nint element, nint buffer, nint pad, nint data);

        /// <summary>
        /// Connects with no user data, no destroy notify and default flags. Native code keeps only
        /// the marshalled function pointer, so the caller must keep the delegate alive.
        /// </summary>
        [DllImport("libgobject-2.0.so.0")] static extern ulong g_signal_connect_data(nint instance, string signal, Handoff handler, nint data, nint destroyData, int flags);
        [DllImport(Gst)] static extern bool gst_structure_get_uint64(nint structure, string fieldname, out ulong value);
        [DllImport(Gst)] static extern nint gst_element_get_bus(nint element);
        /// <summary>
        /// Returns zero when no matching message arrives before the timeout, which is given in
        /// nanoseconds.
        /// </summary>
        [DllImport(Gst)] static extern nint gst_bus_timed_pop_filtered(nint bus, ulong timeout, int types);
        [DllImport(Gst)] static extern void gst_mini_object_unref(nint obj);

        /// <summary>
        /// Owned says whether the wrapper takes over the reference held in ptr (true) or only
        /// borrows it (false), as inside a signal handler.
        /// </summary>
        static BaseSink Wrap(nint ptr, bool owned) => (BaseSink) GObject.Internal.InstanceWrapper.WrapHandle<BaseSink>(ptr, owned);

        static ulong Rendered(Gst.Structure stats)
        {
            // Fails the test if the stats structure has no uint64 "rendered" field, instead of
            // quietly returning zero.
            Assert.True(gst_structure_get_uint64(stats.Handle.DangerousGetHandle(), "rendered", out var rendered));
            return rendered;
        }

        [Fact]
        public void SettingsRoundTripThroughAccessorsAndProperties()
        {
            var sink = Wrap(global::Gst.Internal.ElementFactory.Make("fakesink", null), true);

            // Each setting is written once through its Set method and once through its property,
            // then read back. The 64-bit ones use values above the 32-bit range, so truncation in
            // either path would show.
            sink.SetBlocksize(12345);
            Assert.Equal(12345u, sink.GetBlocksize());
            sink.Blocksize = 777;
            Assert.Equal(777u, sink.GetBlocksize());

            sink.SetDropOutOfSegment(false);
            Assert.False(sink.GetDropOutOfSegment());
            sink.SetDropOutOfSegment(true);
            Assert.True(sink.GetDropOutOfSegment());

            sink.SetMaxBitrate(5_000_000_000);
            Assert.Equal(5_000_000_000ul, sink.GetMaxBitrate());
            sink.MaxBitrate = 6_000_000_000;
            Assert.Equal(6_000_000_000ul, sink.MaxBitrate);

            sink.SetMaxLateness(7_000_000_000);
            Assert.Equal(7_000_000_000L, sink.GetMaxLateness());
            sink.MaxLateness = -1;
            Assert.Equal(-1L, sink.MaxLateness);

            sink.SetSync(true);
            Assert.True(sink.GetSync());
            sink.Sync = false;
            Assert.False(sink.Sync);

            sink.SetThrottleTime(8_000_000_000);
            Assert.Equal(8_000_000_000ul, sink.GetThrottleTime());
            sink.ThrottleTime = 9_000_000_000;
            Assert.Equal(9_000_000_000ul, sink.ThrottleTime);

            // The setter takes a cast ClockTime and the getter's result is read through Value,
            // while the property takes and returns the plain number.
            sink.SetProcessingDeadline((global::Gst.ClockTime) 3_000_000_000ul);
            Assert.Equal(3_000_000_000ul, sink.GetProcessingDeadline().Value);
            sink.ProcessingDeadline = 4_000_000_000;
            Assert.Equal(4_000_000_000ul, sink.ProcessingDeadline);
            Assert.Equal(4_000_000_000ul, sink.GetProcessingDeadline().Value);

            sink.SetRenderDelay((global::Gst.ClockTime) 5_500_000_000ul);
            Assert.Equal(5_500_000_000ul, sink.GetRenderDelay().Value);
            sink.RenderDelay = 6_500_000_000;
            Assert.Equal(6_500_000_000ul, sink.RenderDelay);

            sink.SetTsOffset((global::Gst.ClockTimeDiff) (-5_000_000_000L));
            Assert.Equal(-5_000_000_000L, sink.GetTsOffset().Value);
            sink.TsOffset = -7_000_000_000;
            Assert.Equal(-7_000_000_000L, sink.TsOffset);
            Assert.Equal(-7_000_000_000L, sink.GetTsOffset().Value);

            // Async, EnableLastSample and Qos go through the property definitions: each path must
            // see what the other wrote.
            sink.SetAsyncEnabled(false);
            Assert.False(sink.IsAsyncEnabled());
            Assert.False(sink.Async);
            sink.Async = true;
            Assert.True(sink.IsAsyncEnabled());

            sink.SetLastSampleEnabled(false);
            Assert.False(sink.IsLastSampleEnabled());
            Assert.False(sink.EnableLastSample);
            sink.EnableLastSample = true;
            Assert.True(sink.IsLastSampleEnabled());

            sink.SetQosEnabled(true);
            Assert.True(sink.IsQosEnabled());
            Assert.True(sink.Qos);
            sink.Qos = false;
            Assert.False(sink.IsQosEnabled());

            // Releases the reference that the owned wrapper took over.
            sink.Handle.Dispose();
        }

        [Fact]
        public void PrerolledSinkGivesLastSampleStatsAndLatency()
        {
            // Only one buffer is sent, so the pipeline reaches end of stream right after a single
            // render and the rendered count can be checked exactly.
            var pipeline = Native.Pipeline("fakesrc num-buffers=1 ! fakesink name=s enable-last-sample=true");
            // gst_bin_get_by_name returns a new reference, which the owned wrapper takes over.
            var sink = Wrap(Native.gst_bin_get_by_name(pipeline, "s"), true);
            // Pausing prerolls the single buffer, which stores the last sample because
            // enable-last-sample is set.
            Native.SetState(pipeline, Native.Paused);

            Assert.NotNull(sink.GetLastSample());
            Assert.NotNull(sink.LastSample);

            // fakesink does not sync by default, so neither it nor fakesrc is live.
            Assert.True(sink.QueryLatency(out var live, out var upstreamLive, out var min, out var max));
            Assert.False(live);
            Assert.False(upstreamLive);
            Assert.Equal(0ul, min.Value);
            // No upper bound is reported, so max is the none value.
            Assert.Equal(ClockTimeNone, max.Value);
            Assert.Equal(0ul, sink.GetLatency().Value);

            // A prerolled buffer is not rendered yet; it is once the pipeline plays to the end.
            Assert.Equal(0ul, Rendered(sink.GetStats()));
            Native.SetState(pipeline, Native.Playing);
            var bus = gst_element_get_bus(pipeline);
            // Waits up to five seconds for end of stream; without this the rendered count could be
            // read before the buffer is rendered.
            var eos = gst_bus_timed_pop_filtered(bus, 5_000_000_000, MessageEos);
            // Zero would mean the wait timed out.
            Assert.NotEqual(0, eos);
            // The popped message and the bus are references this test holds, released here.
            gst_mini_object_unref(eos);
            Native.gst_object_unref(bus);
            Assert.Equal(1ul, Rendered(sink.GetStats()));
            Assert.Equal(1ul, Rendered(sink.Stats));

            // Turning last-sample off drops the stored sample, so both the method and the property
            // then give null.
            sink.SetLastSampleEnabled(false);
            Assert.Null(sink.GetLastSample());
            Assert.Null(sink.LastSample);

            // The pipeline is set back to Null before its last reference is dropped.
            Native.SetState(pipeline, Native.Null);
            Native.gst_object_unref(pipeline);
        }

        [Fact]
        public void WaitsInsideRenderGiveNativeResults()
        {
            // sync=true makes the sink wait on the clock before rendering, and
            // signal-handoffs=true emits handoff for each rendered buffer.
            var pipeline = Native.Pipeline("fakesrc num-buffers=1 ! fakesink name=s signal-handoffs=true sync=true");
            // This reference is held until the end of the test and released on its last line.
            var sinkPtr = Native.gst_bin_get_by_name(pipeline, "s");
            Exception error = null;
            // Each result starts as an error value, so a call that was never reached fails its
            // assertion instead of passing by default.
            var doPreroll = global::Gst.FlowReturn.Error;
            var wait = global::Gst.FlowReturn.Error;
            var waitPreroll = global::Gst.FlowReturn.Error;
            var waitClock = global::Gst.ClockReturn.Error;
            var waitClockNone = global::Gst.ClockReturn.Error;
            long waitJitter = 0, waitClockJitter = 0;
            // Set by the handler once its checks are done. This lets the test thread stop the
            // pipeline while the handler is still blocked in WaitPreroll.
            var waiting = new ManualResetEventSlim();

            // Emitted inside render, on the streaming thread, with the preroll lock held.
            Handoff handoff = (element, buffer, pad, data) =>
            {
                try
                {
                    // Wrapped unowned because the signal only lends the element.
                    var sink = Wrap(element, false);
                    // The buffer is wrapped unowned too, since it stays with the render call.
                    doPreroll = sink.DoPreroll(new global::Gst.MiniObject(new global::Gst.Internal.MiniObjectHandle(buffer, false)));
                    // Running time 0 is already past: the sink is late, so the jitter is positive.
                    wait = sink.Wait((global::Gst.ClockTime) 0ul, out var jitter);
                    waitJitter = jitter.Value;
                    // Same target as Wait, but waited on directly. The test expects Early with a
                    // positive jitter because time 0 has already passed.
                    waitClock = sink.WaitClock((global::Gst.ClockTime) 0ul, out jitter);
                    waitClockJitter = jitter.Value;
                    // None is not a valid wait time, so this gives Badtime.
                    waitClockNone = sink.WaitClock((global::Gst.ClockTime) ClockTimeNone, out _);
                }
                catch (Exception e)
                {
                    // Caught rather than rethrown, so that no exception escapes into native code;
                    // it is checked on the test thread.
                    error = e;
                }
                // Set outside the try so the test thread is released even when a call threw.
                waiting.Set();
                // Blocks until the pipeline stops, which flushes the sink.
                waitPreroll = Wrap(element, false).WaitPreroll();
            };
            g_signal_connect_data(sinkPtr, "handoff", handoff, 0, 0, 0);

            Native.SetState(pipeline, Native.Playing);
            // Waits at most five seconds for the handler to get through its checks.
            Assert.True(waiting.Wait(5000));
            // Stopping flushes the sink, which ends WaitPreroll with Flushing and lets the handler
            // return.
            Native.SetState(pipeline, Native.Null);
            // Keeps the delegate reachable until the pipeline has stopped, so it cannot be
            // collected while native code still holds its function pointer.
            GC.KeepAlive(handoff);

            Assert.Null(error);
            Assert.Equal(global::Gst.FlowReturn.Ok, doPreroll);
            Assert.Equal(global::Gst.FlowReturn.Ok, wait);
            Assert.True(waitJitter > 0);
            Assert.Equal(global::Gst.ClockReturn.Early, waitClock);
            Assert.True(waitClockJitter > 0);
            Assert.Equal(global::Gst.ClockReturn.Badtime, waitClockNone);
            Assert.Equal(global::Gst.FlowReturn.Flushing, waitPreroll);

            Native.gst_object_unref(sinkPtr);
            Native.gst_object_unref(pipeline);
        }
    }
}
