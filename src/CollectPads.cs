/*
 * Managed GObject wrapper for GStreamer's collect pads, which gather data arriving on several sink
 * pads and pass it to callbacks. CreateIntern wraps every native instance, coming either from New,
 * which takes over the returned reference, or from the instance factory when native code supplies
 * one. The Set calls register managed callbacks, and Start and Stop bracket collection. Peek, Pop,
 * ReadBuffer, TakeBuffer and Flush act on the queued data of the pad that a CollectData record
 * describes.
 */
using System;
using static GstBase.Constants;

namespace GstBase
{
    [GObject.Handle<GstBase.Internal.CollectPadsHandle>]
    public class CollectPads : Gst.Object, GObject.GTypeProvider, GObject.InstanceFactory
    {
        /// <summary>
        /// Passes true for ownsHandle, so the wrapper takes over the reference that the native New
        /// returns.
        /// </summary>
        public static new GstBase.CollectPads New ()
        {
            var result = GstBase.Internal.CollectPads.New();
            
            return CreateIntern(result, true);
        }

        public CollectPads (GstBase.Internal.CollectPadsHandle handle) : base(handle)
        {
        }

        /// <summary>
        /// Creates a new native instance from the construct arguments, typed for CollectPads.
        /// </summary>
        public CollectPads (params GObject.ConstructArgument[] constructArguments) : this (Internal.CollectPadsHandle.For<CollectPads> (constructArguments))
        {
        }

        public static new GObject.Type GetGType()
        {
            var result = GstBase.Internal.CollectPads.GetGType();
            
            return (GObject.Type) result;
        }

        /// <summary>
        /// Used when native code hands over an instance; ownsHandle tells the wrapper whether it
        /// takes over that reference.
        /// </summary>
        static object GObject.InstanceFactory.Create(IntPtr handle, bool ownsHandle)
        {
        	return CreateIntern(handle, ownsHandle);
        }

        private static CollectPads CreateIntern(IntPtr handle, bool ownsHandle) {
        	return new CollectPads(new GstBase.Internal.CollectPadsHandle(handle, ownsHandle));
        }

        /// <summary>
        /// The result is the largest byte count that can be read from every pad at once, so a
        /// single pad with no data makes it 0.
        /// </summary>
        public uint Available()
        {
            var result = GstBase.Internal.CollectPads.Available(Handle.DangerousGetHandle());
            
            
            return result;
        }

        /// <summary>
        /// With discard true the event is processed but not forwarded downstream.
        /// </summary>
        public bool EventDefault(GstBase.CollectData data, Gst.Event @event, bool discard)
        {
            var result = GstBase.Internal.CollectPads.EventDefault(Handle.DangerousGetHandle(), data.Handle, @event.Handle, discard);
            
            
            return result;
        }

        /// <summary>
        /// Drops up to size bytes of the pad's queued data and returns how many were actually
        /// dropped, which is fewer when less is queued.
        /// </summary>
        public uint Flush(GstBase.CollectData data, uint size)
        {
            var result = GstBase.Internal.CollectPads.Flush(Handle.DangerousGetHandle(), data.Handle, size);
            
            
            return result;
        }

        /// <summary>
        /// Returns the pad's next buffer without removing it; an invalid native handle becomes
        /// null.
        /// </summary>
        public Gst.Buffer Peek(GstBase.CollectData data)
        {
            var result = GstBase.Internal.CollectPads.Peek(Handle.DangerousGetHandle(), data.Handle);
            
            return result.IsInvalid ? null : new Gst.Buffer(result);
        }

        /// <summary>
        /// Removes the pad's next buffer and returns it, so Pop after Peek yields the same buffer.
        /// </summary>
        public Gst.Buffer Pop(GstBase.CollectData data)
        {
            var result = GstBase.Internal.CollectPads.Pop(Handle.DangerousGetHandle(), data.Handle);
            
            return result.IsInvalid ? null : new Gst.Buffer(result);
        }

        /// <summary>
        /// discard works as in EventDefault: the query is handled but not forwarded.
        /// </summary>
        public bool QueryDefault(GstBase.CollectData data, Gst.Query query, bool discard)
        {
            var result = GstBase.Internal.CollectPads.QueryDefault(Handle.DangerousGetHandle(), data.Handle, query.Handle, discard);
            
            
            return result;
        }

        /// <summary>
        /// Returns up to size bytes as a buffer without consuming them; an invalid handle becomes
        /// null.
        /// </summary>
        public Gst.Buffer ReadBuffer(GstBase.CollectData data, uint size)
        {
            var result = GstBase.Internal.CollectPads.ReadBuffer(Handle.DangerousGetHandle(), data.Handle, size);
            
            return result.IsInvalid ? null : new Gst.Buffer(result);
        }

        public bool RemovePad(Gst.Pad pad)
        {
            var result = GstBase.Internal.CollectPads.RemovePad(Handle.DangerousGetHandle(), pad.Handle.DangerousGetHandle());
            
            
            return result;
        }

        /// <summary>
        /// Only the native callback is registered, with no user data, so func_wrapper is a Forever
        /// handler: it roots itself and stays reachable for as long as native code can call back.
        /// </summary>
        public void SetBufferFunction(GstBase.CollectPadsBufferFunction func)
        {
            var func_wrapper = new GstBase.Internal.CollectPadsBufferFunctionForeverHandler(func);
            
            GstBase.Internal.CollectPads.SetBufferFunction(Handle.DangerousGetHandle(), func_wrapper.NativeCallback, IntPtr.Zero);            
        }

        /// <summary>
        /// Uses the same Forever-handler scheme as SetBufferFunction, with no user data; the event,
        /// flush, collect and query setters below do the same.
        /// </summary>
        public void SetCompareFunction(GstBase.CollectPadsCompareFunction func)
        {
            var func_wrapper = new GstBase.Internal.CollectPadsCompareFunctionForeverHandler(func);
            
            GstBase.Internal.CollectPads.SetCompareFunction(Handle.DangerousGetHandle(), func_wrapper.NativeCallback, IntPtr.Zero);            
        }

        public void SetEventFunction(GstBase.CollectPadsEventFunction func)
        {
            var func_wrapper = new GstBase.Internal.CollectPadsEventFunctionForeverHandler(func);
            
            GstBase.Internal.CollectPads.SetEventFunction(Handle.DangerousGetHandle(), func_wrapper.NativeCallback, IntPtr.Zero);            
        }

        [Version("1.4")]
        public void SetFlushFunction(GstBase.CollectPadsFlushFunction func)
        {
            var func_wrapper = new GstBase.Internal.CollectPadsFlushFunctionForeverHandler(func);
            
            GstBase.Internal.CollectPads.SetFlushFunction(Handle.DangerousGetHandle(), func_wrapper.NativeCallback, IntPtr.Zero);            
        }

        public void SetFlushing(bool flushing)
        {
            GstBase.Internal.CollectPads.SetFlushing(Handle.DangerousGetHandle(), flushing);
            
        }

        public void SetFunction(GstBase.CollectPadsFunction func)
        {
            var func_wrapper = new GstBase.Internal.CollectPadsFunctionForeverHandler(func);
            
            GstBase.Internal.CollectPads.SetFunction(Handle.DangerousGetHandle(), func_wrapper.NativeCallback, IntPtr.Zero);            
        }

        public void SetQueryFunction(GstBase.CollectPadsQueryFunction func)
        {
            var func_wrapper = new GstBase.Internal.CollectPadsQueryFunctionForeverHandler(func);
            
            GstBase.Internal.CollectPads.SetQueryFunction(Handle.DangerousGetHandle(), func_wrapper.NativeCallback, IntPtr.Zero);            
        }

        /// <summary>
        /// Marks whether collection waits for data on this pad before calling the collect function.
        /// </summary>
        public void SetWaiting(GstBase.CollectData data, bool waiting)
        {
            GstBase.Internal.CollectPads.SetWaiting(Handle.DangerousGetHandle(), data.Handle, waiting);
            
        }

        [Version("1.4")]
        public bool SrcEventDefault(Gst.Pad pad, Gst.Event @event)
        {
            var result = GstBase.Internal.CollectPads.SrcEventDefault(Handle.DangerousGetHandle(), pad.Handle.DangerousGetHandle(), @event.Handle);
            
            
            return result;
        }

        /// <summary>
        /// Start and Stop go straight to the native object; collection runs between them.
        /// </summary>
        public void Start()
        {
            GstBase.Internal.CollectPads.Start(Handle.DangerousGetHandle());
            
        }

        public void Stop()
        {
            GstBase.Internal.CollectPads.Stop(Handle.DangerousGetHandle());
            
        }

        /// <summary>
        /// Like ReadBuffer, but the returned bytes are also flushed from the pad; an invalid handle
        /// becomes null.
        /// </summary>
        public Gst.Buffer TakeBuffer(GstBase.CollectData data, uint size)
        {
            var result = GstBase.Internal.CollectPads.TakeBuffer(Handle.DangerousGetHandle(), data.Handle, size);
            
            return result.IsInvalid ? null : new Gst.Buffer(result);
        }
    }
}
