/*
 * Wraps an owned handle to a base sink's private data. There is no parameterless constructor, so
 * an instance only wraps a handle it is given. Equality and hashing go by that handle.
 */
using System;

namespace GstBase
{
    public sealed class BaseSinkPrivate
    {
        private GstBase.Internal.BaseSinkPrivateOwnedHandle _handle;
        public GstBase.Internal.BaseSinkPrivateOwnedHandle Handle => _handle;
        public BaseSinkPrivate(GstBase.Internal.BaseSinkPrivateOwnedHandle handle)
        {
            _handle = handle;
        }

        /// <summary>
        /// Null is unequal and the same instance is equal; otherwise the handles decide.
        /// </summary>
        public bool Equals(BaseSinkPrivate other)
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

        /// <summary>
        /// A non-BaseSinkPrivate object becomes null through the as cast and compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(ReferenceEquals(this, obj))
            {
                return true;
            }
            
            return Equals(obj as BaseSinkPrivate);
        }

        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }
    }
}
