/*
 * Wraps an owned handle to a base parser's private data. Unlike BaseParseClass it has no
 * parameterless constructor, so it can only wrap a handle that already exists. Equality and
 * hashing go by the handle.
 */
using System;

namespace GstBase
{
    public sealed class BaseParsePrivate
    {
        private GstBase.Internal.BaseParsePrivateOwnedHandle _handle;
        public GstBase.Internal.BaseParsePrivateOwnedHandle Handle => _handle;
        public BaseParsePrivate(GstBase.Internal.BaseParsePrivateOwnedHandle handle)
        {
            _handle = handle;
        }

        /// <summary>
        /// Null is unequal and the same instance is equal; otherwise the two handles decide.
        /// </summary>
        public bool Equals(BaseParsePrivate other)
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
            
            // A non-BaseParsePrivate object becomes null through the as cast and compares unequal.
            return Equals(obj as BaseParsePrivate);
        }

        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }
    }
}
