/*
 * Wraps a native base parse frame as a boxed record whose flags, offset and overhead are read and
 * written directly through the owned handle. A frame can be allocated empty, created natively from
 * a buffer, copied, or wrapped from a pointer the binding hands in, with ownsHandle choosing how
 * that pointer is adopted. Free and Dispose both end in Handle.Dispose. Equality and hashing go by
 * the handle.
 */
using System;

namespace GstBase
{
    public sealed class BaseParseFrame : GLib.BoxedRecord, GObject.GTypeProvider, GObject.InstanceFactory, IEquatable<BaseParseFrame>, IDisposable
    {
        private GstBase.Internal.BaseParseFrameOwnedHandle _handle;
        public GstBase.Internal.BaseParseFrameOwnedHandle Handle => _handle;
        System.IntPtr GLib.BoxedRecord.GetHandle() => Handle.DangerousGetHandle();
        public BaseParseFrame(GstBase.Internal.BaseParseFrameOwnedHandle handle) => _handle = handle;

        static object GObject.InstanceFactory.Create(System.IntPtr handle, bool ownsHandle)
        {
            // When ownsHandle is true the pointer is wrapped directly; otherwise FromUnowned
            // builds the owned handle from the borrowed pointer.
            return new BaseParseFrame(ownsHandle ? new GstBase.Internal.BaseParseFrameOwnedHandle(handle) : GstBase.Internal.BaseParseFrameOwnedHandle.FromUnowned(handle));
        }

        /// <summary>
        /// Allocates the frame from managed memory through the managed-handle factory, whose handle
        /// is an owned handle.
        /// </summary>
        public BaseParseFrame() : this(GstBase.Internal.BaseParseFrameManagedHandle.Create())
        {
        }

        public static BaseParseFrame New(Gst.Buffer buffer, GstBase.BaseParseFrameFlags flags, int overhead)
        {
            // Reads buffer.Handle, so a null buffer throws NullReferenceException; flags and
            // overhead go to the native constructor.
            return new BaseParseFrame(GstBase.Internal.BaseParseFrame.New(buffer.Handle, flags, overhead));
        }

        public static GObject.Type GetGType()
        {
            return (GObject.Type)GstBase.Internal.BaseParseFrame.GetGType();
        }

        /// <summary>
        /// Exposed as a raw uint rather than BaseParseFrameFlags, so callers cast to test
        /// individual flags.
        /// </summary>
        public uint Flags
        {
            get
            {
                return Handle.GetFlags();
            }
            set
            {
                Handle.SetFlags(value);
            }
        }

        public ulong Offset
        {
            get
            {
                return Handle.GetOffset();
            }
            set
            {
                Handle.SetOffset(value);
            }
        }

        public int Overhead
        {
            get
            {
                return Handle.GetOverhead();
            }
            set
            {
                Handle.SetOverhead(value);
            }
        }

        [GObject.VersionAttribute("1.12.1")]
        public GstBase.BaseParseFrame Copy()
        {
            // Wraps the handle returned by the native copy in a new BaseParseFrame, so the copy
            // and this frame hold separate handle objects.
            return new BaseParseFrame(GstBase.Internal.BaseParseFrame.Copy(Handle));
        }

        public void Free()
        {
            // Makes the same call as Dispose; after either one the handle is disposed and the
            // properties above should no longer be used.
            Handle.Dispose();
            return;
        }

        public void Init()
        {
            // Works on the existing handle in place rather than allocating a new frame.
            GstBase.Internal.BaseParseFrame.Init(Handle);
            return;
        }

        /// <summary>
        /// Null is unequal and the same instance is equal; otherwise the handles decide, which
        /// keeps this in line with GetHashCode.
        /// </summary>
        public bool Equals(BaseParseFrame other)
        {
            if(other == null)
            {
                return false;
            }
            
            if(ReferenceEquals(this, other))
            {
                return true;
            }
            
            return Handle.Equals(other.Handle);
        }

        public override bool Equals(object obj)
        {
            if(ReferenceEquals(this, obj))
            {
                return true;
            }
            
            return Equals(obj as BaseParseFrame);
        }

        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }

        public void Dispose()
        {
            Handle.Dispose();
        }
    }
}
