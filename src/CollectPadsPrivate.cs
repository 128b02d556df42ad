/*
 * Holds a handle to a private native structure and compares wrappers by that handle; it has no
 * other members.
 */
using System;
using static GstBase.Constants;

namespace GstBase
{
    public sealed class CollectPadsPrivate
    {
        public GstBase.Internal.CollectPadsPrivateOwnedHandle Handle { get; }

        /// <summary>
        /// Can only wrap an existing handle; no allocating constructor is provided.
        /// </summary>
        public CollectPadsPrivate(GstBase.Internal.CollectPadsPrivateOwnedHandle handle)
        {
            Handle = handle;
        }

        public bool Equals(CollectPadsPrivate other)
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
            return obj is CollectPadsPrivate other && Equals(other);
        }

        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }
    }
}
