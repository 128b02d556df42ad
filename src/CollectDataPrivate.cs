/*
 * Holds a handle to a private native structure and compares wrappers by that handle; it has no
 * other members.
 */
using System;
using static GstBase.Constants;

namespace GstBase
{
    public sealed class CollectDataPrivate
    {
        public GstBase.Internal.CollectDataPrivateOwnedHandle Handle { get; }

        /// <summary>
        /// Can only wrap an existing handle; unlike CollectData, it has no constructor that
        /// allocates one.
        /// </summary>
        public CollectDataPrivate(GstBase.Internal.CollectDataPrivateOwnedHandle handle)
        {
            Handle = handle;
        }

        public bool Equals(CollectDataPrivate other)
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
            return obj is CollectDataPrivate other && Equals(other);
        }

        /// <summary>
        /// Hashes the handle so that equal wrappers hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }
    }
}
