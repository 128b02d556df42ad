/*
 * Wraps a native class structure for collect pads and compares wrappers by handle; its only other
 * member is a constructor that allocates one.
 */
using System;
using static GstBase.Constants;

namespace GstBase
{
    public sealed class CollectPadsClass
    {
        public GstBase.Internal.CollectPadsClassOwnedHandle Handle { get; }

        public CollectPadsClass(GstBase.Internal.CollectPadsClassOwnedHandle handle)
        {
            Handle = handle;
        }

        /// <summary>
        /// Allocates a new structure through the handle factory.
        /// </summary>
        public CollectPadsClass() : this(GstBase.Internal.CollectPadsClassOwnedHandle.Create())
        {
        }

        public bool Equals(CollectPadsClass other)
        {
            if (other is null)
                return false;
            
            if (ReferenceEquals(this, other))
                return true;

            return Handle.Equals(other.Handle);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            return obj is CollectPadsClass other && Equals(other);
        }

        /// <summary>
        /// Hashes the handle so that the hash agrees with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }
    }
}
