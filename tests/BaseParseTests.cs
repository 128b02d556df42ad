/*
 * Drives the BaseParse bindings against a real mpegaudioparse element, using direct P/Invoke calls
 * into GStreamer to build pads, events, queries and buffers and to read results back. NewParser
 * wraps a fresh element with an owned reference. Paused brings a lone parser to PAUSED with
 * stream-start, caps and a BYTES segment, so data can be chained into its sink pad. Stop drops the
 * sink pad and returns the element to NULL. Refcounts read from the native mini objects by Rc show
 * which binding calls take, share or drop references to tag lists and buffers.
 */
using System;
using System.Runtime.InteropServices;

namespace GstBase.Tests
{
    public class BaseParseTests
    {
        const string Lib = "libgstreamer-1.0.so.0";

        [DllImport(Lib)] static extern bool gst_element_query_duration(nint element, Gst.Format format, out long duration);
        [DllImport(Lib)] static extern nint gst_query_new_latency();
        [DllImport(Lib)] static extern bool gst_element_query(nint element, nint query);
        [DllImport(Lib)] static extern void gst_query_parse_latency(nint query, out bool live, out ulong min, out ulong max);
        [DllImport(Lib)] static extern void gst_mini_object_unref(nint miniObject);
        [DllImport(Lib)] static extern nint gst_tag_list_new_empty();
        [DllImport(Lib)] static extern nint gst_element_get_static_pad(nint element, string name);
        [DllImport(Lib)] static extern nint gst_event_new_stream_start(string streamId);
        [DllImport(Lib)] static extern void gst_segment_init(ref Gst.Internal.SegmentData segment, Gst.Format format);
        [DllImport(Lib)] static extern nint gst_event_new_segment(ref Gst.Internal.SegmentData segment);
        [DllImport(Lib)] static extern nint gst_caps_from_string(string caps);
        [DllImport(Lib)] static extern nint gst_event_new_caps(nint caps);
        [DllImport(Lib)] static extern bool gst_pad_send_event(nint pad, nint ev);
        [DllImport(Lib)] static extern bool gst_pad_push_event(nint pad, nint ev);
        [DllImport(Lib)] static extern Gst.FlowReturn gst_pad_chain(nint pad, nint buffer);

        /// <summary>
        /// Owned wrapping hands the caller's reference to the wrapper. gst_element_factory_make
        /// gives zero when no mpegaudioparse factory is available.
        /// </summary>
        static BaseParse Wrap(nint element) => (BaseParse)GObject.Internal.InstanceWrapper.WrapHandle<BaseParse>(element, true);
        static BaseParse NewParser() => Wrap(Gst.Internal.ElementFactory.Make("mpegaudioparse", null));
        static nint Ptr(BaseParse parse) => parse.Handle.DangerousGetHandle();
        /// <summary>
        /// The wrapper owns one reference to the buffer and drops it when its handle is disposed.
        /// </summary>
        static Gst.Buffer Buffer(nint buffer) => new Gst.Buffer(new Gst.Internal.BufferOwnedHandle(buffer));

        /// <summary>GstMiniObject's refcount, the int after its GType.</summary>
        static int Rc(nint miniObject) => Marshal.ReadInt32(miniObject, 8);

        /// <summary>
        /// A lone mpegaudioparse in PAUSED: stream-start and a BYTES segment sent to its sink pad
        /// and caps on its src pad, which is not linked.
        /// </summary>
        static BaseParse Paused(out nint sink)
        {
            var parse = NewParser();
            // Later steps need active pads; in NULL they are inactive, which is why a push from a
            // parser that was never started returns Flushing.
            Assert.Equal(1, Native.SetState(Ptr(parse), Native.Paused));
            sink = gst_element_get_static_pad(Ptr(parse), "sink");
            var src = gst_element_get_static_pad(Ptr(parse), "src");
            var segment = new Gst.Internal.SegmentData();
            gst_segment_init(ref segment, Gst.Format.Bytes);
            // Stream-start goes first, before caps and segment, because GStreamer expects sticky
            // events in that order.
            Assert.True(gst_pad_send_event(sink, gst_event_new_stream_start("s")));
            // Caps go straight to the unlinked src pad; because caps are a sticky event they are
            // stored on the pad, so the push still returns true.
            Assert.True(gst_pad_push_event(src, gst_event_new_caps(gst_caps_from_string("audio/mpeg"))));
            Assert.True(gst_pad_send_event(sink, gst_event_new_segment(ref segment)));
            // Only the src pad reference is dropped here; the caller receives the sink pad
            // reference and passes it to Stop.
            Native.gst_object_unref(src);
            return parse;
        }

        static void Stop(BaseParse parse, nint sink)
        {
            Native.gst_object_unref(sink);
            Native.SetState(Ptr(parse), Native.Null);
        }

        [Fact]
        public void SettersReachTheParser()
        {
            var parse = NewParser();
            // A fresh parser knows no duration, so the query fails until SetDuration stores one.
            Assert.False(gst_element_query_duration(Ptr(parse), Gst.Format.Time, out _));
            // This is 5 s in nanoseconds; the last argument, 0, makes the duration fixed rather
            // than an estimate to be updated.
            parse.SetDuration(Gst.Format.Time, 5_000_000_000, 0);
            Assert.True(gst_element_query_duration(Ptr(parse), Gst.Format.Time, out var duration));
            Assert.Equal(5_000_000_000, duration);

            // With equal source and target formats, the default conversion succeeds and returns
            // the value unchanged: 7 stays 7.
            Assert.True(parse.ConvertDefault(Gst.Format.Bytes, 7, Gst.Format.Bytes, out var same));
            Assert.Equal(7, same);

            // No native getter shows these; they must only reach the element.
            parse.SetAverageBitrate(128_000);
            parse.SetFrameRate(30000, 1001, 1, 1);
            parse.SetHasTimingInfo(true);
            parse.SetInferTs(false);
            parse.SetPtsInterpolation(false);
            parse.SetSyncable(false);
            parse.SetTsAtOffset(16);

            // The latency query needs an upstream answer (fakesrc: 0, 0) to add the parser's own.
            var pipeline = Native.Pipeline("fakesrc ! mpegaudioparse name=p ! fakesink");
            // gst_bin_get_by_name returns a new reference, which Wrap then owns.
            var inPipeline = Wrap(Native.gst_bin_get_by_name(pipeline, "p"));
            inPipeline.SetLatency((Gst.ClockTime) 1000UL, (Gst.ClockTime) 2000UL);
            var query = gst_query_new_latency();
            Assert.True(gst_element_query(Ptr(inPipeline), query));
            gst_query_parse_latency(query, out _, out var min, out var max);
            // fakesrc reports 0 and 0, so the answer is exactly the parser's own values: 0 + 1000
            // and 0 + 2000 ns.
            Assert.Equal((1000UL, 2000UL), (min, max));
            // The query and the pipeline are released; the wrapped element keeps the reference it
            // got from gst_bin_get_by_name.
            gst_mini_object_unref(query);
            Native.gst_object_unref(pipeline);
        }

        [Fact]
        public void RunningParserPassesThroughIndexesMergesTagsAndDrains()
        {
            var parse = Paused(out var sink);
            parse.SetPassthrough(true);
            // Passthrough pushes the input straight to the unlinked src pad.
            Assert.Equal(Gst.FlowReturn.NotLinked, gst_pad_chain(sink, Native.Buffer(new byte[100])));
            // disable-passthrough starts false; setting it forces the parser to parse incoming
            // data even while passthrough is on.
            Assert.False(parse.DisablePassthrough);
            parse.DisablePassthrough = true;
            Assert.True(parse.DisablePassthrough);
            // Now the 100 zero bytes are parsed instead of passed on; with no frame header in them
            // nothing is pushed, and the chain returns Ok.
            Assert.Equal(Gst.FlowReturn.Ok, gst_pad_chain(sink, Native.Buffer(new byte[100])));

            // Without force the parser declines this entry in its present state; with force the
            // same entry is added.
            Assert.False(parse.AddIndexEntry(100, (Gst.ClockTime) 1_000_000_000UL, true, false));
            Assert.True(parse.AddIndexEntry(100, (Gst.ClockTime) 1_000_000_000UL, true, true));

            var tags = gst_tag_list_new_empty();
            parse.MergeTags(new Gst.TagList(new Gst.Internal.TagListUnownedHandle(tags)), Gst.TagMergeMode.Replace);
            // MergeTags takes its own reference to the list, so the count rises from 1 to 2; the
            // unowned wrapper neither adds nor drops a reference.
            Assert.Equal(2, Rc(tags));
            // Merging null unsets the parser's tags and releases its reference, back to 1, so the
            // final unref frees the list.
            parse.MergeTags(null, Gst.TagMergeMode.Replace);
            Assert.Equal(1, Rc(tags));
            gst_mini_object_unref(tags);

            // One MPEG-1 layer III frame (128 kbit/s, 44.1 kHz: 417 bytes) waits for the next
            // header until drained; only then is there a frame to convert with.
            var mp3 = new byte[417];
            // Only the three header bytes are set; the rest of the 417 bytes stay zero as payload.
            mp3[0] = 0xFF; mp3[1] = 0xFB; mp3[2] = 0x90;
            Assert.Equal(Gst.FlowReturn.Ok, gst_pad_chain(sink, Native.Buffer(mp3)));
            // Before any frame has been parsed, the parser has no rate for converting bytes to
            // time, so the conversion fails.
            Assert.False(parse.ConvertDefault(Gst.Format.Bytes, 417, Gst.Format.Time, out _));
            // Draining treats the held bytes as complete, so the waiting frame is parsed without
            // the next header.
            parse.Drain();
            Assert.True(parse.ConvertDefault(Gst.Format.Bytes, 417, Gst.Format.Time, out var time));
            // The 417 bytes are the one frame seen, so the answer is that frame's duration: 1152
            // samples at 44100 Hz is 26,122,448.98 ns, rounded down to 26,122,448.
            Assert.Equal(26_122_448, time);
            Stop(parse, sink);
        }

        [Fact]
        public void FrameFieldsCopiesAndSingleFree()
        {
            var bufferPtr = Native.Buffer(1, 2, 3, 4);
            var buffer = Buffer(bufferPtr);
            // The frame takes a reference to the buffer, so the count goes from 1 to 2.
            var frame = BaseParseFrame.New(buffer, BaseParseFrameFlags.NewFrame | BaseParseFrameFlags.Clip, 9);
            Assert.Equal(2, Rc(bufferPtr));
            // gst_base_parse_frame_new ignores its flags and overhead.
            Assert.Equal((0u, 0UL, 0), (frame.Flags, frame.Offset, frame.Overhead));
            frame.Flags = (uint) (BaseParseFrameFlags.Drop | BaseParseFrameFlags.Queue);
            frame.Offset = 1234;
            frame.Overhead = -1;

            // Copy makes a new native frame that holds its own buffer reference (count 3) and the
            // fields set above; Drop | Queue reads back as 24.
            var copy = frame.Copy();
            Assert.NotEqual(frame.Handle.DangerousGetHandle(), copy.Handle.DangerousGetHandle());
            // A copy with its own handle does not compare equal to the original.
            Assert.False(copy.Equals(frame));
            Assert.Equal((24u, 1234UL, -1), (copy.Flags, copy.Offset, copy.Overhead));
            Assert.Equal(3, Rc(bufferPtr));
            // Disposing the copy frees it together with its buffer reference, back to 2.
            copy.Dispose();
            Assert.Equal(2, Rc(bufferPtr));

            // Wrapping the frame's pointer without ownership still copies the frame into new
            // memory, with a further buffer reference (count 3). Disposing that wrapper drops the
            // reference again, so the Free that follows leaves 1.
            var unowned = (BaseParseFrame) GObject.Internal.InstanceWrapper.WrapHandle<BaseParseFrame>(frame.Handle.DangerousGetHandle(), false);
            Assert.NotEqual(frame.Handle.DangerousGetHandle(), unowned.Handle.DangerousGetHandle());
            Assert.Equal(3, Rc(bufferPtr));
            unowned.Dispose();

            // Free releases the native frame and closes the handle, dropping the buffer to 1; the
            // Dispose after it must not free a second time.
            frame.Free();
            Assert.True(frame.Handle.IsClosed);
            Assert.Equal(1, Rc(bufferPtr));
            frame.Dispose();

            // A frame made in managed code starts zeroed. Init resets it, as Offset going from 5
            // back to 0 shows, and Free then Dispose release it once.
            var managed = new BaseParseFrame();
            Assert.Equal((0u, 0UL, 0), (managed.Flags, managed.Offset, managed.Overhead));
            managed.Offset = 5;
            managed.Init();
            Assert.Equal(0UL, managed.Offset);
            managed.Free();
            managed.Dispose();
            // Drops the test's own reference, the buffer's last.
            buffer.Handle.Dispose();
        }

        [Fact]
        public void FinishAndPushFrameGiveNativeFlow()
        {
            var bufferPtr = Native.Buffer(1, 2, 3, 4);
            var buffer = Buffer(bufferPtr);
            // Each frame takes a buffer reference; leaving the using block disposes the frame and
            // any reference it still holds.
            using (var frame = BaseParseFrame.New(buffer, BaseParseFrameFlags.None, 0))
            {
                // In NULL the parser's pads are inactive; the frame keeps its buffer.
                Assert.Equal(Gst.FlowReturn.Flushing, NewParser().PushFrame(frame));
                Assert.Equal(2, Rc(bufferPtr));
            }

            var parse = Paused(out var sink);
            using (var frame = BaseParseFrame.New(buffer, BaseParseFrameFlags.None, 0))
            {
                // In PAUSED the push goes ahead and takes the frame's buffer, so the count falls
                // back to 1, even though the unlinked src pad returns NotLinked.
                Assert.Equal(Gst.FlowReturn.NotLinked, parse.PushFrame(frame));
                Assert.Equal(1, Rc(bufferPtr));
            }

            // Below the minimum frame size the input waits in the parser for FinishFrame to take.
            parse.SetMinFrameSize(1000);
            Assert.Equal(Gst.FlowReturn.Ok, gst_pad_chain(sink, Native.Buffer(new byte[100])));
            using (var frame = BaseParseFrame.New(buffer, BaseParseFrameFlags.None, 0))
            {
                // FinishFrame with size 50 flushes 50 of the 100 waiting bytes and pushes the
                // frame, which again gives up its buffer and meets the unlinked pad.
                Assert.Equal(Gst.FlowReturn.NotLinked, parse.FinishFrame(frame, 50));
                Assert.Equal(1, Rc(bufferPtr));
            }
            Stop(parse, sink);
        }
    }
}
