/*
 * Holds an owned handle to a base parser class structure and compares wrappers by that handle. The
 * parameterless constructor allocates a fresh handle through Create. Equals and GetHashCode both
 * defer to the handle, so equal wrappers hash alike.
 */
using System;

namespace GstBase
{
    public sealed class BaseParseClass
    {
        private GstBase.Internal.BaseParseClassOwnedHandle _handle;
        public GstBase.Internal.BaseParseClassOwnedHandle Handle => _handle;
        public BaseParseClass(GstBase.Internal.BaseParseClassOwnedHandle handle)
        {
            _handle = handle;
        }

        public BaseParseClass() : this(GstBase.Internal.BaseParseClassOwnedHandle.Create())
        {
        }

        /// <summary>
        /// Null gives false and the same instance gives true; otherwise two wrappers are equal
        /// exactly when their handles are.
        /// </summary>
        public bool Equals(BaseParseClass other)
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
            
            // Anything that is not a BaseParseClass becomes null through the as cast and so
            // compares unequal.
            return Equals(obj as BaseParseClass);
        }

        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }
    }
}
