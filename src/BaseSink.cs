/*
 * Wraps a native base sink element as a managed Gst.Element. Every method passes the raw pointer
 * from Handle to GstBase.Internal.BaseSink and returns the result, in some cases cast to ClockTime
 * or ClockTimeDiff. An instance is built from a handle, from construct arguments, or through the
 * InstanceFactory path. Its properties come in two kinds: some read and write by name through a
 * GObject.Property definition, while others bypass the definition and call the same native getter
 * and setter as the Get and Set methods. Several properties return a raw ulong or long where the
 * methods use clock types.
 */
using System;

namespace GstBase
{
    [GObject.HandleAttribute<GstBase.Internal.BaseSinkHandle>]
    public class BaseSink : Gst.Element, GObject.GTypeProvider, GObject.InstanceFactory
    {
        /// <summary>
        /// Adopts an existing handle; the element itself is not created here.
        /// </summary>
        public BaseSink(GstBase.Internal.BaseSinkHandle handle) : base(handle)
        {
        }

        /// <summary>
        /// Creates a new native instance of this type from the construct arguments through
        /// BaseSinkHandle.For&lt;BaseSink&gt;.
        /// </summary>
        public BaseSink(params GObject.ConstructArgument[] constructArguments) : this(GstBase.Internal.BaseSinkHandle.For<BaseSink>(constructArguments))
        {
        }

        /// <summary>
        /// Hides Element.GetGType, so BaseSink.GetGType returns the type registered for the sink.
        /// </summary>
        public static new GObject.Type GetGType()
        {
            return (GObject.Type)GstBase.Internal.BaseSink.GetGType();
        }

        /// <summary>
        /// Entry point the binding calls to wrap a native pointer, passing ownsHandle into the
        /// handle built in CreateIntern.
        /// </summary>
        static object GObject.InstanceFactory.Create(nint handle, bool ownsHandle)
        {
            return CreateIntern(handle, ownsHandle);
        }

        static private BaseSink CreateIntern(nint handle, bool ownsHandle)
        {
            return new BaseSink(new GstBase.Internal.BaseSinkHandle(handle, ownsHandle));
        }

        public Gst.FlowReturn DoPreroll(Gst.MiniObject obj)
        {
            Gst.FlowReturn result;
            
            // Reads obj.Handle first, so a null obj throws NullReferenceException; the flow result
            // comes straight from native code.
            result = GstBase.Internal.BaseSink.DoPreroll(Handle.DangerousGetHandle(), obj.Handle);
            return result;
        }

        public uint GetBlocksize()
        {
            uint result;
            
            result = GstBase.Internal.BaseSink.GetBlocksize(Handle.DangerousGetHandle());
            return result;
        }

        [GObject.VersionAttribute("1.12")]
        public bool GetDropOutOfSegment()
        {
            bool result;
            
            result = GstBase.Internal.BaseSink.GetDropOutOfSegment(Handle.DangerousGetHandle());
            return result;
        }

        public Gst.Sample GetLastSample()
        {
            Gst.Internal.SampleOwnedHandle ret;
            Gst.Sample result;
            
            ret = GstBase.Internal.BaseSink.GetLastSample(Handle.DangerousGetHandle());
            // An invalid returned handle yields null rather than a Sample around nothing, so
            // callers must check for null; a valid handle is wrapped in a new Gst.Sample that
            // holds it.
            if(ret.IsInvalid)
            {
                result = null;
            }
            else
            {
                result = new Gst.Sample(ret);
            }
            return result;
        }

        public Gst.ClockTime GetLatency()
        {
            Gst.ClockTime result;
            
            // The native value is cast to ClockTime here, whereas the clock-valued properties
            // below return such values uncast.
            result = (Gst.ClockTime)GstBase.Internal.BaseSink.GetLatency(Handle.DangerousGetHandle());
            return result;
        }

        [GObject.VersionAttribute("1.2")]
        public ulong GetMaxBitrate()
        {
            ulong result;
            
            result = GstBase.Internal.BaseSink.GetMaxBitrate(Handle.DangerousGetHandle());
            return result;
        }

        public long GetMaxLateness()
        {
            long result;
            
            result = GstBase.Internal.BaseSink.GetMaxLateness(Handle.DangerousGetHandle());
            return result;
        }

        [GObject.VersionAttribute("1.16")]
        public Gst.ClockTime GetProcessingDeadline()
        {
            Gst.ClockTime result;
            
            result = (Gst.ClockTime)GstBase.Internal.BaseSink.GetProcessingDeadline(Handle.DangerousGetHandle());
            return result;
        }

        public Gst.ClockTime GetRenderDelay()
        {
            Gst.ClockTime result;
            
            result = (Gst.ClockTime)GstBase.Internal.BaseSink.GetRenderDelay(Handle.DangerousGetHandle());
            return result;
        }

        [GObject.VersionAttribute("1.18")]
        public Gst.Structure GetStats()
        {
            Gst.Structure result;
            
            // Unlike GetLastSample, there is no invalid-handle check here; the returned value is
            // wrapped in a Structure directly.
            result = new Gst.Structure(GstBase.Internal.BaseSink.GetStats(Handle.DangerousGetHandle()));
            return result;
        }

        public bool GetSync()
        {
            bool result;
            
            result = GstBase.Internal.BaseSink.GetSync(Handle.DangerousGetHandle());
            return result;
        }

        public ulong GetThrottleTime()
        {
            ulong result;
            
            result = GstBase.Internal.BaseSink.GetThrottleTime(Handle.DangerousGetHandle());
            return result;
        }

        public Gst.ClockTimeDiff GetTsOffset()
        {
            Gst.ClockTimeDiff result;
            
            // Cast to ClockTimeDiff, a signed difference; the TsOffset property returns the same
            // native getter's value as a plain long.
            result = (Gst.ClockTimeDiff)GstBase.Internal.BaseSink.GetTsOffset(Handle.DangerousGetHandle());
            return result;
        }
        
        public bool IsAsyncEnabled()
        {
            bool result;
            
            result = GstBase.Internal.BaseSink.IsAsyncEnabled(Handle.DangerousGetHandle());
            return result;
        }

        public bool IsLastSampleEnabled()
        {
            bool result;
            
            result = GstBase.Internal.BaseSink.IsLastSampleEnabled(Handle.DangerousGetHandle());
            return result;
        }

        public bool IsQosEnabled()
        {
            bool result;
            
            result = GstBase.Internal.BaseSink.IsQosEnabled(Handle.DangerousGetHandle());
            return result;
        }
        
        /// <summary>
        /// C# requires all four out values to be assigned on every return, so they hold values even
        /// when the method returns false; use them only after a true result.
        /// </summary>
        public bool QueryLatency(out bool live, out bool upstreamLive, out Gst.ClockTime minLatency, out Gst.ClockTime maxLatency)
        {
            bool result;
            
            result = GstBase.Internal.BaseSink.QueryLatency(Handle.DangerousGetHandle(), out live, out upstreamLive, out minLatency, out maxLatency);
            return result;
        }

        public void SetAsyncEnabled(bool enabled)
        {
            GstBase.Internal.BaseSink.SetAsyncEnabled(Handle.DangerousGetHandle(), enabled);
            return;
        }

        public void SetBlocksize(uint blocksize)
        {
            GstBase.Internal.BaseSink.SetBlocksize(Handle.DangerousGetHandle(), blocksize);
            return;
        }

        [GObject.VersionAttribute("1.12")]
        public void SetDropOutOfSegment(bool dropOutOfSegment)
        {
            GstBase.Internal.BaseSink.SetDropOutOfSegment(Handle.DangerousGetHandle(), dropOutOfSegment);
            return;
        }

        public void SetLastSampleEnabled(bool enabled)
        {
            GstBase.Internal.BaseSink.SetLastSampleEnabled(Handle.DangerousGetHandle(), enabled);
            return;
        }

        [GObject.VersionAttribute("1.2")]
        public void SetMaxBitrate(ulong maxBitrate)
        {
            GstBase.Internal.BaseSink.SetMaxBitrate(Handle.DangerousGetHandle(), maxBitrate);
            return;
        }

        public void SetMaxLateness(long maxLateness)
        {
            GstBase.Internal.BaseSink.SetMaxLateness(Handle.DangerousGetHandle(), maxLateness);
            return;
        }

        [GObject.VersionAttribute("1.16")]
        public void SetProcessingDeadline(Gst.ClockTime processingDeadline)
        {
            GstBase.Internal.BaseSink.SetProcessingDeadline(Handle.DangerousGetHandle(), processingDeadline);
            return;
        }

        public void SetQosEnabled(bool enabled)
        {
            GstBase.Internal.BaseSink.SetQosEnabled(Handle.DangerousGetHandle(), enabled);
            return;
        }

        public void SetRenderDelay(Gst.ClockTime delay)
        {
            GstBase.Internal.BaseSink.SetRenderDelay(Handle.DangerousGetHandle(), delay);
            return;
        }

        public void SetSync(bool sync)
        {
            GstBase.Internal.BaseSink.SetSync(Handle.DangerousGetHandle(), sync);
            return;
        }

        public void SetThrottleTime(ulong throttle)
        {
            GstBase.Internal.BaseSink.SetThrottleTime(Handle.DangerousGetHandle(), throttle);
            return;
        }

        public void SetTsOffset(Gst.ClockTimeDiff offset)
        {
            GstBase.Internal.BaseSink.SetTsOffset(Handle.DangerousGetHandle(), offset);
            return;
        }

        /// <summary>
        /// Returns a FlowReturn and reports jitter through the out parameter; WaitClock takes the
        /// same arguments but returns a ClockReturn instead.
        /// </summary>
        public Gst.FlowReturn Wait(Gst.ClockTime time, out Gst.ClockTimeDiff jitter)
        {
            Gst.FlowReturn result;
            
            result = GstBase.Internal.BaseSink.Wait(Handle.DangerousGetHandle(), time, out jitter);
            return result;
        }
        
        public Gst.ClockReturn WaitClock(Gst.ClockTime time, out Gst.ClockTimeDiff jitter)
        {
            Gst.ClockReturn result;
            
            result = GstBase.Internal.BaseSink.WaitClock(Handle.DangerousGetHandle(), time, out jitter);
            return result;
        }

        public Gst.FlowReturn WaitPreroll()
        {
            Gst.FlowReturn result;
            
            result = GstBase.Internal.BaseSink.WaitPreroll(Handle.DangerousGetHandle());
            return result;
        }

        /// <summary>
        /// Read and written by name through the "async" property, a separate route from
        /// IsAsyncEnabled and SetAsyncEnabled, which call native functions directly.
        /// </summary>
        public static readonly GObject.Property<bool, BaseSink> AsyncPropertyDefinition = new GObject.Property<bool, BaseSink>("async", "Async");
        public bool Async 
        {
            get => AsyncPropertyDefinition.Get(this);
            set => AsyncPropertyDefinition.Set(this, value);
        }
        
        /// <summary>
        /// The Blocksize accessors do not use this definition; they call the same native functions
        /// as GetBlocksize and SetBlocksize.
        /// </summary>
        public static readonly GObject.Property<uint, BaseSink> BlocksizePropertyDefinition = new GObject.Property<uint, BaseSink>("blocksize", "Blocksize");
        public uint Blocksize 
        {
            get => GstBase.Internal.BaseSink.GetBlocksize(Handle.DangerousGetHandle());
            set => GstBase.Internal.BaseSink.SetBlocksize(Handle.DangerousGetHandle(), value);
        }
        
        /// <summary>
        /// EnableLastSample goes through this named definition, while IsLastSampleEnabled and
        /// SetLastSampleEnabled call native functions directly.
        /// </summary>
        public static readonly GObject.Property<bool, BaseSink> EnableLastSamplePropertyDefinition = new GObject.Property<bool, BaseSink>("enable-last-sample", "EnableLastSample");
        public bool EnableLastSample 
        {
            get => EnableLastSamplePropertyDefinition.Get(this);
            set => EnableLastSamplePropertyDefinition.Set(this, value);
        }
        
        /// <summary>
        /// Get-only and fetched through the property system, unlike GetLastSample, which turns an
        /// invalid handle into null.
        /// </summary>
        public static readonly GObject.Property<Gst.Sample, BaseSink> LastSamplePropertyDefinition = new GObject.Property<Gst.Sample, BaseSink>("last-sample", "LastSample");
        public Gst.Sample LastSample 
        {
            get => LastSamplePropertyDefinition.Get(this);
        }
        
        /// <summary>
        /// As with Blocksize, the MaxBitrate accessors bypass this definition and call the native
        /// getter and setter directly.
        /// </summary>
        public static readonly GObject.Property<ulong, BaseSink> MaxBitratePropertyDefinition = new GObject.Property<ulong, BaseSink>("max-bitrate", "MaxBitrate");
        public ulong MaxBitrate 
        {
            get => GstBase.Internal.BaseSink.GetMaxBitrate(Handle.DangerousGetHandle());
            set => GstBase.Internal.BaseSink.SetMaxBitrate(Handle.DangerousGetHandle(), value);
        }
        
        /// <summary>
        /// MaxLateness reads and writes through the native functions, not through this definition.
        /// </summary>
        public static readonly GObject.Property<long, BaseSink> MaxLatenessPropertyDefinition = new GObject.Property<long, BaseSink>("max-lateness", "MaxLateness");
        public long MaxLateness 
        {
            get => GstBase.Internal.BaseSink.GetMaxLateness(Handle.DangerousGetHandle());
            set => GstBase.Internal.BaseSink.SetMaxLateness(Handle.DangerousGetHandle(), value);
        }
        
        /// <summary>
        /// The getter calls the native function and returns a raw ulong, while the setter goes
        /// through the named "processing-deadline" property, so reads and writes take different
        /// routes.
        /// </summary>
        public static readonly GObject.Property<ulong, BaseSink> ProcessingDeadlinePropertyDefinition = new GObject.Property<ulong, BaseSink>("processing-deadline", "ProcessingDeadline");
        public ulong ProcessingDeadline 
        {
            get => GstBase.Internal.BaseSink.GetProcessingDeadline(Handle.DangerousGetHandle());
            set => ProcessingDeadlinePropertyDefinition.Set(this, value);
        }
        
        public static readonly GObject.Property<bool, BaseSink> QosPropertyDefinition = new GObject.Property<bool, BaseSink>("qos", "Qos");
        public bool Qos 
        {
            get => QosPropertyDefinition.Get(this);
            set => QosPropertyDefinition.Set(this, value);
        }
        
        /// <summary>
        /// As with ProcessingDeadline, reads use the native getter and writes use the named
        /// "render-delay" property.
        /// </summary>
        public static readonly GObject.Property<ulong, BaseSink> RenderDelayPropertyDefinition = new GObject.Property<ulong, BaseSink>("render-delay", "RenderDelay");
        public ulong RenderDelay 
        {
            get => GstBase.Internal.BaseSink.GetRenderDelay(Handle.DangerousGetHandle());
            set => RenderDelayPropertyDefinition.Set(this, value);
        }
        
        /// <summary>
        /// Get-only and read through the property system, while GetStats calls the native function
        /// and wraps its result.
        /// </summary>
        public static readonly GObject.Property<Gst.Structure, BaseSink> StatsPropertyDefinition = new GObject.Property<Gst.Structure, BaseSink>("stats", "Stats");
        public Gst.Structure Stats 
        {
            get => StatsPropertyDefinition.Get(this);
        }
        
        /// <summary>
        /// The Sync accessors call the native functions directly, so they match GetSync and
        /// SetSync.
        /// </summary>
        public static readonly GObject.Property<bool, BaseSink> SyncPropertyDefinition = new GObject.Property<bool, BaseSink>("sync", "Sync");
        public bool Sync 
        {
            get => GstBase.Internal.BaseSink.GetSync(Handle.DangerousGetHandle());
            set => GstBase.Internal.BaseSink.SetSync(Handle.DangerousGetHandle(), value);
        }
        
        /// <summary>
        /// ThrottleTime bypasses this definition and calls the native getter and setter.
        /// </summary>
        public static readonly GObject.Property<ulong, BaseSink> ThrottleTimePropertyDefinition = new GObject.Property<ulong, BaseSink>("throttle-time", "ThrottleTime");
        public ulong ThrottleTime 
        {
            get => GstBase.Internal.BaseSink.GetThrottleTime(Handle.DangerousGetHandle());
            set => GstBase.Internal.BaseSink.SetThrottleTime(Handle.DangerousGetHandle(), value);
        }
        
        /// <summary>
        /// Reads call the native getter and return a long rather than a ClockTimeDiff; writes go
        /// through the named "ts-offset" property.
        /// </summary>
        public static readonly GObject.Property<long, BaseSink> TsOffsetPropertyDefinition = new GObject.Property<long, BaseSink>("ts-offset", "TsOffset");
        public long TsOffset 
        {
            get => GstBase.Internal.BaseSink.GetTsOffset(Handle.DangerousGetHandle());
            set => TsOffsetPropertyDefinition.Set(this, value);
        }
    }
}
