/*
 * Wraps a native base parser element as a managed Gst.Element. Each public method takes the raw
 * pointer from Handle, forwards it with its arguments to the matching function in
 * GstBase.Internal.BaseParse, and returns that function's result unchanged. An instance can come
 * from an existing handle, from construct arguments that build a new native object of this type,
 * or from the InstanceFactory path the binding uses when it meets a native pointer. Frames are
 * passed as BaseParseFrame wrappers. The one declared property is read and written by name through
 * the GObject property system, not through a native accessor.
 */
using System;

namespace GstBase
{
    using System.Diagnostics;

    [GObject.HandleAttribute<GstBase.Internal.BaseParseHandle>]
    public class BaseParse : Gst.Element, GObject.GTypeProvider, GObject.InstanceFactory
    {
        /// <summary>
        /// Adopts an already built handle; no native object is created here.
        /// </summary>
        public BaseParse(GstBase.Internal.BaseParseHandle handle) : base(handle)
        {
        }

        /// <summary>
        /// Builds a new native instance through BaseParseHandle.For&lt;BaseParse&gt;, which
        /// receives the construct arguments at creation.
        /// </summary>
        public BaseParse(params GObject.ConstructArgument[] constructArguments) : this(GstBase.Internal.BaseParseHandle.For<BaseParse>(constructArguments))
        {
        }

        /// <summary>
        /// Hides Element.GetGType, so a call made through BaseParse returns the type registered for
        /// the parser instead of the element type.
        /// </summary>
        public static new GObject.Type GetGType()
        {
            return (GObject.Type)GstBase.Internal.BaseParse.GetGType();
        }

        /// <summary>
        /// Entry point the binding calls to wrap a native pointer; ownsHandle is passed unchanged
        /// into the handle built in CreateIntern.
        /// </summary>
        static object GObject.InstanceFactory.Create(nint handle, bool ownsHandle)
        {
            return CreateIntern(handle, ownsHandle);
        }

        static private BaseParse CreateIntern(nint handle, bool ownsHandle)
        {
            return new BaseParse(new GstBase.Internal.BaseParseHandle(handle, ownsHandle));
        }

        public bool AddIndexEntry(ulong offset, Gst.ClockTime ts, bool key, bool force)
        {
            bool result;
            
            // Whether an entry is added is decided natively from offset, ts, key and force; the
            // bool comes back as is.
            result = GstBase.Internal.BaseParse.AddIndexEntry(Handle.DangerousGetHandle(), offset, ts, key, force);
            return result;
        }

        /// <summary>
        /// C# requires destValue to be assigned on every return, so it holds a value even when the
        /// method returns false; read it only after checking the result.
        /// </summary>
        public bool ConvertDefault(Gst.Format srcFormat, long srcValue, Gst.Format destFormat, out long destValue)
        {
            bool result;
            
            result = GstBase.Internal.BaseParse.ConvertDefault(Handle.DangerousGetHandle(), srcFormat, srcValue, destFormat, out destValue);
            return result;
        }

        [GObject.VersionAttribute("1.12")]
        public void Drain()
        {
            GstBase.Internal.BaseParse.Drain(Handle.DangerousGetHandle());
            return;
        }

        public Gst.FlowReturn FinishFrame(GstBase.BaseParseFrame frame, int size)
        {
            Gst.FlowReturn result;
            
            // Reads frame.Handle before the native call, so a null frame throws
            // NullReferenceException; size is forwarded unchanged as an int.
            result = GstBase.Internal.BaseParse.FinishFrame(Handle.DangerousGetHandle(), frame.Handle, size);
            return result;
        }

        [GObject.VersionAttribute("1.6")]
        public void MergeTags(Gst.TagList tags, Gst.TagMergeMode mode)
        {
            // A null tags list is sent as TagListUnownedHandle.NullHandle instead of throwing, so
            // null reaches the native call as a null pointer.
            GstBase.Internal.BaseParse.MergeTags(Handle.DangerousGetHandle(), tags?.Handle ?? Gst.Internal.TagListUnownedHandle.NullHandle, mode);
            return;
        }

        public Gst.FlowReturn PushFrame(GstBase.BaseParseFrame frame)
        {
            Gst.FlowReturn result;
            
            // Like FinishFrame, this dereferences frame before the call, so frame must not be
            // null.
            result = GstBase.Internal.BaseParse.PushFrame(Handle.DangerousGetHandle(), frame.Handle);
            return result;
        }

        public void SetAverageBitrate(uint bitrate)
        {
            GstBase.Internal.BaseParse.SetAverageBitrate(Handle.DangerousGetHandle(), bitrate);
            return;
        }

        public void SetDuration(Gst.Format fmt, long duration, int interval)
        {
            GstBase.Internal.BaseParse.SetDuration(Handle.DangerousGetHandle(), fmt, duration, interval);
            return;
        }

        public void SetFrameRate(uint fpsNum, uint fpsDen, uint leadIn, uint leadOut)
        {
            GstBase.Internal.BaseParse.SetFrameRate(Handle.DangerousGetHandle(), fpsNum, fpsDen, leadIn, leadOut);
            return;
        }

        public void SetHasTimingInfo(bool hasTiming)
        {
            GstBase.Internal.BaseParse.SetHasTimingInfo(Handle.DangerousGetHandle(), hasTiming);
            return;
        }

        public void SetInferTs(bool inferTs)
        {
            GstBase.Internal.BaseParse.SetInferTs(Handle.DangerousGetHandle(), inferTs);
            return;
        }

        public void SetLatency(Gst.ClockTime minLatency, Gst.ClockTime maxLatency)
        {
            GstBase.Internal.BaseParse.SetLatency(Handle.DangerousGetHandle(), minLatency, maxLatency);
            return;
        }

        public void SetMinFrameSize(uint minSize)
        {
            GstBase.Internal.BaseParse.SetMinFrameSize(Handle.DangerousGetHandle(), minSize);
            return;
        }

        public void SetPassthrough(bool passthrough)
        {
            GstBase.Internal.BaseParse.SetPassthrough(Handle.DangerousGetHandle(), passthrough);
            return;
        }

        public void SetPtsInterpolation(bool ptsInterpolate)
        {
            GstBase.Internal.BaseParse.SetPtsInterpolation(Handle.DangerousGetHandle(), ptsInterpolate);
            return;
        }

        public void SetSyncable(bool syncable)
        {
            GstBase.Internal.BaseParse.SetSyncable(Handle.DangerousGetHandle(), syncable);
            return;
        }

        [GObject.VersionAttribute("1.2")]
        public void SetTsAtOffset(nuint offset)
        {
            GstBase.Internal.BaseParse.SetTsAtOffset(Handle.DangerousGetHandle(), offset);
            return;
        }

        /// <summary>
        /// Bound to the native property named "disable-passthrough"; the DisablePassthrough
        /// accessors below read and write through this definition.
        /// </summary>
        public static readonly GObject.Property<bool, BaseParse> DisablePassthroughPropertyDefinition = new GObject.Property<bool, BaseParse>("disable-passthrough", "DisablePassthrough");
        public bool DisablePassthrough 
        {
            get => DisablePassthroughPropertyDefinition.Get(this);
            set => DisablePassthroughPropertyDefinition.Set(this, value);
        }
    }
}
